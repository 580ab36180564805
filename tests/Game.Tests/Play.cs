using System.Collections.Generic;
using System.Linq;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the game as the example does: builds the scenes with the example's scene code, runs
/// frames and clicks what is drawn.
/// </summary>
public static class Play
{
    public static GameManager Manager => GameManager.getInstance();
    public static Level Level => Manager.getLevel();

    /// <summary>A fresh run with no saved data; levels given here replace the level files.</summary>
    public static void Setup(params (int number, string text)[] levels)
    {
        Scenes.Setup(null);
        UnityEngine.Random.InitState(7);
        foreach ((int number, string text) in levels)
        {
            Host.Register("Levels/" + number, new TextAsset { text = text });
        }
    }

    /// <summary>Loads the game scene on that level and runs its first frame, which loads the level.</summary>
    public static void Load(int level)
    {
        LevelFactory.CurrentLevel = level;
        Host.LoadScene(Scenes.Game);
        Host.Step();
    }

    /// <summary>Starts the level and closes the objectives board and the hint overlay, until play is ready.</summary>
    public static void Start(int level)
    {
        Load(level);
        Begin();
    }

    /// <summary>Runs the loaded level's start: closes the objectives board and the hint overlay, until play is ready.</summary>
    public static void Begin()
    {
        Host.Run(2f);
        ClickButton(0);
        Host.Run(2f);
        if (Level.getShowHint())
        {
            ClickButton(0);
        }
        RunUntil(() => Manager.GameStatus == GameManager.GameStatusList.Ready && Level.AllFruitsLanded(), 10f);
    }

    public static List<Rect> Buttons() => Host.drawn.Where(d => d.kind == "button").Select(d => d.rect).ToList();
    public static List<string> Labels() => Host.drawn.Where(d => d.kind == "label").Select(d => d.text).ToList();
    public static List<string> Textures() => Host.drawn.Where(d => d.kind == "texture").Select(d => d.text).ToList();

    public static void ClickButton(int index)
    {
        Rect r = Buttons()[index];
        Host.Click(r.x + r.width / 2f, r.y + r.height / 2f);
        Host.Step();
    }

    public static bool RunUntil(System.Func<bool> done, float seconds)
    {
        for (int i = 0; i < seconds * 60f; i++)
        {
            if (done()) return true;
            Host.Step();
        }
        return done();
    }

    /// <summary>A square board of plain cells, with the given extra keys.</summary>
    public static string LevelText(string keys, params string[] rows)
    {
        return keys.Replace(' ', '\n') + "\nmap=\n" + string.Join("\n", rows) + "\n";
    }

    /// <summary>
    /// Fills the loaded level's cells with fruits, top row first, one letter a cell: the first
    /// letter of a fruit kind, c for cherries, v for a vegetable, R for a ruby, = for an apple
    /// juice, J for an apple jug, - for none.
    /// </summary>
    public static void Place(params string[] rows)
    {
        Level level = Level;
        for (int i = 0; i < rows.Length; i++)
        {
            int row = rows.Length - 1 - i;
            for (int column = 0; column < rows[i].Length; column++)
            {
                char c = rows[i][column];
                if (c == '-') continue;
                GameObject prefab = Prefabs.Fruits[System.Array.FindIndex(Scenes.FruitKinds, k => k[0] == ("RJ=cv".Contains(c) ? 'A' : c))];
                Fruit fruit = Object.Instantiate(prefab, new Vector3(column, row, 1f), Quaternion.identity).GetComponent<Fruit>();
                if (c == 'c') fruit.tag = "Cherries";
                if (c == 'v') { fruit.tag = "vegetable"; fruit.IsVegetable = true; }
                if (c == 'R') fruit.powerUp = 3;
                if (c == 'J') fruit.powerUp = 2;
                if (c == '=') fruit.powerUp = 1;
                fruit.column = column;
                fruit.row = row;
                level.setFruitLocation(column, row, fruit);
            }
        }
    }

    /// <summary>Runs frames until every one of the fruits has been hit (seen destroyed or put away) at least once.</summary>
    public static bool AllHit(IEnumerable<Fruit> fruits, float seconds)
    {
        HashSet<Fruit> waiting = new HashSet<Fruit>(fruits);
        return RunUntil(() => waiting.RemoveWhere(f => f.isDestroyed() || !f.gameObject.activeSelf) >= 0 && waiting.Count == 0, seconds);
    }

    /// <summary>Presses on a fruit and moves the mouse toward the other, then lets go, as the example's drag does.</summary>
    public static void Drag(Fruit from, Fruit to)
    {
        Program.Swipe(false, from.column, from.row, to.column < from.column ? "left" : to.column > from.column ? "right" : to.row > from.row ? "up" : "down");
    }
}
