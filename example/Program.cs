using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using AssemblyCSharp;

/// <summary>
/// The host's part: starts the game scene on a level (or the menu scene), runs frames, turns typed
/// commands into clicks, swipes and keys, and prints what the screen shows.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Setup(Path.Combine(AppContext.BaseDirectory, "playerprefs.txt"));
        string start = args.Length > 0 ? args[0] : "1";
        int level;
        if (int.TryParse(start, out level))
        {
            LevelFactory.CurrentLevel = level;
            Host.LoadScene(Scenes.Game);
        }
        else
        {
            Host.LoadScene(Scenes.Menu);
        }
        Host.Run(1f);
        Console.WriteLine(Report(false));

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            string error = Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            Console.WriteLine(error ?? Report(line == "look"));
        }
        Host.Quit();
    }

    /// <summary>Carries out one command; returns an error text when the command is not understood.</summary>
    public static string Run(string[] words)
    {
        switch (words[0])
        {
            case "wait":
                Host.Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
                return null;
            case "drag":
            case "touch":
                string error = Swipe(words[0] == "touch", int.Parse(words[1]), int.Parse(words[2]), words[3]);
                Host.Run(1f);
                return error;
            case "click":
                Host.Click(float.Parse(words[1]), float.Parse(words[2]));
                Host.Run(0.5f);
                return null;
            case "key":
                Host.Key(KeyCode.Escape);
                Host.Run(0.5f);
                return null;
            case "open":
                return Open(words[1]);
            case "send":
                GameObject target = Host.Find(words[1]);
                if (!target) return "nothing named " + words[1];
                target.SendMessage(words[2]);
                Host.Run(0.5f);
                return null;
            case "publish":
                StudioServers.Publish("android", int.Parse(words[1]));
                return null;
            case "look":
                Host.Step();
                return null;
            default:
                return "unknown command: " + words[0];
        }
    }

    /// <summary>
    /// Places a prefab, as the menu or the level map (not in this code) would: a settings board
    /// is handed the menu it returns to.
    /// </summary>
    public static string Open(string name)
    {
        GameObject prefab = (Resources.Load(name) ?? Resources.Load("Prefabs/" + name)) as GameObject;
        if (!prefab) return "no prefab named " + name;
        GameObject placed = UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
        GuiSettings settings = placed.GetComponent<GuiSettings>();
        if (settings && MenuGui.current)
        {
            settings.parentMenu = MenuGui.current;
            MenuGui.current.IsActive = false;
        }
        Host.Run(1f);
        return null;
    }

    static readonly Dictionary<string, Vector2> Directions = new Dictionary<string, Vector2>
    {
        { "left", new Vector2(-20f, 0f) }, { "right", new Vector2(20f, 0f) }, { "up", new Vector2(0f, 20f) }, { "down", new Vector2(0f, -20f) }
    };

    /// <summary>
    /// Presses on the fruit at column, row and moves 20 pixels in the direction, with the mouse or
    /// with one finger, then lets go.
    /// </summary>
    public static string Swipe(bool touch, int column, int row, string direction)
    {
        if (!Directions.ContainsKey(direction)) return "direction is left, right, up or down";
        Vector2 from = Camera.main.WorldToScreenPoint(new Vector3(column, row, 0f));
        Vector2 delta = Directions[direction];
        Vector2 to = new Vector2(from.x + delta.x, from.y + delta.y);
        if (touch)
        {
            Host.Touch(TouchPhase.Began, from, new Vector2(0f, 0f));
            Host.Step();
            Host.Touch(TouchPhase.Moved, to, delta);
            Host.Step();
            Host.Touch(TouchPhase.Ended, to, new Vector2(0f, 0f));
        }
        else
        {
            Host.MouseDown(from);
            Host.Step();
            Host.MouseMove(to);
            Host.Step();
            Host.MouseUp();
        }
        Host.Step();
        return null;
    }

    static int logShown;

    /// <summary>The labels and buttons drawn in the last frame and the new log lines; with look, also the textures and the board.</summary>
    public static string Report(bool look)
    {
        StringBuilder text = new StringBuilder();
        if (look) text.Append(Board());
        HashSet<string> seen = new HashSet<string>();
        foreach (Drawn drawn in Host.drawn)
        {
            if (drawn.kind == "texture" && !look) continue;
            string shown = drawn.kind == "button" ? "button " + drawn.rect : drawn.kind + " " + drawn.text;
            if (seen.Add(shown)) text.AppendLine("  " + shown);
        }
        text.Append(Panel());
        foreach (string line in Host.log.Skip(logShown)) text.AppendLine("  log: " + line);
        logShown = Host.log.Count;
        return text.ToString().TrimEnd();
    }

    /// <summary>The settings panel's child objects that show: they are uGUI objects, not drawn with GUI.</summary>
    static string Panel()
    {
        GameObject panel = Host.Find("SettingsPanel");
        if (!panel || !panel.activeInHierarchy) return string.Empty;
        SettingsUI ui = panel.GetComponent<SettingsUI>();
        IEnumerable<GameObject> children = ui.SoundVolumes.Concat(ui.MusicVolumes).Append(ui.ConfirmWindow).Concat(ui.ConfirmMessages)
            .Concat(new[] { ui.ConfirmYesButton, ui.ConfirmNoButton, ui.ConfirmcloseButton });
        return "  panel: " + string.Join(" ", children.Where(c => c.activeInHierarchy).Select(c => c.name)) + "\n";
    }

    /// <summary>
    /// The board, top row first: a fruit is its kind's first letter (c cherries, v vegetable,
    /// R ruby), followed by = for juice, * for jug, b for a bomb; [x] is under glass, {x} under a
    /// web; a cell without a fruit shows its item code (. when it is free); @ marks a creature.
    /// </summary>
    public static string Board()
    {
        GameManager manager = GameObject.FindGameObjectWithTag("GameController") ? GameManager.getInstance() : null;
        if (!manager || LevelFactory.CurrentLevel > LevelFactory.MaxLevels) return string.Empty;
        Level level = manager.getLevel();
        StringBuilder text = new StringBuilder();
        text.AppendLine("  moves " + level.getMoves() + "  time " + Mathf.FloorToInt(level.getTimeLimit()) + "  score " + level.getScore() + "/" + level.getScoreGoal() + "  status " + manager.GameStatus);
        for (int row = level.GetRows() - 1; row >= 0; row--)
        {
            text.Append("  " + row + " ");
            for (int column = 0; column < level.GetColumns(); column++)
            {
                text.Append(Cell(level, column, row).PadRight(6));
            }
            text.AppendLine();
        }
        text.Append("    ");
        for (int column = 0; column < level.GetColumns(); column++) text.Append(column.ToString().PadRight(6));
        text.AppendLine();
        return text.ToString();
    }

    static string Cell(Level level, int column, int row)
    {
        Fruit fruit = level.getFruitAtLocation(column, row);
        int code = level.getLevelMapItemAtLocation(column, row);
        string cell;
        if (fruit)
        {
            cell = fruit.isCherry() ? "c" : fruit.IsVegetable ? "v" : fruit.tag == "ruby" ? "R" : fruit.tag.Substring(0, 1);
            cell += fruit.isBomb() ? "b" : fruit.powerUp == 1 ? "=" : fruit.powerUp == 2 ? "*" : "";
            if (code == 53) cell = "{" + cell + "}";
            else if (level.IsCellLocked(column, row)) cell = "[" + cell + "]";
        }
        else
        {
            cell = code == 0 ? " " : code == 1 ? "." : code.ToString();
        }
        return level.getGhostAtLocation(column, row) ? cell + "@" : cell;
    }
}
