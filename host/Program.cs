// The start. It plays the Unity player's part and no more: it loads the first scene ("MainMenuScene") through the
// engine stand-in's SceneManager, runs the player loop, and turns typed lines into what a player does on a device
// (a button click, a touch on a board square, the back key), running the loop for a moment of game time after each.
// `show` prints the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenvodor.XQuest1;
using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Items;
using Zenvodor.XQuest1.Panels;

internal static class Program
{
    private const float Moment = 0.5f;

    private static int Main()
    {
        SceneManager.LoadScene("MainMenuScene");
        Player.Run(Moment);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (Console.IsInputRedirected) Console.WriteLine("> " + line.Trim());
            try
            {
                switch (words[0])
                {
                    case "show": Show(); continue;
                    case "quit": return 0;
                    case "call": Call(words); break;
                    case "tap": EasyTouch.RaiseSimpleTap(SquareVisual(words)); break;
                    case "doubletap": EasyTouch.RaiseDoubleTap(SquareVisual(words)); break;
                    case "back": Input.PressKey(KeyCode.Escape); break;
                    case "wait": Player.Run(float.Parse(words[1], CultureInfo.InvariantCulture)); continue;
                    default: throw new ArgumentException("unknown command '" + words[0] + "' (show, call, tap, doubletap, back, wait, quit)");
                }
                Player.Run(Moment);
            }
            catch (Exception ex)
            {
                if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                Console.WriteLine("error: " + ex.Message);
            }
        }
        return 0;
    }

    /// <summary>The root objects of the loaded scenes (DontDestroyOnLoad too), in creation order.</summary>
    private static List<GameObject> Roots()
    {
        return Player.LiveGameObjects().Where(g => g.transform.parent == null && g.scene.isLoaded).ToList();
    }

    /// <summary>The live objects in hierarchy order (roots in creation order, then depth first).</summary>
    private static IEnumerable<GameObject> Hierarchy()
    {
        var stack = new Stack<Transform>();
        foreach (GameObject root in Enumerable.Reverse(Roots())) stack.Push(root.transform);
        while (stack.Count > 0)
        {
            Transform t = stack.Pop();
            yield return t.gameObject;
            for (int i = t.childCount - 1; i >= 0; i--) stack.Push(t.GetChild(i));
        }
    }

    /// <summary>The live components of the type with the name, in hierarchy order.</summary>
    private static List<Component> ComponentsNamed(string typeName)
    {
        return Hierarchy().SelectMany(g => g.GetComponents<Component>()).Where(c => c.GetType().Name == typeName).ToList();
    }

    /// <summary>The N-th (from 0) live component of the type, or the one on the object named N.</summary>
    private static Component Find(string typeName, string n)
    {
        List<Component> found = ComponentsNamed(typeName);
        if (found.Count == 0) throw new ArgumentException("no live component of type " + typeName);
        Component c = int.TryParse(n, out int i) ? (i < found.Count ? found[i] : null) : found.FirstOrDefault(f => f.gameObject.name == n);
        if (c == null) throw new ArgumentException("no " + typeName + "." + n + " among the " + found.Count + " live ones");
        return c;
    }

    /// <summary>call Type[.N].Method args…: the method of the N-th live component of the type (N from 0).</summary>
    private static void Call(string[] words)
    {
        string[] target = words[1].Split('.');
        Component comp = Find(target[0], target.Length == 3 ? target[1] : "0");
        string[] args = words.Skip(2).ToArray();
        MethodInfo method = comp.GetType().GetMethods().FirstOrDefault(m => m.Name == target[^1] && m.GetParameters().Length == args.Length);
        if (method == null) throw new ArgumentException(comp.GetType().Name + " has no public method " + target[^1] + " taking " + args.Length + " arguments");
        method.Invoke(comp, method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray());
    }

    /// <summary>An argument as a button's click passes one: a string (`_` for a space), a number, a bool or a component.</summary>
    private static object Convert(string s, Type type)
    {
        if (type == typeof(string)) return s.Replace('_', ' ');
        if (typeof(Component).IsAssignableFrom(type))
        {
            string[] t = s.Split('.');
            return Find(t[0], t.Length > 1 ? t[1] : "0");
        }
        return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
    }

    private static Level CurrentLevel()
    {
        return Level.Instance != null && Level.Instance.Squares != null ? Level.Instance : null;
    }

    private static GameObject SquareVisual(string[] words)
    {
        Level level = CurrentLevel() ?? throw new InvalidOperationException("no dungeon is on");
        LevelSquare square = level.Squares[int.Parse(words[1])][int.Parse(words[2])];
        if (square == null || square.Visual == null) throw new ArgumentException("square " + words[1] + " " + words[2] + " has no visual (a wall line)");
        return square.Visual.gameObject;
    }

    /// <summary>The scene's name, the texts a player sees (hidden windows hide theirs), the buttons, and the board.</summary>
    private static void Show()
    {
        var sb = new StringBuilder("== " + SceneManager.GetActiveScene().name + "\n");
        var buttons = new List<string>();
        WriteTexts(Roots(), true, sb, buttons);
        if (buttons.Count > 0) sb.Append("  [controls: " + string.Join(", ", buttons) + "]\n");
        Level level = CurrentLevel();
        if (level != null) WriteBoard(level, sb);
        Console.Write(sb.ToString());
    }

    private static void WriteTexts(List<GameObject> objects, bool visible, StringBuilder sb, List<string> buttons)
    {
        foreach (GameObject go in objects)
        {
            if (!go.activeInHierarchy) continue;
            bool shown = visible;
            UIWindow window = go.GetComponents<UIWindow>().FirstOrDefault();
            // A details panel the game embeds in a screen (its IsWindow flag false) is always in view.
            if (window != null && window.GetType().GetField("IsWindow")?.GetValue(window) as bool? != false)
            {
                shown = window.IsOpen;
                if (shown) sb.Append("  [" + window.GetType().Name + "." + ComponentsNamed(window.GetType().Name).IndexOf(window) + "]\n");
            }
            // An open help page shows one of its pages (a panel that was never shown has them all on).
            HelpPanel help = shown ? go.GetComponents<HelpPanel>().FirstOrDefault() : null;
            List<string> pages = help == null ? new List<string>() : typeof(HelpPanel).GetFields().Where(f => f.FieldType == typeof(GameObject))
                .Select(f => (GameObject)f.GetValue(help)).Where(p => p != null && p.activeSelf).Select(p => p.name).ToList();
            if (pages.Count == 1) sb.Append("  [HelpPanel: the help page " + pages[0] + " (a picture) is open; `call HelpPanel.ClosePanel` closes it]\n");
            if (shown)
            {
                foreach (Text t in go.GetComponents<Text>())
                {
                    if (t.enabled && t.text.Length > 0) sb.Append("  " + go.name + ": " + t.text.TrimEnd().Replace("\n", "\n      ") + "\n");
                }
                Button b = go.GetComponents<Button>().FirstOrDefault();
                if (b != null && b.enabled && b.interactable) buttons.Add(go.name);
                Toggle tg = go.GetComponents<Toggle>().FirstOrDefault();
                if (tg != null && tg.enabled) buttons.Add(go.name + (tg.isOn ? " [x]" : " [ ]"));
            }
            var children = new List<GameObject>();
            for (int i = 0; i < go.transform.childCount; i++) children.Add(go.transform.GetChild(i).gameObject);
            WriteTexts(children, shown, sb, buttons);
        }
    }

    /// <summary>A character grid of the part of Level.Squares that holds tiles, with row/column numbers.</summary>
    private static void WriteBoard(Level level, StringBuilder sb)
    {
        LevelSquare[][] sq = level.Squares;
        int r0 = int.MaxValue, r1 = -1, c0 = int.MaxValue, c1 = -1;
        for (int r = 0; r < sq.Length; r++)
            for (int c = 0; c < sq[r].Length; c++)
                if (sq[r][c] != null && sq[r][c].Tile != null && sq[r][c].Tile.TileType != XQConsts.LevelTileTypes.empty)
                {
                    r0 = Math.Min(r0, r); r1 = Math.Max(r1, r); c0 = Math.Min(c0, c); c1 = Math.Max(c1, c);
                }
        if (r1 < 0) return;
        r0 = Math.Max(0, r0 - 1); c0 = Math.Max(0, c0 - 1); r1++; c1++;
        var heroes = level.Heroes ?? new List<LevelCharacter>();
        // Squares sit at even rows and columns, the lines between them (walls, doors) at odd ones: each even
        // column's number stands above it, spilling over the odd column to its right.
        sb.Append("     ");
        for (int c = c0; c <= c1; c++) sb.Append(c % 2 == 1 ? (c == c0 ? " " : "") : (c % 100).ToString("00").Substring(0, c == c1 ? 1 : 2));
        sb.Append('\n');
        for (int r = r0; r <= r1 && r < sq.Length; r++)
        {
            sb.Append(r.ToString().PadLeft(4) + " ");
            for (int c = c0; c <= c1 && c < sq[r].Length; c++)
            {
                sb.Append(Cell(sq[r][c], heroes));
            }
            sb.Append('\n');
        }
        sb.Append("  legend: . floor  # wall  + door  1-9 heroes  h their creature  m monster  c chest  e exit  ^ trap  x block\n"
            + "          a armory  ! special  $ dropped item  ? searchable  d decoration  n npc  * highlighted floor\n"
            + "          (a highlighted monster, item or door shows in upper case, a door as D)\n"
            + "          (highlighted: T trap to disarm, S searchable, I dropped item, @ hero)\n");
        for (int i = 0; i < heroes.Count; i++)
            if (heroes[i].IsHero) sb.Append("  " + (i + 1) + " " + heroes[i].Name + (heroes[i].Status == XQConsts.CharStatuses.Normal ? "" : " (" + heroes[i].Status + ")") + "\n");
    }

    private static char Cell(LevelSquare s, List<LevelCharacter> heroes)
    {
        if (s == null) return ' ';
        bool lit = s.HighlightStatus != LevelSquare.HighlightStatuses.None;
        char ch = ' ';
        if (s.Tile != null && s.Tile.TileType != XQConsts.LevelTileTypes.empty) ch = lit ? '*' : '.';
        if (s.Item != null)
        {
            const string marks = "  +#c!x^ae#$?dnx ";
            int i = (int)s.Item.ItemType;
            if (i < marks.Length && marks[i] != ' ') ch = marks[i];
        }
        LevelCharacter who = s.Character;
        if (who != null && who.Status != XQConsts.CharStatuses.Dead && who.Status != XQConsts.CharStatuses.Exited)
        {
            int h = heroes.IndexOf(who);
            ch = who.IsHero && h >= 0 && h < 9 ? (char)('1' + h) : who.IsHeroCreature ? 'h' : 'm';
        }
        if (!lit) return ch;
        if (ch == '^') return s.HighlightStatus == LevelSquare.HighlightStatuses.Disarm ? 'T' : ch;
        int mark = "+?$".IndexOf(ch);
        if (mark >= 0) return "DSI"[mark];
        return char.IsDigit(ch) ? '@' : char.ToUpperInvariant(ch);
    }
}
