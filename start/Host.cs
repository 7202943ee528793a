/*
 * Plays the game from text lines: Boot registers the two scene builders, loads the main menu and
 * runs one frame, then Run turns each line into pad, key or click input followed by Engine frames.
 * The input commands set a value, let frames pass, then reset it and run one more frame, so the
 * game sees the release before the next line. Click and Screen look only at UI that is active and
 * enabled, so a line sees what a player would see.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// The engine's part: scenes, the frame loop, scripted input and the visible UI text.
    /// </summary>
    public static class Host
    {
        public static void Boot(string dataPath)
        {
            Engine.Reset();
            // CreateDirectory does nothing if the folder already exists, so a reused --data folder
            // keeps its files.
            Directory.CreateDirectory(dataPath);
            Engine.PersistentDataPath = dataPath;
            // Both builders are registered before the first LoadScene, so a later switch to
            // "1_Game" finds its builder.
            Engine.RegisterScene("0_MainMenu", MainMenuScene.Build);
            Engine.RegisterScene("1_Game", GameScene.Build);
            Engine.LoadScene("0_MainMenu");
            Engine.Frame();
        }

        /// <summary>Runs one script line.</summary>
        public static void Run(string line)
        {
            // Splitting drops empty entries, so "press  0   A" gives three words; a line with too
            // few words for its command throws IndexOutOfRangeException.
            string[] w = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#"))
                return;

            switch (w[0])
            {
                case "wait":
                    Engine.Run(Num(w[1]));
                    break;
                // press 0 A holds button A of pad 0 for one frame, then releases it; hold and axis
                // do the same around Engine.Run with the given amount.
                case "press":
                    Pads.SetButton(int.Parse(w[1]), w[2], true);
                    Engine.Frame();
                    Pads.SetButton(int.Parse(w[1]), w[2], false);
                    Engine.Frame();
                    break;
                case "hold":
                    Pads.SetButton(int.Parse(w[1]), w[2], true);
                    Engine.Run(Num(w[3]));
                    Pads.SetButton(int.Parse(w[1]), w[2], false);
                    Engine.Frame();
                    break;
                case "axis":
                    Pads.SetAxis(int.Parse(w[1]), w[2], Num(w[3]));
                    Engine.Run(Num(w[4]));
                    Pads.SetAxis(int.Parse(w[1]), w[2], 0);
                    Engine.Frame();
                    break;
                case "key":
                    Keys.Set(Key(w[1]), true);
                    Engine.Frame();
                    Keys.Set(Key(w[1]), false);
                    Engine.Frame();
                    break;
                case "holdkey":
                    Keys.Set(Key(w[1]), true);
                    Engine.Run(Num(w[2]));
                    Keys.Set(Key(w[1]), false);
                    Engine.Frame();
                    break;
                case "click":
                    // The words after click are joined with single spaces, so labels with spaces
                    // such as "Play online" can be clicked.
                    Click(string.Join(" ", w.Skip(1)));
                    Engine.Frame();
                    break;
                case "screen":
                    // No frame runs here, so screen shows the state the previous line left.
                    Console.Write(Screen());
                    break;
                default:
                    Console.WriteLine("unknown script line: " + line);
                    break;
            }
        }

        /// <summary>Runs the onClick of a visible, interactable button found by name or label text (a
        /// dialog's buttons are told apart by their labels); false when no such button is shown.</summary>
        public static bool Click(string name)
        {
            // Only active, enabled, interactable buttons count, so of the several buttons labelled
            // "Back" only those now shown can match. A name match beats any label match, and among
            // equal matches the first one FindObjectsOfType returns wins. GetComponentInChildren
            // also searches the button itself, which is where Btn puts the label.
            var shown = UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.isActiveAndEnabled && b.IsInteractable()).ToList();
            Button button = shown.FirstOrDefault(b => b.name == name) ?? shown.FirstOrDefault(b => b.GetComponentInChildren<TextMeshProUGUI>()?.text == name);
            if (button == null)
            {
                Console.WriteLine("no button to click: " + name);
                return false;
            }
            button.onClick.Invoke();
            return true;
        }

        /// <summary>The text of every visible Text and TextMeshProUGUI, grouped by screen.</summary>
        public static string Screen()
        {
            var lines = new List<(string screen, string text)>();
            foreach (TextMeshProUGUI t in UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>())
                if (t.isActiveAndEnabled && !string.IsNullOrEmpty(t.text))
                    lines.Add((ScreenOf(t.transform), t.name + ": " + t.text));
            foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
                if (t.isActiveAndEnabled && !string.IsNullOrEmpty(t.text))
                    lines.Add((ScreenOf(t.transform), t.name + ": " + t.text));

            var output = new System.Text.StringBuilder();
            // Sorting both the screens and the lines within them makes the output independent of
            // the order FindObjectsOfType returns.
            foreach (var group in lines.GroupBy(l => l.screen).OrderBy(g => g.Key))
            {
                output.AppendLine("[" + group.Key + "]");
                foreach (var l in group.OrderBy(l => l.text))
                    output.AppendLine("  " + l.text);
            }
            return output.ToString();
        }

        // A screen is the child of a root object that holds the text; a text right under a root
        // (a player's label) belongs to that root.
        private static string ScreenOf(Transform t)
        {
            // Example: Title under Menus/MainMenu climbs once to MainMenu, whose grandparent is
            // null, and gives "MainMenu"; a root object itself gives its own name.
            if (t.parent == null || t.parent.parent == null)
                return t.root.name;
            while (t.parent.parent != null)
                t = t.parent;
            return t.name;
        }

        private static float Num(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        private static KeyCode Key(string s)
        {
            // Enum.Parse is case-sensitive here: "Space" works, while "space" or a name KeyCode
            // lacks throws ArgumentException.
            return (KeyCode)Enum.Parse(typeof(KeyCode), s);
        }
    }
}
