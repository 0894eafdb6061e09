/*
 * Static names for level-config preferences and files, with an encryption flag and key exposed
 * through read-only properties.
 */
using UnityEngine;

public class GameConsts
{
    public const int VERSIONCODE_NEW = 300;
    public const string PREF_CONFIG_LEVEL_VERSION = "Pref_Level_Version";
    public const string FILE_LOCAL_CONFIG_LEVEL = "configlevel";

    private const bool isEncypt = true;

    public static bool IsEncypt
    {
        get
        {
            return isEncypt;
        }
    }
    private const string secretKey = "YOUR_SECRET_KEY";

    public static string SecretKey
    {
        get
        {
            return secretKey;
        }
    }

    internal static string LINK_FACEBOOK_APP = "https://fb.me/YOUR_FACEBOOK_APP_LINK";

    /// <summary>
    /// This is public static and not const, so any code can change it at run time.
    /// </summary>
    public static float COFF_SPEED_PT = 1;
}
