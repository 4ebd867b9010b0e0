/*
 * Runs the game without a screen, driven by standard input. A background thread queues each typed
 * line, and the main loop takes at most one queued command per frame, steps the engine, reports
 * new interstitial ads and sleeps for the frame. Apply acts through Find, which picks a component
 * by its object's name, or through PhotonServer. Show and Print write the active object tree as
 * text. A wait command returns a game time before which no further command is taken, while frames
 * keep stepping.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Assets.Code.Enums;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part: runs the scene's frames at about 30 a second and applies the player's
/// typed commands between frames, one a line (see README).
/// </summary>
public static class Program
{
    private const float s_FrameTime = 1 / 30f;
    private const string s_PrefsFile = "game.prefs";

    public static void Main()
    {
        Scene.Build(s_PrefsFile);
        var commands = new BlockingCollection<string>();
        // IsBackground lets the process end while this thread is still blocked in ReadLine.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                commands.Add(line);
            }
            // Marks the end of input, so the loop can tell a drained queue from one still being
            // fed.
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        var waitUntil = 0f;
        var shown = 0;
        while (!EngineLoop.QuitRequested)
        {
            string command;
            // A command needs both a queued line and a game time past the last wait.
            if (Time.time >= waitUntil && commands.TryTake(out command))
            {
                waitUntil = Apply(command.Trim().Split(' '), waitUntil);
            }
            else if (Time.time >= waitUntil && commands.IsCompleted)
            {
                // IsCompleted holds only once input has ended and the queue is empty, so the run
                // stops here with no wait pending.
                break;
            }
            EngineLoop.Step(s_FrameTime);
            // Compared with the last count seen, so several ads within one frame print a single
            // line.
            if (InterstitialAd.ShownCount > shown)
            {
                shown = InterstitialAd.ShownCount;
                Console.WriteLine("interstitial shown");
            }
            // (int)(1/30f * 1000) is 33 ms of real time per frame.
            Thread.Sleep((int)(s_FrameTime * 1000));
        }
        PhotonServer.Reset();
    }

    /// <summary>
    /// Applies one command; gives the game time until which the next one waits.
    /// </summary>
    private static float Apply(string[] c, float waitUntil)
    {
        // Any exception, such as a missing word (index out of range), a bad number or an unknown
        // name, is printed and leaves waitUntil unchanged.
        try
        {
            // A blank line splits into one empty word and falls to the default case.
            switch (c[0])
            {
                case "click":
                    Find<Button>(c[1]).Click();
                    break;
                case "type":
                    // Rejoins every word after the field name with single spaces, which restores
                    // the typed spacing: "type GameName my  game" sets "my  game".
                    Find<InputField>(c[1]).text = string.Join(" ", c.Skip(2));
                    break;
                case "pick":
                    Find<ComboBox>(c[1]).SelectedIndex = int.Parse(c[2]);
                    break;
                case "slide":
                    Find<Slider>(c[1]).value = float.Parse(c[2], CultureInfo.InvariantCulture);
                    break;
                case "toggle":
                    var toggle = Find<Toggle>(c[1]);
                    toggle.isOn = !toggle.isOn;
                    break;
                case "row":
                    // c[1] is a child index under the GamesTable object; that child's
                    // GamesCellSelectable is selected.
                    Find<Tacticsoft.TableView>("GamesTable").transform.GetChild(int.Parse(c[1]))
                        .GetComponent<GamesCellSelectable>().Select();
                    break;
                case "key":
                    // Parsing ignores case, so "key space" gives KeyCode.Space.
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), c[1], true));
                    break;
                case "tap":
                    // "left" taps a quarter of the way across the middle row and any other word
                    // three quarters; at width 800 that is x 200 or 600.
                    Input.Tap(new Vector3(c[1] == "left" ? Screen.width / 4 : Screen.width * 3 / 4, Screen.height / 2));
                    break;
                case "wait":
                    // "wait 1.5" at game time 10 holds further commands until 11.5.
                    return Time.time + float.Parse(c[1], CultureInfo.InvariantCulture);
                case "pause":
                    // Blocks the main loop itself, so no Step runs during the pause, unlike wait.
                    Thread.Sleep((int)(float.Parse(c[1], CultureInfo.InvariantCulture) * 1000));
                    break;
                case "show":
                    Show();
                    break;
                case "room":
                    // Words are room name, an integer, then size, speed and bots names in any
                    // case; these keys are the ones GameProps reads back.
                    var props = new ExitGames.Client.Photon.Hashtable();
                    props["SizeKey"] = Enum.Parse(typeof(ArenaSizeType), c[3], true);
                    props["SpeedKey"] = Enum.Parse(typeof(SpeedType), c[4], true);
                    props["BotsKey"] = Enum.Parse(typeof(BotsType), c[5], true);
                    PhotonServer.OpenRoom(c[1], int.Parse(c[2]), props);
                    break;
                case "arrive":
                    PhotonServer.Arrive(c[1]);
                    break;
                case "depart":
                    PhotonServer.Depart(c[1]);
                    break;
                case "drop":
                    PhotonServer.DropConnection();
                    break;
                default:
                    Console.WriteLine("unknown command: " + c[0]);
                    break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("cannot " + string.Join(" ", c) + ": " + e.Message);
        }
        return waitUntil;
    }

    private static T Find<T>(string name) where T : Component
    {
        // When several active objects share the name, only the first found is used.
        var found = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(x => x.gameObject.name == name);
        if (found == null)
        {
            throw new ArgumentException("no active " + typeof(T).Name + " named " + name);
        }
        return found;
    }

    /// <summary>
    /// Prints the screen as text: every active object, indented, with what it shows.
    /// </summary>
    private static void Show()
    {
        var sb = new StringBuilder();
        foreach (var root in EngineLoop.SceneObjects().Where(g => g.transform.parent == null))
        {
            Print(sb, root, 0);
        }
        foreach (var label in GUI.Labels)
        {
            sb.AppendLine("label: " + label);
        }
        sb.AppendFormat("photon: {0}, region {1}", PhotonNetwork.connectionState, PhotonNetwork.CloudRegion).AppendLine();
        Console.Write(sb);
    }

    private static void Print(StringBuilder sb, GameObject go, int depth)
    {
        // An inactive object is skipped with its whole subtree, so hidden screens print nothing.
        if (!go.activeSelf)
        {
            return;
        }
        // Two spaces per level: a widget in a screen under Canvas is indented four.
        sb.Append(' ', depth * 2).Append(go.name);
        var text = go.GetComponent<Text>();
        var input = go.GetComponent<InputField>();
        var combo = go.GetComponent<ComboBox>();
        var slider = go.GetComponent<Slider>();
        var toggle = go.GetComponent<Toggle>();
        var image = go.GetComponent<Image>();
        var button = go.GetComponent<Button>();
        var mesh = go.GetComponent<MeshFilter>();
        var rend = go.GetComponent<MeshRenderer>();
        // Line breaks become " | " so each object stays on one output line.
        if (text != null) sb.Append(": \"").Append((text.text ?? "").Trim().Replace(Environment.NewLine, " | ")).Append('"');
        if (input != null) sb.Append(": [").Append(input.text).Append(']');
        // A combo with no selection (index below 0) prints no caption.
        if (combo != null && combo.SelectedIndex >= 0) sb.Append(": ").Append(combo.Items[combo.SelectedIndex].Caption);
        if (slider != null) sb.Append(": ").Append(slider.value);
        if (toggle != null) sb.Append(toggle.isOn ? ": on" : ": off");
        if (image != null) sb.Append(" colour ").Append(image.color);
        if (button != null && !button.enabled) sb.Append(" (disabled)");
        if (mesh != null) sb.Append(", ").Append(mesh.mesh.vertexCount).Append(" vertices");
        if (rend != null) sb.Append(" colour ").Append(rend.material.color);
        if (go.transform.position != Vector3.zero) sb.Append(" at ").Append(go.transform.position);
        sb.AppendLine();
        for (var i = 0; i < go.transform.childCount; i++)
        {
            Print(sb, go.transform.GetChild(i).gameObject, depth + 1);
        }
    }
}
