using FullSerializer;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Persistent singleton that loads and caches version info, game config and the level catalogue. It
/// also owns the player's data and handles life recharge, happy hours, purchases and the "lives
/// recharged" notification.
/// </summary>
public class GameManager : SingletonMono<GameManager>
{
    private readonly Dictionary<string, object> defaults = new Dictionary<string, object>();
    public static UnityEngine.Events.UnityAction onChangeVipStatus;
    /// <summary>
    /// Set by the first instance's Awake. getInstance returns null until that Awake has run.
    /// </summary>
    public static GameManager s_instance;

    [SerializeField]
    public DebugWindow debugWindown;
    public bool openDebugWindown;

    public bool printDebug = true;
    public bool needTutorial = true;
    public bool startAudio;

    private PlayerData playerData;
    /// <summary>
    /// Loads lazily on first access. Loading also writes the data straight back to disk.
    /// </summary>
    public PlayerData PlayerData
    {
        get
        {
            if (playerData == null)
            {
                LoadPlayerDataFromLocal();
            }
            return playerData;
        }
    }

    /// <summary>
    /// Game's configuration URL
    /// </summary>
    [Header("Game's configuration URL")]
    [SerializeField]
    private string configURL;

    /// <summary>
    /// Game's versions' data URL
    /// </summary>
    [Header("Game's versions' data URL")]

    [SerializeField]
    private string gameVersionURL;

    private GameConfigModel configs;
    /// <summary>
    /// The current in use configuration
    /// </summary>
    public GameConfigModel GameConfigs { get { return configs; } private set { configs = value; } }

   
    public static bool needShowFeedback = false;

    private GameData gameData;

    public GameData GameData { get { return gameData; } set { gameData = value; } }

    private StoreDataModel storeData;

    public StoreDataModel StoreData { get { return storeData; } set { storeData = value; } }

    private GameVersionModel versionsData;
    /// <summary>
    /// Cached versions data
    /// </summary>
    public GameVersionModel VersionsData { get { return versionsData; } private set { versionsData = value; } }

    public GameConfig gameConfig;
    /// <summary>
    /// File names under the writable path. Renaming one leaves data already saved under the old
    /// name unread.
    /// </summary>
    private const string GAME_CONFIG_FILE = "34658328956";
    private const string STORE_DATA_FILE = "9867934593324";
    private const string GAME_VERSION_DATA_FILE = "54320958_20170630";
    private const string GAME_DATA_FILE = "843974832u8432";
    private const string PLAYER_DATA = "251219940988";
    /// <summary>
    /// Versions of the data shipped with the build. Cached versions below these are raised to them
    /// on load.
    /// </summary>
    public static int BUILTIN_CONFIG = 2;
    public static int BUILTIN_STORE = 2;
    private const string builtinStoreDataName = "leveldata";
    private static readonly string ENCRYPTION_KEY = "YOUR_ENCRYPTION_KEY";

    public bool initialized = false;

    public static GameManager getInstance()
    {
        return s_instance;
    }

    private string storedataWritePath;
    private string gameconfigWritePath;
    private string gameDataWritePath;
    private string gameversionWritePath;
    private string playerDataWritePath;

    public bool isFirstTime;


    /// <summary>
    /// Android-only: reads Settings.Secure android_id through JNI once. The flag is set before the
    /// lookup, so later calls return the cached value even if the lookup threw.
    /// </summary>
    public string DeviceID
    {
        get
        {
            if (deviceIDFetched)
            {
                return deviceID;
            }
            deviceIDFetched = true;
            AndroidJavaClass actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject actInstance = actClass.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject contentResolver = actInstance.Call<AndroidJavaObject>("getContentResolver");
            AndroidJavaClass secureClass = new AndroidJavaClass("android.provider.Settings$Secure");
            this.deviceID = secureClass.CallStatic<string>("getString", new object[]
            {
            contentResolver,
            "android_id"
            });

            return deviceID;
        }
    }

    private string deviceID;
    private bool deviceIDFetched = false;
    private double leftBonusSeconds;

    private void Awake()
    {
        // A second GameManager destroys itself, so the first one keeps its state across scene
        // loads.
        if (s_instance != null)
        {
            DestroyImmediate(this.gameObject);
            return;
        }
        s_instance = this;

        DontDestroyOnLoad(this.gameObject);

        // A missing OnBoarding key means store data has never finished initializing on this
        // device. OnStoreDataInitialized sets the key to 1.
        isFirstTime = PlayerPrefs.GetInt("OnBoarding", -1) == -1;


        // Resolved in Awake so the paths are set before Start runs the loads below.
        storedataWritePath = FileUtilities.GetWritablePath(STORE_DATA_FILE);
        gameconfigWritePath = FileUtilities.GetWritablePath(GAME_CONFIG_FILE);
        gameversionWritePath = FileUtilities.GetWritablePath(GAME_VERSION_DATA_FILE);
        gameDataWritePath = FileUtilities.GetWritablePath(GAME_DATA_FILE);
        playerDataWritePath = FileUtilities.GetWritablePath(PLAYER_DATA);
    }

    private void Start()
    {
        AssetDownloader.Initialize();

        /**
         * WARNING: The order in which things happen here is important!
         */

        LoadLocalGameVersions();
        // The download is asynchronous, so the two refreshes below compare against the locally
        // loaded VersionsData. A newly downloaded version is acted on only when they run again,
        // such as on the next launch.
        RefreshGameVersionsData(OnGameVersionsInitialized, OnGameVersionRefreshFailed);
        LoadGameConfigDataFromLocal();
        // Runs after LoadGameConfigDataFromLocal because it reads configs.configVersion.
        // RefreshStoreData then reads configs.levelDataURL from whatever config is loaded at that
        // moment.
        RefreshGameConfigData(OnGameConfigInitialized, OnGameConfigRefreshFailed);
        RefreshStoreData(builtinStoreDataName, OnStoreDataInitialized, OnStoreDataRefreshFailed);

        // Clears any notification scheduled by the last pause or quit.
        Assets.SimpleAndroidNotifications.NotificationManager.CancelAll();
    }

    /// <summary>
    /// Appends to the on-screen debug window only while openDebugWindown is set, and enables the
    /// window on first use.
    /// </summary>
    public void Log(string strLog)
    {
        if (openDebugWindown)
        {
            if (!debugWindown.enabled)
            {
                debugWindown.enabled = true;
            }
            debugWindown.Append(strLog, true);
        }
    }

    private void OnGameVersionsInitialized()
    {

    }

    private void OnGameConfigInitialized()
    {

    }

    /// <summary>
    /// Marks initialization done and records onboarding, so isFirstTime is false on later launches.
    /// </summary>
    private void OnStoreDataInitialized()
    {
        initialized = true;
        PlayerPrefs.SetInt("OnBoarding", 1);
    }

    private void OnStoreDataRefreshFailed(String errorMessage)
    {
        Debug.LogError(errorMessage);
    }

    private void OnGameConfigRefreshFailed(String errorMessage)
    {
        Debug.LogError(errorMessage);
    }

    private void OnGameVersionRefreshFailed(String errorMessage)
    {
        Debug.LogError("Error downloading game version data: " + errorMessage);
    }

    /// <summary>
    /// Uses the cached version numbers, or the builtin ones when no file exists.
    /// </summary>
    internal void LoadLocalGameVersions()
    {
        versionsData = FileUtilities.DeserializeObjectFromFile<GameVersionModel>(gameversionWritePath, ENCRYPTION_KEY);
        if (versionsData == null)
        {
            versionsData = new GameVersionModel()
            {
                config = BUILTIN_CONFIG,
                store = BUILTIN_STORE
            };
        }
        else
        {
            // A cache written by an older build must not point at data older than what this build
            // ships.
            if (versionsData.config < BUILTIN_CONFIG)
            {
                versionsData.config = BUILTIN_CONFIG;
            }
            if (versionsData.store < BUILTIN_STORE)
            {
                versionsData.store = BUILTIN_STORE;
            }
        }
    }

    /// <summary>
    /// When offline, this returns without calling either callback, and onError is never used. On
    /// first run onComplete fires immediately, before the download; otherwise it fires once the
    /// download succeeds, fails or cannot be parsed.
    /// </summary>
    internal void RefreshGameVersionsData(Action onComplete = null, Action<String> onError = null)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }
        if (isFirstTime)
        {
            Helpers.Callback(onComplete);
        }
        AssetDownloader.Instance.DownloadAsset(gameVersionURL,
          (float progress) =>
          {
          },
          (String errorMessage) =>
          {
              this.Print("Failed to download game versions data from the Internet, using local one");
              if (!isFirstTime)
              {
                  Helpers.Callback(onComplete);
              }
          },
          (downloadedData) =>
          {
              this.Print("Successfully download game versions from the internet");
              String str = downloadedData.text;
              fsData data;

              GameVersionModel parsedVersionData = null;
              // Invalid JSON or a null result keeps the current versions and saves nothing.
              if (fsJsonParser.Parse(str, out data).Failed || FileUtilities.JSONSerializer.TryDeserialize<GameVersionModel>(data, ref parsedVersionData).Failed || parsedVersionData == null)
              {
                  this.Print("Failed to download game version data from the Internet, using local game version");
                  if (!isFirstTime)
                  {
                      Helpers.Callback(onComplete);
                  }
                  return;
              }

              // Downloaded versions are stored as received; the builtin floor applies only when
              // loading from disk.
              versionsData = parsedVersionData;
              SaveGameVersionsData();
              if (!isFirstTime)
              {
                  Helpers.Callback(onComplete);
              }
          },
          timeout: 15
        );
    }

    private void SaveGameVersionsData()
    {
        FileUtilities.SerializeObjectToFile<GameVersionModel>(versionsData, gameversionWritePath, ENCRYPTION_KEY);
    }

    public void SaveGameConfigData()
    {
        FileUtilities.SerializeObjectToFile<GameConfigModel>(configs, gameconfigWritePath, ENCRYPTION_KEY);
    }

    /// <summary>
    /// A missing file yields a model tagged with the builtin version, whose levelDataURL is the
    /// class default.
    /// </summary>
    public void LoadGameConfigDataFromLocal()
    {
        configs = FileUtilities.DeserializeObjectFromFile<GameConfigModel>(gameconfigWritePath, ENCRYPTION_KEY);
        if (configs == null)
        {
            configs = new GameConfigModel()
            {
                configVersion = BUILTIN_CONFIG
            };
        }
    }

    public void LoadGameDataFromLocal()
    {
        // A missing file yields GameData with activeSong 1.
        gameData = FileUtilities.DeserializeObjectFromFile<GameData>(gameDataWritePath, ENCRYPTION_KEY);
        if (gameData == null)
        {
            gameData = new GameData()
            {
                activeSong = 1
            };
        }
#if UNITY_EDITOR
    MapData maps = new MapData();        maps.data.Add(new FloorData
        {
            shape = Shapes.Square,
            angle = 180,
            effect = Effects.None,
        });        FileUtilities.SerializeObjectToFile<MapData>(maps, "E:/Source/justonetap/DownloadedData/" + GAME_DATA_FILE);
#endif
    }

    /// <summary>
    /// Player data is read and written without the encryption key the other files use. A new player
    /// starts with GameConfig.MaxEnergy lives, which is the field default until the Remote Config
    /// fetch completes.
    /// </summary>
    public void LoadPlayerDataFromLocal()
    {
        playerData = FileUtilities.DeserializeObjectFromFile<PlayerData>(playerDataWritePath);
        if (playerData == null)
        {
            playerData = new PlayerData(SingletonMono<GameConfig>.Instance.MaxEnergy);
        }
        SavePlayerData();
    }

    /// <summary>
    /// Saves and then reloads, so playerData becomes the object read back from disk. References
    /// held to the previous object no longer track it.
    /// </summary>
    public void SavePlayerData()
    {
        FileUtilities.SerializeObjectToFile<PlayerData>(playerData, playerDataWritePath);
        playerData = FileUtilities.DeserializeObjectFromFile<PlayerData>(playerDataWritePath);
    }

    /// <summary>
    /// Skips when the cached config already carries the advertised version. onComplete is called on
    /// every path, and onError is never used.
    /// </summary>
    public void RefreshGameConfigData(Action onComplete = null, Action<String> onError = null)
    {
        if (configs.configVersion == VersionsData.config)
        {
            this.Print("No changed in game config version, skipping updates...");
            Helpers.Callback(onComplete);
            return;
        }

        // A cached config of some other downloaded version is replaced by the builtin one. If the
        // builtin version is the advertised one, that is saved and the refresh ends without
        // downloading.
        if (configs.configVersion != BUILTIN_CONFIG)
        {
            configs = new GameConfigModel()
            {
                configVersion = BUILTIN_CONFIG
            };
            if (BUILTIN_CONFIG == VersionsData.config)
            {
                SaveGameConfigData();
                Helpers.Callback(onComplete);
                return;
            }
        }
        // Offline, this completes with whatever config is now loaded.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Helpers.Callback(onComplete);
            this.Print("Can not connect to the Internet, using local game config");
            return;
        }

        AssetDownloader.Instance.DownloadAndCacheAsset(configURL, VersionsData.config,
          (float progress) =>
          {
          },
          (String errorMessage) =>
          {
              this.Print("Failed to download game data from the Internet, using local game config");
              Helpers.Callback(onComplete);
          },
          (downloadedData) =>
          {
              this.Print("Successfully download game config");
              String str = downloadedData.text;

              fsData data;

              GameConfigModel parsedData = null;
              if (fsJsonParser.Parse(str, out data).Failed || FileUtilities.JSONSerializer.TryDeserialize<GameConfigModel>(data, ref parsedData).Failed || parsedData == null)
              {
                  this.Print("Failed to download game data from the Internet, using local game config");
                  Helpers.Callback(onComplete);
                  return;
              }

              configs = parsedData;
              // The version is taken from VersionsData rather than the JSON, so the equality check
              // at the top skips the next refresh.
              GameConfigs.configVersion = VersionsData.config;
              SaveGameConfigData();

              this.Print("New game config data loaded, version: " + parsedData.configVersion);

              Helpers.Callback(onComplete);
          },
          timeout: 15
        );
    }

    /// <summary>
    /// If the cached asset version matches the advertised store version, the saved store file is
    /// read. If the advertised version is the builtin one, the bundled CSV is parsed. Otherwise
    /// storeData keeps its current value and a download may follow.
    /// </summary>
    public void RefreshStoreData(string builtinStoreDataName, Action onComplete = null, Action<String> onError = null)
    {
        int assetVersion = AssetDownloader.Instance.GetAssetVersion(configs.levelDataURL);
        if (assetVersion == VersionsData.store)
        {
            storeData = FileUtilities.DeserializeObjectFromFile<StoreDataModel>(storedataWritePath, ENCRYPTION_KEY);
        }
        else if (VersionsData.store == BUILTIN_STORE)
        {
            LoadBuiltinStoreData(builtinStoreDataName);
        }

        // Only a missing or empty catalogue triggers a download. A loaded one is re-saved, and the
        // method completes.
        var needDownload = (storeData == null || storeData.levels == null || storeData.levels.Count <= 0);
        if (!needDownload)
        {
            this.Print("No changes to store data, skipping updates...");
            SaveStoreData();
            // onComplete and onError are invoked here without null checks, so callers must supply
            // both.
            onComplete();
            return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            OnUnableToDownloadStoreData(needDownload, builtinStoreDataName, onComplete, onError,
               errorMessage1: "Fail to load store data file",
               errorMessage2: "Can not connect to the Internet, using local game store data");
            return;
        }

        AssetDownloader.Instance.DownloadAndCacheAsset(configs.levelDataURL, VersionsData.store,
          (float progress) =>
          {
          },
          (String errorMessage) =>
          {
              OnUnableToDownloadStoreData(needDownload, builtinStoreDataName, onComplete, onError,
                  errorMessage1: "Error trying to download store data: " + errorMessage,
                  errorMessage2: "Failed to download game data from the Internet, using local game store data");
              
              return;
          },
          (downloadedData) =>
          {
              this.Print("Successfully download store data csv");
              String csv = downloadedData.text;

              StoreDataModel parsedData = ParseStoreData(csv);
              if (parsedData == null)
              {
                  OnUnableToDownloadStoreData(needDownload, builtinStoreDataName, onComplete, onError,
                      errorMessage1: "Could not de-serialize game data downloaded from server",
                      errorMessage2: "Failed to download game data from the Internet, using local store data");
                  return;
              }
              storeData = parsedData;
              // Stamped with the advertised store version before saving.
              storeData.version = VersionsData.store;
              SaveStoreData();
              this.Print("New game store data loaded, version: " + parsedData.version);
              onComplete();
          },
          timeout: 15
        );
    }

    public void GetMapData(string url, Action<MapData> onComplete = null, Action<String> onError = null)
    {
        MapData mapData = FileUtilities.DeserializeObjectFromFile<MapData>(url, ENCRYPTION_KEY);
        var needDownload = (mapData == null || mapData.data == null || mapData.data.Count <= 0);
        if (!needDownload)
        {
            this.Print("No changes to map data, skipping updates...");
            SaveStoreData();
            onComplete(mapData);
            return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            onError("Can not connect to the Internet, using local map");
            return;
        }

        AssetDownloader.Instance.DownloadAndCacheAsset(url, VersionsData.store,
          (float progress) =>
          {
          },
          (String errorMessage) =>
          {
              onError("Error trying to download map data: " + errorMessage);
          },
          (downloadedData) =>
          {
              this.Print("Successfully download map data");
              String csv = downloadedData.text;              MapData parsedData = new MapData { data = ParseMapData(csv) };
              if (parsedData.data == null)
              {
                  onError("Could not de-serialize map data downloaded from server");
                  return;
              }
              onComplete(parsedData);
          },
          timeout: 15
        );
    }

    /// <summary>
    /// fileName is a path inside a Resources folder, without extension.
    /// </summary>
    public void LoadBuiltinMap(string fileName, Action<string> onError, Action<string> onComplete)
    {
        var map = Resources.Load<TextAsset>(fileName);
        if (map != null)
            onComplete(map.text);
        else
        {
            onError("Load map is failed");
        }
    }

    public void LoadBuiltinSound(string fileName, Action<string> onError, Action<AudioClip> onComplete)
    {
        var clip = Resources.Load<AudioClip>(fileName);
        if (clip != null)
            onComplete(clip);
        else
        {
            onError("Load sound is failed");
        }
    }

    /// <summary>
    /// Falls back to the bundled CSV only when nothing usable was loaded. onError fires only if
    /// that resource is also missing; otherwise errorMessage2 is logged and onComplete fires.
    /// </summary>
    private void OnUnableToDownloadStoreData(bool needDownload, String builtinStoreDataName, Action onComplete, Action<String> onError, String errorMessage1, String errorMessage2)
    {
        if (needDownload && !LoadBuiltinStoreData(builtinStoreDataName))
        {
            onError(errorMessage1);
            return;
        }
        Debug.Log(errorMessage2);
        onComplete();
    }

    /// <summary>
    /// Returns true whenever the resource exists, even if its text is empty and parsing yields
    /// null.
    /// </summary>
    private bool LoadBuiltinStoreData(string builtinStoreDataName)
    {
        // Reset first, so a missing resource leaves an empty model rather than the previous data.
        storeData = new StoreDataModel();
        TextAsset csvTxt = Resources.Load<TextAsset>(builtinStoreDataName);
        if (csvTxt != null)
        {
            String csv = csvTxt.text;
            storeData = ParseStoreData(csv);

            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns null for null or empty text. The result's levels list can be empty if no row matches
    /// the header width.
    /// </summary>
    private static StoreDataModel ParseStoreData(string csv)
    {
        if (String.IsNullOrEmpty(csv))
        {
            return null;
        }
        StoreDataModel data = new StoreDataModel();
        List<LevelDataModel> songs = new List<LevelDataModel>(100);
        Dictionary<string, int> columnName = new Dictionary<string, int>(10);

        //construct LevelDatas

        CSVReader.LoadFromString(csv, delegate (int lineIndex, List<string> content)
        {
            // The header row maps column names to indexes, so the CSV's column order is free. A
            // duplicate header name throws.
            if (lineIndex == 0)
            {
                for(int i = 0; i < content.Count; i++)
                {
                    columnName.Add(content[i], i);
                }
                return;
            }

            // Rows whose field count differs from the header are skipped. A missing column or an
            // unparsable number in a kept row throws. Decimals use a dot whatever the device's
            // culture, and the mapURL column fills dataURL.
            if (content.Count == columnName.Count)
            {
                LevelDataModel track = new LevelDataModel
                {
                    ID = int.Parse(content[columnName["ID"]]),
                    name = content[columnName["name"]],
                    songURL = content[columnName["songURL"]],
                    dataURL = content[columnName["mapURL"]],
                    bpm = float.Parse(content[columnName["bpm"]], CultureInfo.InvariantCulture),
                    dpb = float.Parse(content[columnName["dpb"]], CultureInfo.InvariantCulture),
                    multiplier = float.Parse(content[columnName["multiplier"]], CultureInfo.InvariantCulture),
                    volume = float.Parse(content[columnName["volume"]], CultureInfo.InvariantCulture),
                    author = content[columnName["author"]],
                    fileVersion = int.Parse(content[columnName["fileVersion"]]),
                    isBuiltin = int.Parse(content[columnName["isBuiltin"]]),
                    special = int.Parse(content[columnName["special"]])
                };
                songs.Add(track);
            }
        });

        data.levels = songs;
        return data;
    }

    /// <summary>
    /// Same header rules as ParseStoreData. shape and item must be exact Shapes or Effects member
    /// names or numbers.
    /// </summary>
    public static List<FloorData> ParseMapData(string csv)
    {
        if (string.IsNullOrEmpty(csv))
        {
            return null;
        }
        
        List<FloorData> map = new List<FloorData>();
        Dictionary<string, int> columnName = new Dictionary<string, int>(10);

        CSVReader.LoadFromString(csv, delegate (int lineIndex, List<string> content)
        {
            if (lineIndex == 0)
            {
                for (int i = 0; i < content.Count; i++)
                {
                    columnName.Add(content[i], i);
                }
                return;
            }

            if (content.Count == columnName.Count)
            {
                FloorData floor = new FloorData
                {
                    index = int.Parse(content[columnName["STT"]]),
                    shape = (Shapes)Enum.Parse(typeof(Shapes), content[columnName["shape"]])
                };
                floor.side = !int.TryParse(content[columnName["side"]], out floor.side) ? 0 : floor.side;
                floor.angle = int.Parse(content[columnName["angle"]]);
                floor.effect = (Effects)Enum.Parse(typeof(Effects), content[columnName["item"]]);
                // A failed TryParse leaves 0 in the out field, so the fallback to 1 is needed for
                // speed. The fallback of 0 for side matches what TryParse already leaves.
                floor.speed = !float.TryParse(content[columnName["speed"]], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out floor.speed) ? 1 : floor.speed;
                map.Add(floor);
            }
        });
        return map;
    }

    public void SaveStoreData()
    {
        FileUtilities.SerializeObjectToFile<StoreDataModel>(storeData, storedataWritePath, ENCRYPTION_KEY);
    }

    /// <summary>
    /// A missing file yields an empty model whose levels are null.
    /// </summary>
    public void LoadStoreDataFromLocal()
    {
        storeData = FileUtilities.DeserializeObjectFromFile<StoreDataModel>(storedataWritePath, ENCRYPTION_KEY);
        if (storeData == null)
        {
            storeData = new StoreDataModel();
        }
    }

    public void Save()
    {
        SavePlayerData();
    }

    private void OnApplicationQuit()
    {
        Save();
        SendNotify();
    }

    /// <summary>
    /// Pausing saves the data and schedules the notification. Resuming cancels the notification and
    /// credits lives earned while away.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            Save();
            SendNotify();
        }
        else
        {
            Assets.SimpleAndroidNotifications.NotificationManager.CancelAll();
            ReloadLiveAfterPauseGame();
        }
    }

    /// <summary>
    /// Schedules only when no lives remain. It fires after three recharge intervals, e.g. 3 × 60 s
    /// = 180 s with the default interval.
    /// </summary>
    private void SendNotify()
    {
        if (playerData.energy < 1)
        {
            Debug.LogError("SendWithAppIcon " + (SingletonMono<GameConfig>.Instance.BonusLifeIntervalTime * 3));
            Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon(new TimeSpan(0, 0, SingletonMono<GameConfig>.Instance.BonusLifeIntervalTime * 3), "Lives recharged", "Let's dance again.", Color.gray, Assets.SimpleAndroidNotifications.NotificationIcon.Event);
        }
    }

    /// <summary>
    /// With the defaults, happy hour ends 900 s (15 min) after claiming, and the next one opens
    /// 28800 s (8 h) after claiming.
    /// </summary>
    public void ClaimHappyHour()
    {
        PlayerData.lastTime = DateTime.Now;
        PlayerData.received = true;

        PlayerData.happyHourTime = DateTime.Now;
        PlayerData.happyHourEnd = DateTime.Now.AddSeconds(SingletonMono<GameConfig>.Instance.HappyHourTime);
        PlayerData.nextHappyHour = DateTime.Now.AddSeconds(SingletonMono<GameConfig>.Instance.HappyHourIntervalTime);
        PlayerData.SaveData();
        SoundManager.getInstance().PlaySfxByName("sfx_prize_reveal");
    }

    public void Purchase50Energy()
    {
        PlayerData.AddEnergy(50);
        PlayerData.SaveData();
    }

    public void PurchaseVip()
    {
        PlayerData.isVip = true;
        PlayerData.SaveData();
        // Invoked without a null check, so a listener must be subscribed before purchase.
        onChangeVipStatus();
    }

    public void PurchaseRemoveAds()
    {
        PlayerData.isRemoveAds = true;
        PlayerData.SaveData();
    }

    /// <summary>
    /// Sets the expiry to 24 hours from now, replacing any remaining time rather than adding to it.
    /// </summary>
    public void PurchaseFreeLive24h()
    {
        PlayerData.timeFreeLiveADay = DateTime.Now.AddDays(1);
        PlayerData.SaveData();
    }

    /// <summary>
    /// Choosing the current character does nothing. Otherwise the switch happens only inside the
    /// rewarded-video callback, and nothing here saves it.
    /// </summary>
    public void ChangeCharacter(int id)
    {
        if (PlayerData.currentCharacter != id)
        {
            SingletonMono<AdsManager>.Instance.ShowRewardedVideo(() =>
            {
                PlayerData.currentCharacter = id;
                PlayerData.SetOwnedCharacter(id);
            });
        }
    }

    /// <summary>
    /// Credits one life per whole interval since lastReceiveLifeTime, capped at MaxEnergy. Example
    /// with a 60 s interval: 150 s away gives 2 lives and advances the time by 120 s, leaving 30 s
    /// toward the next life.
    /// </summary>
    private void ReloadLiveAfterPauseGame()
    {
        TimeSpan s = DateTime.Now - SingletonMono<GameManager>.Instance.PlayerData.lastReceiveLifeTime;
        var dif = s.TotalSeconds;
        if (dif > SingletonMono<GameConfig>.Instance.BonusLifeIntervalTime && PlayerData.energy < SingletonMono<GameConfig>.Instance.MaxEnergy)
        {
            var earnedLives = (int)(dif / SingletonMono<GameConfig>.Instance.BonusLifeIntervalTime);
            PlayerData.energy += earnedLives;
            if (PlayerData.energy > SingletonMono<GameConfig>.Instance.MaxEnergy)
            {
                PlayerData.energy = SingletonMono<GameConfig>.Instance.MaxEnergy;
            }
            // Advances by whole intervals only, so the partial interval carries over. The count
            // includes any lives the cap discarded.
            PlayerData.lastReceiveLifeTime = PlayerData.lastReceiveLifeTime.
                AddSeconds(earnedLives * SingletonMono<GameConfig>.Instance.BonusLifeIntervalTime);
        }
        // Milliseconds until the next interval ends. This goes negative when nothing was credited,
        // e.g. at full energy, and FixedUpdate then calls this method again on the next step.
        var value = PlayerData.lastReceiveLifeTime.AddSeconds(SingletonMono<GameConfig>.Instance.BonusLifeIntervalTime);
        countdownRecharge = (float)(value - DateTime.Now).TotalMilliseconds;
    }

    /// <summary>
    /// Inside FixedUpdate, Time.deltaTime returns the fixed timestep. Multiplying by 1000 keeps the
    /// countdown in milliseconds.
    /// </summary>
    private void FixedUpdate()
    {
        if (countdownRecharge > 0)
        {
            countdownRecharge -= Time.deltaTime * 1000;
        }
        else
        {
            ReloadLiveAfterPauseGame();
        }
    }

    public float countdownRecharge;
}
