// The start: the host's part of the engine. It builds the first scene as the engine would load it, runs the
// player loop in real time and reads typed lines, each the player's or the phone's act:
//   <object> <method> [argument]   taps a button wired to that public method
//   back | pause | resume | wait <seconds> | quit (also at end of input)
// After each line it prints the screen: the state, the lives and each open popup with its texts.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    private static Dictionary<string, GameObject> scene;

    public static void Main()
    {
        string saveFolder = Environment.GetEnvironmentVariable("SAVE_DIR");
        if (!string.IsNullOrEmpty(saveFolder)) Application.persistentDataPath = saveFolder;
        BuildScene(Environment.GetEnvironmentVariable("GAME_CONFIG_URL"), Environment.GetEnvironmentVariable("GAME_VERSION_URL"));
        Run(0.5);
        PrintScreen();
        while (true)
        {
            Task<string> read = Task.Run(Console.ReadLine);
            while (!read.IsCompleted) Run(PlayerLoop.FrameTime);
            string line = read.Result?.Trim();
            if (line == null || line == "quit") break;
            if (line.Length == 0) continue;
            Console.WriteLine("> " + line);
            Act(line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries));
            Run(0.1);
            PrintScreen();
        }
        PlayerLoop.SendMessage("OnApplicationQuit");
    }

    /// <summary>The first scene: objects by name, popups hidden, serialized fields set as the engine's loader does.</summary>
    public static Dictionary<string, GameObject> BuildScene(string configURL, string gameVersionURL)
    {
        scene = new Dictionary<string, GameObject>();
        string[] popups = { "LosePopup", "LiveRewardPopup", "NotLivePopup", "PopupConfirmMessage" };
        Add("GameConfig", typeof(GameConfig));
        Add("GameManager", typeof(GameManager));
        Add("Levels");
        Add("Game");
        Add("Bootstrap", typeof(Bootstrap));
        Add("GameController", typeof(GameController));
        Add("LosePopup", typeof(LosePopup), typeof(Text), typeof(ProgressSlide), typeof(Animator));
        Add("LiveRewardPopup", typeof(LiveRewardPopup), typeof(Text));
        Add("NotLivePopup", typeof(NotLivePopup));
        Add("PopupConfirmMessage", typeof(PopupConfirmMessage));
        Add("Message", typeof(Text));
        Add("Cancel", typeof(Text), typeof(Button));
        Add("OK", typeof(Text), typeof(Button));
        Add("DebugWindow", typeof(DebugWindow), typeof(Text));
        Add("BackKeyManager", typeof(BackKeyManager));
        Add("SoundManager", typeof(SoundManager));

        GameManager gameManager = Get<GameManager>("GameManager");
        Set(gameManager, "configURL", configURL);
        Set(gameManager, "gameVersionURL", gameVersionURL);
        gameManager.debugWindown = Get<DebugWindow>("DebugWindow");
        gameManager.openDebugWindown = true;
        gameManager.gameConfig = Get<GameConfig>("GameConfig");
        Set(Get<Bootstrap>("Bootstrap"), "levelsScreen", scene["Levels"]);
        Set(Get<Bootstrap>("Bootstrap"), "gameScreen", scene["Game"]);
        Set(Get<GameController>("GameController"), "notLivePopup", Get<NotLivePopup>("NotLivePopup"));
        foreach (string popup in popups.Take(3)) Set(Get<GamePopup>(popup), "game", Get<GameController>("GameController"));
        LosePopup losePopup = Get<LosePopup>("LosePopup");
        losePopup.percentText = Get<Text>("LosePopup");
        Set(losePopup, "progressSlide", Get<ProgressSlide>("LosePopup"));
        Set(losePopup, "animator", Get<Animator>("LosePopup"));
        Get<LiveRewardPopup>("LiveRewardPopup").messageText = Get<Text>("LiveRewardPopup");
        PopupConfirmMessage confirm = Get<PopupConfirmMessage>("PopupConfirmMessage");
        Set(confirm, "txtMessage", Get<Text>("Message"));
        Set(confirm, "txtCancel", Get<Text>("Cancel"));
        Set(confirm, "txtOk", Get<Text>("OK"));
        Set(confirm, "btnCancel", Get<Button>("Cancel"));
        Set(confirm, "btnOk", Get<Button>("OK"));
        Set(Get<DebugWindow>("DebugWindow"), "logText", Get<Text>("DebugWindow"));
        Get<DebugWindow>("DebugWindow").enabled = false;

        foreach (GameObject gameObject in scene.Values)
        {
            if (!popups.Contains(gameObject.name)) gameObject.SetActive(true);
        }
        return scene;
    }

    private static void Add(string name, params Type[] components)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(false);
        foreach (Type component in components) gameObject.AddComponent(component);
        scene[name] = gameObject;
    }

    private static T Get<T>(string name) where T : Component
    {
        return scene[name].GetComponent<T>();
    }

    private static void Set(object target, string field, object value)
    {
        Type type = target.GetType();
        while (type.GetField(field, Fields) == null) type = type.BaseType;
        type.GetField(field, Fields).SetValue(target, value);
    }

    /// <summary>Runs the player loop in real time.</summary>
    private static void Run(double seconds)
    {
        Stopwatch clock = Stopwatch.StartNew();
        do
        {
            PlayerLoop.Step();
            Thread.Sleep(TimeSpan.FromSeconds(PlayerLoop.FrameTime));
        } while (clock.Elapsed.TotalSeconds < seconds);
    }

    private static void Act(string[] words)
    {
        switch (words[0])
        {
            case "back": PlayerLoop.Press(KeyCode.Escape); return;
            case "pause": PlayerLoop.SendMessage("OnApplicationPause", true); return;
            case "resume": PlayerLoop.SendMessage("OnApplicationPause", false); return;
            case "wait": Run(double.Parse(words[1], CultureInfo.InvariantCulture)); return;
        }
        string argument = words.Length > 2 ? words[2] : null;
        foreach (MonoBehaviour component in scene.TryGetValue(words[0], out GameObject target) ? target.GetComponents<MonoBehaviour>() : new MonoBehaviour[0])
        {
            MethodInfo method = component.GetType().GetMethods()
                .FirstOrDefault(m => m.Name == words.ElementAtOrDefault(1) && m.GetParameters().Length <= 1);
            if (method == null) continue;
            object[] args = method.GetParameters()
                .Select(p => argument == null ? (p.HasDefaultValue ? p.DefaultValue : null) : Convert.ChangeType(argument, p.ParameterType, CultureInfo.InvariantCulture))
                .ToArray();
            try
            {
                method.Invoke(component, args);
            }
            catch (TargetInvocationException e)
            {
                PlayerLoop.LogException(e.InnerException);
            }
            return;
        }
        Console.WriteLine("Nothing to tap: " + string.Join(" ", words));
    }

    private static void PrintScreen()
    {
        Console.WriteLine("== " + Bootstrap.StateMachine.Current + " | lives " + GameManager.getInstance().PlayerData.energy);
        foreach (MonoBehaviour shown in scene.Values.Where(g => g.activeSelf).SelectMany(g => g.GetComponents<MonoBehaviour>()))
        {
            if (shown is Popup || shown is PopupConfirmMessage || shown is DebugWindow && shown.enabled)
            {
                IEnumerable<string> texts = shown.GetType().GetFields(Fields).Where(f => f.FieldType == typeof(Text))
                    .Select(f => ((Text)f.GetValue(shown)).text.Trim());
                Console.WriteLine("   [" + shown.gameObject.name + "] " + string.Join(" | ", texts));
            }
        }
    }
}
