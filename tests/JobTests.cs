/*
 * Exercises each player-facing feature from start to finish. Each test launches the scene through
 * GameTest, which destroys the previous objects, builds a new scene and runs three frames. The
 * test then calls GameManager, the popups and the controllers directly. It checks the live state,
 * the files saved in the test's own folder, and the console text that the logger writes. Downloads
 * finish on other threads, so checks that depend on them wait with Until. Behaviour driven by
 * frames, such as recharge, fades and state changes, is advanced with Frames. With no Remote
 * Config values, lives start from a maximum of 20 and come back one per 60 seconds.
 */
using System;
using System.Globalization;
using System.IO;
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test a job, through the start's scene.
/// </summary>
public class JobTests : GameTest
{
    [Fact]
    public void StartEntersLevelsWithTheBuiltinCatalogue()
    {
        // German culture writes decimals with a comma, so the 1.2 multiplier asserted below shows
        // the catalogue is parsed the same way whatever the culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Launch();
        Assert.Equal(Bootstrap.State.Levels, Bootstrap.StateMachine.Current);
        Assert.True(scene["Levels"].activeSelf);
        Assert.False(scene["Game"].activeSelf);
        Assert.True(Game.initialized);
        Assert.Equal(new[] { 1, 2, 3 }, Game.StoreData.levels.ConvertAll(l => l.ID));
        Assert.Equal("maps/level1", Game.StoreData.levels[0].dataURL);
        Assert.Equal(1.2f, Game.StoreData.levels[1].multiplier);

        // A second launch on the same save folder sees the player saved by the first, so it is no
        // longer a first run.
        Launch();
        Assert.False(Game.isFirstTime);
        // Reloading from the save file proves that the full catalogue, level names included, was
        // written to disk.
        Game.LoadStoreDataFromLocal();
        Assert.Equal("Rain, Then Sun", Game.StoreData.levels[2].name);
    }

    [Fact]
    public void VersionsAreDownloadedAndSaved()
    {
        Launch(null, ServerUrl("versions.json"));
        // The versions file is fetched in the background, so the test waits. The next launch
        // passes no URL and still reads config 3, so the value came from disk.
        Until(() => Game.VersionsData.config == 3);
        Launch();
        Assert.Equal(3, Game.VersionsData.config);
    }

    [Fact]
    public void AHigherConfigVersionDownloadsTheConfig()
    {
        // Three launches are needed. The first saves advertised config version 3. The second sees
        // 3 above the built-in 2 and downloads the config. The third, with no URLs, reads the
        // cached config.
        Launch(ServerUrl("config.json"), ServerUrl("versions.json"));
        Until(() => Game.VersionsData.config == 3);
        Launch(ServerUrl("config.json"));
        Until(() => Game.GameConfigs.configVersion == 3);
        Launch();
        Assert.Equal("http://127.0.0.1:8765/leveldata.csv", Game.GameConfigs.levelDataURL);
    }

    [Fact]
    public void AHigherStoreVersionDownloadsTheCatalogue()
    {
        StoreDownloaded();
        // The fourth level exists only in the downloaded CSV, so its name and the count of 4 after
        // a fresh launch show that the catalogue and its version were saved.
        Assert.Equal(4, Game.StoreData.version);
        Assert.Equal("Server Song", Game.StoreData.levels[3].name);
        Launch();
        Game.LoadStoreDataFromLocal();
        Assert.Equal(4, Game.StoreData.levels.Count);
    }

    [Fact]
    public void RemoteConfigValuesReplaceTheDefaults()
    {
        // With no Remote Config source the fetch faults and logs it, and MaxEnergy keeps its
        // default of 20. Pointing at the server file raises it to 25 and the interval to 60.
        Environment.SetEnvironmentVariable("REMOTE_CONFIG_FILE", null);
        Launch();
        Until(() => log.ToString().Contains("Fetch RemoteConfig Faulted"));
        Assert.Equal(20, SingletonMono<GameConfig>.Instance.MaxEnergy);

        Environment.SetEnvironmentVariable("REMOTE_CONFIG_FILE", Path.GetFullPath(Server + "remote-config.json"));
        Launch();
        Until(() => SingletonMono<GameConfig>.Instance.MaxEnergy == 25);
        Assert.Equal(60, SingletonMono<GameConfig>.Instance.BonusLifeIntervalTime);
    }

    [Fact]
    public void ANewPlayerGetsMaxEnergyLivesSavedUnencrypted()
    {
        Launch();
        // A new player starts at MaxEnergy, 20. SavedPlayer reads the file directly, so the launch
        // already saved the player. The later edit to 7 survives a relaunch.
        Assert.Equal(20, Game.PlayerData.energy);
        Assert.Equal(20, SavedPlayer.energy);
        Game.PlayerData.energy = 7;
        Game.Save();
        Launch();
        Assert.Equal(7, Game.PlayerData.energy);
    }

    [Fact]
    public void LivesRechargeOncePerWholeInterval()
    {
        Launch();
        // 150 s at a 60 s interval is two whole intervals. Energy goes 0 → 2, and
        // lastReceiveLifeTime moves forward by exactly 120 s, not to now, so the spare 30 s counts
        // toward the next life.
        DateTime start = DateTime.Now.AddSeconds(-150);
        Game.PlayerData.energy = 0;
        Game.PlayerData.lastReceiveLifeTime = start;
        // Zeroing the countdown makes the next frame run the recharge check at once.
        Game.countdownRecharge = 0;
        Frames(1);
        Assert.Equal(2, Game.PlayerData.energy);
        Assert.Equal(start.AddSeconds(120), Game.PlayerData.lastReceiveLifeTime);
        // About 30 s of the third interval remain; the range allows for that figure in
        // milliseconds plus the time the test takes.
        Assert.InRange(Game.countdownRecharge, 20000, 31000);
    }

    [Fact]
    public void PauseAndQuitSaveAndNotifyResumeCancelsAndCredits()
    {
        Launch();
        Game.PlayerData.energy = 0;
        // Pausing saves the player and queues exactly one notification while energy is 0.
        PlayerLoop.SendMessage("OnApplicationPause", true);
        Assert.Equal(0, SavedPlayer.energy);
        Assert.Equal("Lives recharged: Let's dance again. in 180 s", Assert.Single(NotificationManager.Pending));

        // 190 s back is three whole 60 s intervals with 10 s spare, so resuming credits 3 lives
        // and clears the pending notification.
        Game.PlayerData.lastReceiveLifeTime = DateTime.Now.AddSeconds(-190);
        PlayerLoop.SendMessage("OnApplicationPause", false);
        Assert.Empty(NotificationManager.Pending);
        Assert.Equal(3, Game.PlayerData.energy);

        // Quitting with 3 lives saves them and queues nothing; quitting again with 0 lives queues
        // one notification.
        PlayerLoop.SendMessage("OnApplicationQuit");
        Assert.Empty(NotificationManager.Pending);
        Assert.Equal(3, SavedPlayer.energy);
        Game.PlayerData.energy = 0;
        PlayerLoop.SendMessage("OnApplicationQuit");
        Assert.Single(NotificationManager.Pending);
    }

    [Fact]
    public void HappyHourIsClaimedSavedAndSounded()
    {
        Launch();
        Game.ClaimHappyHour();
        PlayerData saved = SavedPlayer;
        Assert.True(saved.received);
        // Happy hour lasts 900 s, 15 minutes, and the next one opens after 28800 s, 8 hours; the
        // 10 s lower bound allows for the time the test takes.
        Assert.InRange((saved.happyHourEnd - DateTime.Now).TotalSeconds, 890, 900);
        Assert.InRange((saved.nextHappyHour - DateTime.Now).TotalSeconds, 28790, 28800);
        Assert.False(Game.PlayerData.NeedReduceLive());
        Assert.Contains("Playing sound sfx_prize_reveal", log.ToString());
    }

    [Fact]
    public void PurchasesAreSaved()
    {
        Launch();
        int vipChanges = 0;
        GameManager.onChangeVipStatus = () => vipChanges++;
        Game.Purchase50Energy();
        Game.PurchaseVip();
        Game.PurchaseRemoveAds();
        Game.PurchaseFreeLive24h();
        PlayerData saved = SavedPlayer;
        // 20 starting lives plus 50 bought gives 70. onChangeVipStatus fires once, for the VIP
        // purchase only.
        Assert.Equal(70, saved.energy);
        Assert.True(saved.isVip);
        Assert.Equal(1, vipChanges);
        Assert.True(saved.isRemoveAds);
        Assert.InRange((saved.timeFreeLiveADay - DateTime.Now).TotalHours, 23.9, 24);
    }

    [Fact]
    public void ChangingCharacterTakesARewardedVideo()
    {
        Launch();
        Game.ChangeCharacter(2);
        // The second call asks for a character already owned. The log split yields two pieces,
        // meaning one "Rewarded video watched", so only the first call showed a video. The owned
        // list holds 2 once, with no duplicate.
        Game.ChangeCharacter(2);
        Assert.Equal(2, Game.PlayerData.currentCharacter);
        Assert.Equal(new[] { 2 }, Game.PlayerData.ownedCharacters);
        Assert.Equal(2, log.ToString().Split("Rewarded video watched").Length);
    }

    [Fact]
    public void MapsLoadFromResourcesAndDownloads()
    {
        // Under German culture the map row with index 3 still reads speed 1 and angle 270, and the
        // downloaded copy reads 1.5 at row 2, so map numbers ignore the culture too.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Launch();
        string text = null;
        Game.LoadBuiltinMap("maps/level1", Assert.Fail, t => text = t);
        FloorData last = GameManager.ParseMapData(text)[3];
        Assert.Equal((3, Shapes.Square, 0, 270, Effects.None, 1f), (last.index, last.shape, last.side, last.angle, last.effect, last.speed));

        MapData map = null;
        // The same text is served through a file URL to go through the download path. The
        // catalogue count staying at 3 shows that loading a map leaves the catalogue alone.
        Game.GetMapData(Write("map.csv", text).AbsoluteUri, m => map = m, Assert.Fail);
        Until(() => map != null);
        Assert.Equal(new[] { 0, 90, 180, 270 }, map.data.ConvertAll(f => f.angle));
        Assert.Equal(1.5f, map.data[2].speed);
        Assert.Equal(3, Game.StoreData.levels.Count);

        string error = null;
        // A map missing from Resources takes the error callback with a fixed message instead of
        // the success one.
        Game.LoadBuiltinMap("maps/none", e => error = e, Assert.Fail);
        Assert.Equal("Load map is failed", error);
    }

    [Fact]
    public void BuiltinSoundsPlayAndAMissingOneIsLogged()
    {
        Launch();
        SoundManager.getInstance().PlaySfxByName("get_star_2");
        // A missing sound logs an error rather than throwing, so the call before it has already
        // played.
        SoundManager.getInstance().PlaySfxByName("none");
        Assert.Contains("Playing sound get_star_2", log.ToString());
        Assert.Contains("Error: Load sound is failed", log.ToString());
    }

    [Fact]
    public void GameDataStartsAtSongOne()
    {
        Launch();
        Game.LoadGameDataFromLocal();
        Assert.Equal(1, Game.GameData.activeSong);
        // Loading game data on a fresh save starts at song 1 and writes its file without a save
        // error.
        Assert.DoesNotContain("Could not save", log.ToString());
    }

    [Fact]
    public void LiveRewardGivesOneForAFinishedLevelElseThree()
    {
        Launch();
        // Energy may exceed the maximum: 20 + 1 = 21 after a finished level, then 21 + 3 = 24
        // otherwise.
        Get<GameController>("GameController").finishedLevel = true;
        Get<LiveRewardPopup>("LiveRewardPopup").Enter(null);
        Assert.Equal("YOU JUST GOT 1", Get<Text>("LiveRewardPopup").text);
        Assert.Equal(21, Game.PlayerData.energy);
        Get<GameController>("GameController").finishedLevel = false;
        Get<LiveRewardPopup>("LiveRewardPopup").Enter(null);
        Assert.Equal("YOU JUST GOT 3", Get<Text>("LiveRewardPopup").text);
        Assert.Equal(24, Game.PlayerData.energy);
        Assert.Contains("Playing sound get_star_2", log.ToString());
    }

    [Fact]
    public void LosePopupShowsTheRunAndReplaySpendsALife()
    {
        Launch();
        // 45 percent shows as the text "Level 1: 45%" and as a slider value of 0.45. The popup
        // starts nearly transparent and is fully opaque within 50 frames.
        Get<GameController>("GameController").Percent = 45;
        LosePopup popup = Get<LosePopup>("LosePopup");
        popup.Enter(null);
        Assert.Equal("Level 1: 45%", popup.percentText.text);
        Assert.Equal(0.45f, Get<Slider>("LosePopup").value, 3);
        Assert.True(popup.CanvasRenderer.GetAlpha() < 0.1f);
        Frames(50);
        Assert.True(popup.CanvasRenderer.GetAlpha() >= 1f);

        // Replay triggers the popup's animation, returns to Levels within 20 frames, then enters
        // Game within 10 more. It spends one life, 20 → 19, saves it and resets the run's percent.
        popup.Replay();
        Assert.Contains("LosePopup animation: replay", log.ToString());
        Frames(20);
        Assert.Equal(Bootstrap.State.Levels, Bootstrap.StateMachine.Current);
        Frames(10);
        Assert.Equal(Bootstrap.State.Game, Bootstrap.StateMachine.Current);
        Assert.False(scene["LosePopup"].activeSelf);
        Assert.Equal(19, SavedPlayer.energy);
        Assert.Equal(0, Get<GameController>("GameController").Percent);

        popup.Enter(null);
        // Exit without replaying goes back to Levels.
        popup.Exit();
        Assert.Equal(Bootstrap.State.Levels, Bootstrap.StateMachine.Current);
    }

    [Fact]
    public void NotLivePopupGivesLivesForAVideoAndRestarts()
    {
        Launch();
        Game.PlayerData.energy = 0;
        Get<NotLivePopup>("NotLivePopup").Enter(null);
        // The saved 9 equals ten lives less the one spent by the run that the popup restarts in
        // the Game state.
        Get<NotLivePopup>("NotLivePopup").Get10Lives();
        Assert.Equal(9, SavedPlayer.energy);
        Assert.Equal(Bootstrap.State.Game, Bootstrap.StateMachine.Current);
        Assert.False(scene["NotLivePopup"].activeSelf);

        Get<NotLivePopup>("NotLivePopup").Enter(null);
        Get<NotLivePopup>("NotLivePopup").Exit();
        Assert.Equal(Bootstrap.State.Levels, Bootstrap.StateMachine.Current);
    }

    [Fact]
    public void RestartWithNoLivesOpensNotLivePopup()
    {
        Launch();
        Game.PlayerData.energy = 0;
        // Restarting with no lives logs an error, opens NotLivePopup and stays in Levels.
        Get<GameController>("GameController").Restart();
        Assert.True(scene["NotLivePopup"].activeSelf);
        Assert.Equal(Bootstrap.State.Levels, Bootstrap.StateMachine.Current);
        Assert.Contains("Error: Not lives", log.ToString());
    }

    [Fact]
    public void ConfirmMessageRunsTheTappedCallbackAndCloses()
    {
        Launch();
        PopupConfirmMessage popup = Get<PopupConfirmMessage>("PopupConfirmMessage");
        string tapped = "";
        popup.ShowPopup(new PopupConfirmMessage.PopupConfirmForm { message = "Quit?", btnOk = "Yes", btnCancel = "No", onConfirm = () => tapped += "ok" });
        Assert.Equal(("Quit?", "Yes", "No"), (Get<Text>("Message").text, Get<Text>("OK").text, Get<Text>("Cancel").text));
        Get<Button>("OK").onClick.Invoke();
        Assert.False(scene["PopupConfirmMessage"].activeSelf);

        // The second form sets only onCancel. The final "okcancel" shows that each button ran its
        // own callback once, and that OK on the first form did not also run a cancel.
        popup.ShowPopup(new PopupConfirmMessage.PopupConfirmForm { onCancel = () => tapped += "cancel" });
        Get<Button>("Cancel").onClick.Invoke();
        Assert.Equal("okcancel", tapped);
        Assert.False(scene["PopupConfirmMessage"].activeSelf);
    }

    [Fact]
    public void BackKeyClosesTheTrackedPopup()
    {
        Launch();
        Get<NotLivePopup>("NotLivePopup").Enter(null);
        // Escape counts as down for one frame, which is enough for the back-key handler to close
        // the popup that Enter registered and to forget it.
        PlayerLoop.Press(KeyCode.Escape);
        Frames(1);
        Assert.False(scene["NotLivePopup"].activeSelf);
        Assert.Null(SingletonMono<BackKeyManager>.Instance.currentPopup);
    }

    [Fact]
    public void LogWritesToTheDebugWindow()
    {
        Launch();
        Game.Log("hello");
        // Game.Log turns the debug window on and appends the message with a newline.
        Assert.True(Get<DebugWindow>("DebugWindow").enabled);
        Assert.Equal("hello\n", Get<Text>("DebugWindow").text);
    }

    [Fact]
    public void DeviceIdIsReadOnce()
    {
        Launch();
        Assert.NotEmpty(Game.DeviceID);
        // Assert.Same checks reference identity, so the id string is cached rather than read again
        // on each access.
        Assert.Same(Game.DeviceID, Game.DeviceID);
    }
}
