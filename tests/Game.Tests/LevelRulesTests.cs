/*
 * Checks the Level's board rules without playing: run finding, hints, cell queries, level file
 * parsing and saved results. Board runs only the game scene's first frame and then places fruits
 * by hand, so nothing matches or refills before the assertions read the board. Every test starts
 * with Play.Setup, which clears saved data and registers the level text that the load reads.
 */
using System.Collections.Generic;
using System.Linq;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class LevelRulesTests
{
    /// <summary>Loads a level with the given map and places the fruits, without starting play.</summary>
    static Level Board(string[] map, params string[] fruits)
    {
        // Setup must come first: it registers the text as level 1, and Load's single frame reads
        // it.
        Play.Setup((1, Play.LevelText("moves=10", map)));
        Play.Load(1);
        Play.Place(fruits);
        return Play.Level;
    }

    static readonly string[] Plain = { "1 1 1 1 1", "1 1 1 1 1", "1 1 1 1 1" };

    /// <summary>
    /// Place puts the first string on top, so row 0 is the bottom row and runs read from the bottom
    /// up.
    /// </summary>
    static string Points(List<MatchPoint> run) => string.Join(" ", run.Select(p => p.column + "," + p.row));

    [Fact]
    public void FindBestMatchListsRunsOfThreeToFiveLongestFirstInBoardOrder()
    {
        // Rows are 2, 1 and 0 from the top. The five Bs come first as the longest run, and of the
        // two runs of three, row 0's Cs come before row 2's As.
        Level level = Board(Plain, "AAASC", "BBBBB", "CSCCC");
        List<List<MatchPoint>> matches = level.findBestMatch();
        Assert.Equal(new[] { "0,1 1,1 2,1 3,1 4,1", "2,0 3,0 4,0", "0,2 1,2 2,2" }, matches.Select(Points));

        // Only column 0 holds three alike, so the single run is vertical and is listed from row 0
        // up.
        level = Board(Plain, "ABASC", "ABSAC", "AOSLO");
        Assert.Equal("0,0 0,1 0,2", Points(level.findBestMatch().Single()));
    }

    [Fact]
    public void CherriesVegetablesAndRubiesNeverMatch()
    {
        Assert.Empty(Board(Plain, "cccAB", "vvvBA", "RRRAB").findBestMatch());
    }

    [Fact]
    public void GetHintFindsAPlainMoveARubyAJugPairOrNothing()
    {
        Level level = Board(Plain, "ABSOC", "BOSLO", "LSCBA");
        // The asserts expect four fruits: the first, third and fourth share a kind, and the second
        // is a side neighbour of the first.
        List<Fruit> hint = level.getHint();
        Assert.Equal(4, hint.Count);
        Assert.Equal(hint[0].tag, hint[2].tag);
        Assert.Equal(hint[0].tag, hint[3].tag);
        Assert.Contains(hint[1], level.getNeighborFruits(hint[0].column, hint[0].row, false));

        // The last board, with O at (1,0) instead of R, has no hint at all, so this two-fruit hint
        // comes from the ruby, which leads the list.
        level = Board(Plain, "ABSOC", "BOSLO", "LRCBS");
        Assert.Equal(new[] { level.getFruitAtLocation(1, 0) }, level.getHint().Take(1));
        Assert.Equal(2, level.getHint().Count);

        level = Board(Plain, "ABSOC", "BOSLO", "LJJBS");
        Assert.Equal(2, level.getHint().Count);
        Assert.All(level.getHint(), f => Assert.Equal(2, f.powerUp));

        // With no move, no ruby and no jug pair, the hint is an empty list.
        Assert.Empty(Board(Plain, "ABSOC", "BOSLO", "LOCBS").getHint());
    }

    [Fact]
    public void CellRulesForEmptyLockedSideMovesAndTheColumnFloor()
    {
        // Top row first: column 0 has a hole over two cells, column 1 glass in the middle, column 2
        // a web at the bottom, column 3 has no cell at the bottom.
        Level level = Board(new[] { "0 1 1 1", "1 10 1 1", "1 1 53 0" }, "-BSO", "A-SL", "--O-");
        Assert.True(level.IsCellEmpty(0, 0));
        // Column 0's top cell is a hole, and a hole does not count as empty; a column outside the
        // board does not either.
        Assert.False(level.IsCellEmpty(0, 2));
        Assert.False(level.IsCellEmpty(-1, 0));
        // Map values 10 and 53 lock their cells, while a plain cell at (0,1) does not.
        Assert.True(level.IsCellLocked(1, 1));
        Assert.True(level.IsCellLocked(2, 0));
        Assert.False(level.IsCellLocked(0, 1));
        Assert.True(level.AllowSideMove(0, 0));
        Assert.True(level.AllowSideMove(1, 0));
        Assert.False(level.AllowSideMove(2, 1));
        // Column 3 has no cell at the bottom, so its floor is row 1, the lowest real cell.
        Assert.Equal(1, level.GetColumnFloor(3));
        Assert.Equal(0, level.GetColumnFloor(0));
        Assert.False(level.AllowDropFruit(0));
        Assert.False(level.AllowDropFruit(1));
    }

    [Fact]
    public void TheLevelFileParserKeepsNoLimitForMissingKeysAndReadsTheTopRowFirst()
    {
        // Only score and map are given. Map rows come top first, so 20 lands at (0,2) and the
        // bottom-left 0 lands at (0,0).
        Play.Setup((1, "score=800\nmap=\n20 1\n1 5\n0 1\n"));
        Level level = LevelFactory.loadLevel(1);
        // Missing moves, time and puzzle keys read as -1, and a level with no puzzle counts as
        // resolved.
        Assert.Equal(-1, level.getMoves());
        Assert.Equal(-1f, level.getMaxTimeLimit());
        Assert.Equal(-1, level.GetPuzzleIndex());
        Assert.True(level.GetPuzzleResolved());
        Assert.False(level.IsScoreObjective());
        Assert.Equal(800, level.getScoreGoal());
        Assert.Equal(2, level.GetColumns());
        Assert.Equal(3, level.GetRows());
        Assert.Equal(20, level.getLevelMapItemAtLocation(0, 2));
        Assert.Equal(5, level.getLevelMapItemAtLocation(1, 1));
        Assert.Equal(0, level.getLevelMapItemAtLocation(0, 0));
        Assert.Equal(1, level.getTotalBlocks());
    }

    [Fact]
    public void LevelResultsAreEmptyUntilSavedAndSavingUnlocksTheNextLevel()
    {
        // A level that was never saved returns a result with levelNumber 0, and only level 1
        // starts unlocked.
        Play.Setup();
        Assert.Equal(0, LevelFactory.GetLevelResult(2).levelNumber);
        Assert.Equal(1, LevelFactory.lastUnlockedLevel);

        // Saving level 2 with true unlocks level 3, adds its 2 stars to the total and stores 3
        // under the "levels" key.
        LevelFactory.SaveLevelResult(new LevelResult { levelNumber = 2, score = 1600, seconds = 40, stars = 2 }, true);
        LevelResult saved = LevelFactory.GetLevelResult(2);
        Assert.Equal(new[] { 2, 1600, 40, 2 }, new[] { saved.levelNumber, saved.score, saved.seconds, saved.stars });
        Assert.Equal(3, LevelFactory.lastUnlockedLevel);
        Assert.Equal(2, LevelFactory.getTotalStars());
        Assert.Equal(3, PlayerPrefs.GetInt("levels"));
    }
}
