/*
 * Runs the game without a player: it seeds Random, calls Engine.RunInitializers, registers the
 * "Abydos" scene builder and builds the persistent GameRoot. It then reads commands from standard
 * input and hands each one to Run, which advances the engine in frames of Step seconds. Each
 * command line is echoed with "> " before it runs. An exception is printed and reading continues.
 * A false return from Run, the end of input or Application.quitRequested ends the loop. Commands
 * name objects as a root name followed by a child path, which Find resolves.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The start: does Unity's part and no more. It runs the [RuntimeInitializeOnLoadMethod] methods,
/// builds the first scene, tells the stand-in what the battle scene "Abydos" holds, then runs
/// frames at a fixed step while it reads commands, one a line, from standard input.
/// </summary>
public static class Program
{
    /// <summary>
    /// Frame length in seconds for every Engine.Step call made here; "wait" divides by it, so "wait
    /// 0.5" runs 15 frames.
    /// </summary>
    public const float Step = 1 / 30f;

    public static int Main(string[] args)
    {
        // Without "--seed N" each run gets a different seed. The loop stops one short of the end,
        // so a trailing "--seed" with no value is ignored, and a later "--seed" overrides an
        // earlier one.
        int seed = Environment.TickCount;
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--seed") seed = int.Parse(args[i + 1]);
        UnityEngine.Random.InitState(seed);
        Engine.RunInitializers(typeof(GameRoot).Assembly);
        // The builder is registered before any scene is built, so a load of "Abydos" by name can
        // find it.
        SceneManager.scenes["Abydos"] = BuildAbydos;
        BuildFirstScene();
        string line;
        // The quit flag is checked before each read, so no further line is read after a quit is
        // requested.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            // Only an unindented "#" marks a comment line; "  #x" is trimmed and run as a command.
            if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try
            {
                if (!Run(line.Trim())) break;
            }
            catch (Exception e)
            {
                // The full exception is printed and the next line is still read, so a bad argument
                // does not end the run.
                Console.WriteLine("Error: " + e);
            }
        }
        return 0;
    }

    /// <summary>GameRoot with its map config, AudioManager, InputManager and the UI canvas: kept across scenes with GameRoot.</summary>
    static void BuildFirstScene()
    {
        var root = new GameObject("GameRoot");
        // The root stays inactive while its components are configured, and is activated only at
        // the end.
        root.SetActive(false);
        root.AddComponent<GameRoot>().mapCfg = Resources.Load<MapCfg>("GameData/Map/Abydos");

        var audio = AddChild(root, "AudioManager").AddComponent<AudioManager>();
        audio.audioMixer = new AudioMixer("Music", "Sound");
        // Every entry gets an empty key, so AudioManagerBase.Start keys each entry by its clip's
        // name.
        audio.list = new[] { "Upgradate", "Upset", "Success", "Sweat", "C1", "C2", "C3", "C4", "C5", "C6", "C7", "UI_Gacha_SR", "Dot", "Music" }
            .Select(n => new KVP<string, AudioClip>("", Resources.Load<AudioClip>("Audio/Sound/" + n))).ToList();

        var input = AddChild(root, "InputManager").AddComponent<InputManager>();
        // Each action answers to two keys, and only while the window state is Game.
        Bind(input, InputState.Left, KeyCode.A, KeyCode.LeftArrow);
        Bind(input, InputState.Right, KeyCode.D, KeyCode.RightArrow);
        Bind(input, InputState.Down, KeyCode.S, KeyCode.DownArrow);
        Bind(input, InputState.Shoot, KeyCode.Space, KeyCode.J);

        // The canvas is a child of GameRoot, so it persists across scenes with GameRoot.
        Object.Instantiate(Resources.Load<GameObject>("UI/Canvas"), root.transform).name = "Canvas";
        root.SetActive(true);
    }

    static void Bind(InputManager input, InputState state, params KeyCode[] keys)
    {
        // The binding's window state is fixed to Game; InputManagerBase ignores these keys in any
        // other window state.
        input.InputList.Add(new KVP<InputState, InputItem>(state, new InputItem { keys = keys.ToList(), state = WindowState.Game }));
    }

    /// <summary>The battle scene: MapRoot and its layers, the main camera with CameraManager, BoxManager.</summary>
    static void BuildAbydos()
    {
        var map = new GameObject("MapRoot");
        foreach (var name in new[] { "Ground", "BackGround", "Build", "Student", "Enemy", "Prop", "Tree", "Light" })
            AddChild(map, name);
        // The layers must be created first, because GameObject.Find resolves this path by name.
        GameObject.Find("MapRoot/BackGround").transform.position = new Vector3(0, 0, 10);
        GameObject.Find("MapRoot/Light").AddComponent<Light>();
        // The clone is renamed so that Find and "dump" see "Main Camera" rather than the default
        // clone name.
        Object.Instantiate(Resources.Load<GameObject>("Prefab/System/MainCamera")).name = "Main Camera";
        Object.Instantiate(Resources.Load<GameObject>("Prefab/System/BoxManager")).name = "BoxManager";
    }

    static GameObject AddChild(GameObject parent, string name)
    {
        var go = new GameObject(name);
        // worldPositionStays false keeps each child at its parent's origin.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>One command; false ends the run.</summary>
    public static bool Run(string line)
    {
        // The line splits at the first space only. For example, "set Canvas/Vol 0.5" gives "set"
        // and "Canvas/Vol 0.5".
        var parts = line.Split(' ', 2);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "wait":
                // Seconds are rounded to whole frames, so a wait shorter than half a step runs no
                // frames. The loop stops early once quit is requested.
                for (int i = Mathf.RoundToInt(float.Parse(arg, CultureInfo.InvariantCulture) / Step); i > 0 && !Application.quitRequested; i--)
                    Engine.Step(Step);
                break;
            case "down":
            case "up":
                // The key stays held until a matching "up" command. An unknown key name throws in
                // Enum.Parse, and Main reports it.
                Input.SetKey(Enum.Parse<KeyCode>(arg), parts[0] == "down");
                break;
            case "tap":
                // The press and the release fall in separate frames, so key-down and key-up can
                // each be seen once.
                Input.SetKey(Enum.Parse<KeyCode>(arg), true);
                Engine.Step(Step);
                Input.SetKey(Enum.Parse<KeyCode>(arg), false);
                Engine.Step(Step);
                break;
            case "click":
                var button = Find(arg)?.GetComponent<Button>();
                // Unity's bool conversion fails for a missing object or a missing Button, and
                // inactive or disabled buttons are refused too.
                if (button && button.isActiveAndEnabled) button.onClick.Invoke();
                else Console.WriteLine("Cannot click " + arg);
                break;
            case "press":
            case "release":
                var target = Find(arg);
                if (target && target.activeInHierarchy)
                    foreach (var handler in target.GetComponents<IEventSystemHandler>())
                    {
                        // Every pointer handler on the object receives the event, for example
                        // ButtonPressDetector.
                        if (parts[0] == "press") (handler as IPointerDownHandler)?.OnPointerDown(new PointerEventData());
                        else (handler as IPointerUpHandler)?.OnPointerUp(new PointerEventData());
                    }
                else Console.WriteLine("Cannot " + parts[0] + " " + arg);
                break;
            case "set":
                // The split is at the last space, so the path may contain spaces. An argument with
                // no space throws, and Main reports it.
                var item = Find(arg.Substring(0, arg.LastIndexOf(' ')));
                float value = float.Parse(arg.Substring(arg.LastIndexOf(' ') + 1), CultureInfo.InvariantCulture);
                // A Slider takes priority over a Dropdown. A Dropdown gets the value truncated, so
                // 2.9 becomes 2.
                if (item && item.GetComponent<Slider>()) item.GetComponent<Slider>().value = value;
                else if (item && item.GetComponent<Dropdown>()) item.GetComponent<Dropdown>().value = (int)value;
                else Console.WriteLine("Cannot set " + arg);
                break;
            case "dump":
                // With no argument every active root is printed; otherwise only the named object
                // is printed, and only if it is active.
                foreach (var root in arg.Length == 0 ? Engine.Roots.Where(r => r.activeInHierarchy) : new[] { Find(arg) }.Where(g => g && g.activeInHierarchy))
                    Dump(root.transform, 0);
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("Unknown command " + parts[0]);
                break;
        }
        return true;
    }

    static GameObject Find(string path)
    {
        var names = path.Split('/', 2);
        var root = Engine.Roots.FirstOrDefault(r => r.name == names[0]);
        // The first segment must equal a root's name exactly, and the first match wins. The rest
        // of the path is resolved by transform.Find, so a missing part gives null.
        return root == null || names.Length == 1 ? root : root.transform.Find(names[1])?.gameObject;
    }

    /// <summary>What the screen would show: the active objects, x positions, texts, colours, fills, playing sounds, disabled parts.</summary>
    static void Dump(Transform t, int depth)
    {
        // Each line is indented two spaces per depth and shows x with at most two decimals, for
        // example "  Enemy x=3.5".
        var line = new List<string> { new string(' ', depth * 2) + t.name, "x=" + t.position.x.ToString("0.##", CultureInfo.InvariantCulture) };
        foreach (var c in t.GetComponents<Component>())
        {
            if (c is Text text) line.Add("\"" + text.text + "\"");
            // Colour, fill and enabled state are printed only when they differ from the defaults
            // (white, 1, enabled), which keeps the output short.
            if (c is Graphic g && g.color != Color.white) line.Add("color=" + g.color);
            if (c is Image image && image.fillAmount != 1) line.Add("fill=" + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
            if (c is AudioSource a && a.isPlaying) line.Add($"playing={a.clip.name}@{a.outputAudioMixerGroup?.name}:{a.volume.ToString("0.##", CultureInfo.InvariantCulture)}");
            if (c is SkinnedMeshRenderer s && s.sharedMesh) line.Add("mesh=" + s.sharedMesh.name);
            if (c is Slider slider) line.Add("value=" + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
            if (c is Dropdown dropdown) line.Add("value=" + dropdown.value);
            if (c is Behaviour b && !b.enabled) line.Add("disabled:" + c.GetType().Name);
        }
        Console.WriteLine(string.Join(" ", line));
        for (int i = 0; i < t.childCount; i++)
            if (t.GetChild(i).gameObject.activeSelf) Dump(t.GetChild(i), depth + 1);
    }
}
