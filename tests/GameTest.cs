using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine's state is static: tests run one at a time, each with its own save folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Launches the start's scene on a fresh save folder, with no Remote Config values and no outside host.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected const string PlayerFile = "251219940988";
    protected const string StoreFile = "9867934593324";
    protected static readonly string Server = Path.Combine(AppContext.BaseDirectory, "../../../../stubs/server/");
    protected readonly string save = Directory.CreateTempSubdirectory().FullName;
    protected readonly StringWriter log = new StringWriter();
    private readonly CultureInfo culture = CultureInfo.CurrentCulture;
    protected Dictionary<string, GameObject> scene;

    protected GameTest()
    {
        PlayerLoop.DestroyAll();
        Console.SetOut(log);
        Application.persistentDataPath = save;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Environment.SetEnvironmentVariable("REMOTE_CONFIG_FILE", Write("remote-config.json", "{}").LocalPath);
    }

    public void Dispose()
    {
        PlayerLoop.DestroyAll();
        CultureInfo.CurrentCulture = culture;
    }

    protected GameManager Game => GameManager.getInstance();

    protected PlayerData SavedPlayer => FileUtilities.DeserializeObjectFromFile<PlayerData>(Path.Combine(save, PlayerFile));

    protected void Launch(string configURL = null, string gameVersionURL = null)
    {
        PlayerLoop.DestroyAll();
        scene = Program.BuildScene(configURL, gameVersionURL);
        Frames(3);
    }

    protected T Get<T>(string name) where T : Component
    {
        return scene[name].GetComponent<T>();
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++) PlayerLoop.Step();
    }

    /// <summary>Runs frames until done holds, for at most five seconds.</summary>
    protected static void Until(Func<bool> done)
    {
        for (int i = 0; i < 1000 && !done(); i++)
        {
            PlayerLoop.Step();
            Thread.Sleep(5);
        }
        Assert.True(done());
    }

    /// <summary>
    /// Launches that bring the game to a catalogue downloaded from a copy in the save folder, at store version 4.
    /// </summary>
    protected void StoreDownloaded()
    {
        string levels = Write("leveldata.csv", File.ReadAllText(Server + "leveldata.csv")).AbsoluteUri;
        string config = Write("config.json", "{\"configVersion\": 3, \"levelDataURL\": \"" + levels + "\"}").AbsoluteUri;
        Uri versions = Write("versions.json", "{\"config\": 3, \"store\": 2}");
        Launch(config, versions.AbsoluteUri);
        Until(() => Game.VersionsData.config == 3);
        Launch(config, versions.AbsoluteUri);
        Until(() => Game.GameConfigs.configVersion == 3);
        Write("versions.json", "{\"config\": 3, \"store\": 4}");
        Launch(config, versions.AbsoluteUri);
        Until(() => Game.VersionsData.store == 4);
        Launch(config);
        Until(() => Game.initialized && Game.StoreData.levels.Count == 4);
    }

    /// <summary>Writes a file into the save folder and gives its URL.</summary>
    protected Uri Write(string name, string content)
    {
        File.WriteAllText(Path.Combine(save, name), content);
        return new Uri(Path.Combine(save, name));
    }

    protected static string ServerUrl(string name)
    {
        return new Uri(Path.GetFullPath(Server + name)).AbsoluteUri;
    }
}
