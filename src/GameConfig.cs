/*
 * Holds the game's tunable numbers and, on Awake, overwrites them from Firebase Remote Config.
 * Initialize registers defaults and starts a fetch. The fetch's continuation activates the fetched
 * values and copies each key into its matching field. Until that continuation runs, readers such
 * as GameManager see the field initializers.
 */
using Firebase.RemoteConfig;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[Serializable]
public class GameConfig : SingletonMono<GameConfig>
{
    protected static bool initialized;
    public int MaxEnergy = 20;
    public int NumEnergyGetFromAds = 10;
    public int ContinueTime = 2;
    public double FS_Interval = 60;
    public double FS_Interval_Max = 180;
    public double FS_Interval_Step = 20;
    public int HappyHourIntervalTime = 28800;
    public int HappyHourTime = 900;
    public int BonusLifeIntervalTime = 60;

    public GameConfig()
    { }

    private void Awake()
    {
        DontDestroyOnLoad(this);
        Initialize();
    }

    public void Initialize()
    {
        // These values end up in the fields once the fetch completes. Each must match its field's
        // initializer, or behaviour shifts when Remote Config has no value for a key.
        Dictionary<string, object> defaults =
                new Dictionary<string, object>
                {
                    {"MaxEnergy", 20},
                    {"NumEnergyGetFromAds", 10},
                    {"HappyHourIntervalTime", 28800},
                    {"HappyHourTime", 900},
                    {"BonusLifeIntervalTime", 60},
                    {"FS_Interval", 60},
                    {"FS_Interval_Max", 180},
                    {"FS_Interval_Step", 20},
                    {"ContinueTime", 2},
                };

        Firebase.RemoteConfig.FirebaseRemoteConfig.SetDefaults(defaults);
        // A zero cache expiration asks Remote Config to fetch from the server rather than reuse a
        // cached result.
        var fetchTask =
              Firebase.RemoteConfig.FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero);
        fetchTask.ContinueWith(task =>
        {
            if (task.IsCanceled || task.IsFaulted)
            {
                Debug.LogError("Fetch RemoteConfig Faulted");
            }
            else
            {
                Debug.LogError("Fetch RemoteConfig Completed");
            }
            // Activation runs on failure too, so GetValue then falls back to previously activated
            // values or the defaults set above.
            Firebase.RemoteConfig.FirebaseRemoteConfig.ActivateFetched();
            // LongValue is cast to int, so a remote number outside the int range wraps.
            MaxEnergy = (int)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("MaxEnergy").LongValue;
            NumEnergyGetFromAds = (int)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("NumEnergyGetFromAds").LongValue;
            HappyHourIntervalTime = (int)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("HappyHourIntervalTime").LongValue;
            HappyHourTime = (int)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("HappyHourTime").LongValue;
            BonusLifeIntervalTime = (int)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("BonusLifeIntervalTime").LongValue;
            FS_Interval = Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("FS_Interval").DoubleValue;
            FS_Interval_Max = Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("FS_Interval_Max").DoubleValue;
            FS_Interval_Step = Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("FS_Interval_Step").DoubleValue;
            ContinueTime = (int)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("ContinueTime").LongValue;
        });
    }
}
