/*
 * Holds level loading and player progress in static members. loadLevel parses a Resources text
 * asset into a Level, and the static fields mirror PlayerPrefs keys. LoadGameData has to run
 * before those fields hold saved values; SaveData writes them back and flushes them. Each level's
 * result is a separate string key, which SaveLevelResult writes and which GetLevelResult and
 * getTotalStars read back.
 */
using System.Collections.Generic;
using UnityEngine;
using AssemblyCSharp;

/// <summary>
/// Loads level files and keeps the player's progress and settings in PlayerPrefs.
/// </summary>
public static class LevelFactory
{
    public static int version = 1;
    public static bool IsForSamsung = false;
    public static bool IsForAmazon = false;
    public static bool AllowRemoveAds = true;

    public static int CurrentLevel = 1;
    public static int CurrentChapter = 1;
    public static int UnlockEffectLevel;

    public static int SoundVolume = 100;
    public static int MusicVolume = 100;
    public static int RubyCount;
    public static int lastUnlockedLevel = 1;
    public static int lives = 5;
    public static int TotalPurchases;

    /// <summary>
    /// The number of consecutive level files from level 1.
    /// </summary>
    public static int MaxLevels
    {
        get
        {
            int count = 0;
            // Counting stops at the first missing number, so level files after a gap are not
            // counted.
            while (Resources.Load("Levels/" + (count + 1)) != null)
            {
                count++;
            }
            return count;
        }
    }

    /// <summary>
    /// Parses Resources/Levels/n.txt: key=value lines, then "map=" and one line a row, top row
    /// first, item codes separated by spaces. A missing key keeps the no-limit or none value.
    /// </summary>
    public static Level loadLevel(int levelNumber)
    {
        TextAsset file = Resources.Load("Levels/" + levelNumber) as TextAsset;
        Dictionary<string, string> values = new Dictionary<string, string>();
        List<string[]> rows = new List<string[]>();
        bool readingMap = false;
        foreach (string rawLine in file.text.Split('\n'))
        {
            // Trim also strips the carriage return left by Windows line endings.
            string line = rawLine.Trim();
            if (readingMap)
            {
                if (line.Length > 0)
                {
                    rows.Add(line.Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries));
                }
            }
            else if (line == "map=")
            {
                readingMap = true;
            }
            else if (line.Contains("="))
            {
                // The line is split at its first '=', so a value may itself contain '='; a
                // repeated key keeps its last value.
                values[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
            }
        }

        // The width comes from the first map row, so every row needs that many entries.
        int[,] map = new int[rows[0].Length, rows.Count];
        for (int i = 0; i < rows.Count; i++)
        {
            for (int column = 0; column < rows[0].Length; column++)
            {
                // The file lists the top row first, so with 9 lines the first fills row 8 and the
                // last fills row 0.
                map[column, rows.Count - 1 - i] = int.Parse(rows[i][column]);
            }
        }

        Level level = new Level(map);
        level.setLevel(levelNumber);
        foreach (KeyValuePair<string, string> pair in values)
        {
            int number;
            // TryParse leaves number at 0 for non-numeric text, so "hint=true" gives 0 and is
            // caught by the string test instead.
            int.TryParse(pair.Value, out number);
            switch (pair.Key)
            {
                case "difficulty": level.setDifficulty(number); break;
                case "moves": level.setMaxMoves(number); break;
                case "time": level.setMaxTimeLimit(number); break;
                case "score": level.setScoreGoal(number); break;
                case "scoreobjective": level.SetScoreObjective(number == 1 || pair.Value == "true"); break;
                case "fruits": level.setFruitCount(number); break;
                case "hint": level.setShowHint(number == 1 || pair.Value == "true"); break;
                case "bombs": level.setBombsInterval(number); break;
                case "bombphase": level.setBombsPhase(number); break;
                case "juice": level.setJuiceInterval(number); break;
                case "jug": level.setJugInterval(number); break;
                case "timebonus": level.setTimeBonusInterval(number); break;
                case "vegetables": level.SetMaxVegetables(number); break;
                case "fish": level.SetLevelTargetFish(number); break;
                case "puzzle": level.SetPuzzleIndex(number); break;
            }
        }
        return level;
    }

    public static void LoadGameData()
    {
        SoundVolume = PlayerPrefs.GetInt("Sound-Volume", 100);
        MusicVolume = PlayerPrefs.GetInt("Music-Volume", 100);
        RubyCount = PlayerPrefs.GetInt("ruby", 0);
        lastUnlockedLevel = PlayerPrefs.GetInt("levels", 1);
        lives = PlayerPrefs.GetInt("lives", 5);
        TotalPurchases = PlayerPrefs.GetInt("purchases", 0);
    }

    public static void SaveData()
    {
        PlayerPrefs.SetInt("Sound-Volume", SoundVolume);
        PlayerPrefs.SetInt("Music-Volume", MusicVolume);
        PlayerPrefs.SetInt("ruby", RubyCount);
        PlayerPrefs.SetInt("levels", lastUnlockedLevel);
        PlayerPrefs.SetInt("lives", lives);
        PlayerPrefs.SetInt("purchases", TotalPurchases);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The saved result of a level, stored under "level-n" as "score,seconds,stars"; a result with
    /// levelNumber 0 when the level has none.
    /// </summary>
    public static LevelResult GetLevelResult(int levelNumber)
    {
        LevelResult result = new LevelResult();
        // A missing key gives an empty string, which splits into one part, so the result stays all
        // zero.
        string[] parts = PlayerPrefs.GetString("level-" + levelNumber, string.Empty).Split(',');
        if (parts.Length == 3)
        {
            result.levelNumber = levelNumber;
            int.TryParse(parts[0], out result.score);
            int.TryParse(parts[1], out result.seconds);
            int.TryParse(parts[2], out result.stars);
        }
        return result;
    }

    public static void SaveLevelResult(LevelResult result, bool save)
    {
        PlayerPrefs.SetString("level-" + result.levelNumber, result.score + "," + result.seconds + "," + result.stars);
        // Finishing level n unlocks n+1, and lastUnlockedLevel never goes down.
        if (lastUnlockedLevel < result.levelNumber + 1)
        {
            lastUnlockedLevel = result.levelNumber + 1;
        }
        // With save false the entry is set but not flushed here.
        if (save)
        {
            SaveData();
        }
    }

    public static int getTotalStars()
    {
        int stars = 0;
        for (int i = 1; i <= MaxLevels; i++)
        {
            stars += GetLevelResult(i).stars;
        }
        return stars;
    }

    public static int getLastLockedLevel()
    {
        return lastUnlockedLevel;
    }

    public static string FormatTime(float seconds)
    {
        int total = Mathf.FloorToInt(seconds);
        // Minutes are not padded but seconds are, so 125.7 becomes 2:05.
        return (total / 60) + ":" + (total % 60).ToString("00");
    }
}
