/*
 * Checks the rules below the features: CSV parsing, the floor on saved versions, the fallbacks in
 * config and store refresh, download timeouts and failures, recharge limits, the conditions for a
 * free replay, and save files locked by a key. Each test works through GameManager or the helper
 * classes directly, using the same launch and wait helpers as the feature tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules, branches and error paths that the jobs rest on.
/// </summary>
public class RuleTests : GameTest
{
    [Fact]
    public void CsvQuotesLineEndsHeaderOrderAndRowWidth()
    {
        List<List<string>> lines = new List<List<string>>();
        // A quoted field keeps its comma and turns doubled quotes into one. CRLF ends a line, a
        // newline inside quotes stays in the field, and trailing commas give empty fields. Line
        // indexes count from 0 in order.
        CSVReader.LoadFromString("a,\"b, \"\"c\"\"\",d\r\n\"e\nf\",,\n", (i, line) => { Assert.Equal(lines.Count, i); lines.Add(line); });
        Assert.Equal(2, lines.Count);
        Assert.Equal(new[] { "a", "b, \"c\"", "d" }, lines[0]);
        Assert.Equal(new[] { "e\nf", "", "" }, lines[1]);

        // Columns are matched by header name, not position, so STT fills the index. The row
        // "1,None" has fewer columns than the header and yields no floor.
        FloorData floor = Assert.Single(GameManager.ParseMapData("speed,item,angle,side,shape,STT\n2,None,90,1,Square,7\n1,None\n"));
        Assert.Equal((7, 1, 90, 2f), (floor.index, floor.side, floor.angle, floor.speed));
    }

    [Fact]
    public void SavedVersionsBelowTheBuiltinOnesAreRaised()
    {
        // Saved versions of 1 are raised on the next launch to the built-in 2 for both config and
        // store.
        Launch(null, Write("versions.json", "{\"config\": 1, \"store\": 1}").AbsoluteUri);
        Until(() => Game.VersionsData.config == 1);
        Launch();
        Assert.Equal((2, 2), (Game.VersionsData.config, Game.VersionsData.store));
    }

    [Fact]
    public void ConfigRefreshBranches()
    {
        Uri versions = Write("versions.json", "{\"config\": 3, \"store\": 2}");
        Launch(null, versions.AbsoluteUri);
        Until(() => Game.VersionsData.config == 3);
        // Offline, and after a failed download, it completes with the built-in config.
        bool done = false;
        Application.internetReachability = NetworkReachability.NotReachable;
        Game.RefreshGameConfigData(() => done = true);
        // Offline, the callback runs before the call returns, with no frame needed.
        Assert.True(done);
        done = false;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Game.RefreshGameConfigData(() => done = true);
        Until(() => done);
        // With no config URL the download fails, and the built-in config version 2 is kept.
        Assert.Equal(2, Game.GameConfigs.configVersion);

        Launch(ServerUrl("config.json"));
        Until(() => Game.GameConfigs.configVersion == 3);
        // Clearing the log means the message checked next can only come from the following launch.
        log.GetStringBuilder().Clear();
        Launch();
        Assert.Contains("No changed in game config version", log.ToString());
        Assert.Equal(3, Game.GameConfigs.configVersion);

        // Advertised back at the built-in version, the cached config gives way to the built-in one.
        Write("versions.json", "{\"config\": 2, \"store\": 2}");
        Launch(null, versions.AbsoluteUri);
        Until(() => Game.VersionsData.config == 2);
        Launch();
        Assert.Equal(2, Game.GameConfigs.configVersion);
        // A freshly built model carries the built-in defaults, which is what the cached config
        // gave way to.
        Assert.Equal(new GameConfigModel().levelDataURL, Game.GameConfigs.levelDataURL);
    }

    [Fact]
    public void StoreRefreshBranches()
    {
        StoreDownloaded();
        // The saved catalogue of the cached version is used, its source gone.
        File.Delete(Path.Combine(save, "leveldata.csv"));
        Launch();
        Assert.Equal(4, Game.StoreData.levels.Count);
        // Without the saved catalogue, the downloader's cached copy serves it with no source.
        File.Delete(Path.Combine(save, StoreFile));
        Launch();
        Until(() => Game.initialized);
        Assert.Equal(4, Game.StoreData.levels.Count);
        // A newer version that fails to download falls back to the built-in catalogue.
        Launch(null, Write("versions.json", "{\"config\": 3, \"store\": 5}").AbsoluteUri);
        Until(() => Game.VersionsData.store == 5);
        Launch();
        Until(() => Game.initialized);
        // The built-in catalogue has 3 levels, and the fallback is logged.
        Assert.Equal(3, Game.StoreData.levels.Count);
        Assert.Contains("Failed to download game data from the Internet, using local game store data", log.ToString());
    }

    [Fact]
    public void DownloadsEndInErrorOnTimeoutAndOnAMissingSource()
    {
        Launch();
        TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        string error = null;
        // The listener accepts the connection but never replies, so only the 0.2 s timeout can end
        // the download. Port 0 takes any free port.
        AssetDownloader.Instance.DownloadAsset("http://" + silent.LocalEndpoint + "/", null, e => error = e, w => Assert.Fail(w.text), 0.2f);
        Until(() => error != null);
        Assert.StartsWith("Timed out", error);
        silent.Stop();

        error = null;
        string missing = new Uri(Path.Combine(save, "missing.csv")).AbsoluteUri;
        AssetDownloader.Instance.DownloadAndCacheAsset(missing, 1, null, e => error = e, w => Assert.Fail(w.text), 5);
        Until(() => error != null);
        // A failed cached download records no version for that URL, so it reads as -1.
        Assert.Equal(-1, AssetDownloader.Instance.GetAssetVersion(missing));
    }

    [Fact]
    public void RechargeIsCappedAtMaxEnergyAndNeedsAWholeInterval()
    {
        Launch();
        // 19 lives with an hour elapsed would earn many lives, but the count stops at MaxEnergy,
        // 20.
        Game.PlayerData.energy = 19;
        Game.PlayerData.lastReceiveLifeTime = DateTime.Now.AddHours(-1);
        Game.countdownRecharge = 0;
        Frames(1);
        Assert.Equal(20, Game.PlayerData.energy);

        Game.PlayerData.energy = 0;
        // 50 s is less than one 60 s interval, so no life is credited.
        Game.PlayerData.lastReceiveLifeTime = DateTime.Now.AddSeconds(-50);
        Game.countdownRecharge = 0;
        Frames(1);
        Assert.Equal(0, Game.PlayerData.energy);
    }

    [Fact]
    public void ReplaysAreFreeForVipAFreeDayOrAHappyHour()
    {
        // A plain player pays a life; VIP status, an unexpired free day, or a running happy hour
        // each makes the replay free.
        Assert.True(new PlayerData(5).NeedReduceLive());
        Assert.False(new PlayerData { isVip = true }.NeedReduceLive());
        Assert.False(new PlayerData { timeFreeLiveADay = DateTime.Now.AddHours(1) }.NeedReduceLive());
        Assert.False(new PlayerData { happyHourEnd = DateTime.Now.AddMinutes(1) }.NeedReduceLive());
    }

    [Fact]
    public void RestartFromFullEnergyStartsTheRechargeClockAndVipRestartsFree()
    {
        Launch();
        Game.PlayerData.lastReceiveLifeTime = DateTime.Now.AddHours(-1);
        // Spending a life from a full 20 resets the recharge clock to now, so the hour-old time is
        // not counted. A VIP restart then leaves 19 untouched.
        Get<GameController>("GameController").Restart();
        Assert.Equal(19, Game.PlayerData.energy);
        Assert.InRange((DateTime.Now - Game.PlayerData.lastReceiveLifeTime).TotalSeconds, 0, 1);

        Game.PlayerData.isVip = true;
        Get<GameController>("GameController").Restart();
        Assert.Equal(19, Game.PlayerData.energy);
    }

    [Fact]
    public void SaveFilesReadBackOnlyWithTheirKey()
    {
        Launch();
        // Reading the store file without a key gives null, yet the game still loads 3 levels from
        // it.
        Assert.Null(FileUtilities.DeserializeObjectFromFile<StoreDataModel>(Path.Combine(save, StoreFile)));
        Game.LoadStoreDataFromLocal();
        Assert.Equal(3, Game.StoreData.levels.Count);

        string path = Path.Combine(save, "keyed");
        FileUtilities.SerializeObjectToFile(new GameData { activeSong = 4 }, path, "key");
        Assert.Equal(4, FileUtilities.DeserializeObjectFromFile<GameData>(path, "key").activeSong);
        // The wrong key gives null rather than throwing.
        Assert.Null(FileUtilities.DeserializeObjectFromFile<GameData>(path, "other"));
    }
}
