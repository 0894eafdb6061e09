using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Downloads over WWW in coroutines. DownloadAndCacheAsset keeps each url's bytes in a cache file in the save
/// folder, named from a hash of the url, and the url's version in PlayerPrefs.
/// </summary>
public class AssetDownloader : SingletonMono<AssetDownloader>
{
    public static void Initialize()
    {
        DontDestroyOnLoad(Instance.gameObject);
    }

    /// <summary>
    /// The version of the cached copy of url, -1 for none.
    /// </summary>
    public int GetAssetVersion(string url)
    {
        return PlayerPrefs.GetInt(VersionKey(url), -1);
    }

    public void DownloadAsset(string url, Action<float> onProgress, Action<string> onError, Action<WWW> onComplete, float timeout)
    {
        StartCoroutine(Download(url, onProgress, onError, onComplete, timeout));
    }

    /// <summary>
    /// The cached copy when its version matches, with no network; else downloads and caches it.
    /// </summary>
    public void DownloadAndCacheAsset(string url, int version, Action<float> onProgress, Action<string> onError, Action<WWW> onComplete, float timeout)
    {
        string cachePath = FileUtilities.GetWritablePath("asset_" + Hash(url));
        if (GetAssetVersion(url) == version && File.Exists(cachePath))
        {
            DownloadAsset(new Uri(cachePath).AbsoluteUri, onProgress, onError, onComplete, timeout);
            return;
        }
        DownloadAsset(url, onProgress, onError, (WWW downloaded) =>
        {
            File.WriteAllBytes(cachePath, downloaded.bytes);
            PlayerPrefs.SetInt(VersionKey(url), version);
            onComplete(downloaded);
        }, timeout);
    }

    private IEnumerator Download(string url, Action<float> onProgress, Action<string> onError, Action<WWW> onComplete, float timeout)
    {
        WWW www = new WWW(url);
        float start = Time.realtimeSinceStartup;
        while (!www.isDone)
        {
            if (Time.realtimeSinceStartup - start > timeout)
            {
                onError("Timed out after " + timeout + " s: " + url);
                yield break;
            }
            Helpers.CallbackWithValue(onProgress, www.progress);
            yield return null;
        }
        if (!String.IsNullOrEmpty(www.error))
        {
            onError(www.error);
        }
        else
        {
            onComplete(www);
        }
    }

    private static string VersionKey(string url)
    {
        return "AssetVersion_" + Hash(url);
    }

    private static string Hash(string url)
    {
        return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(url ?? "")));
    }
}
