/*
 * Plays levels end to end: it loads the game scene, clicks the drawn objectives and hint buttons,
 * drags or swipes fruits, and steps frames until a condition holds. Most tests start from
 * StartPlacedBoard, a 5-by-4 board of hand-placed fruits brought to Ready through Play.Begin, so
 * the first move is known in advance. Outcomes are read from level state, from drawn labels and
 * textures, and from Host.log entries for sounds.
 */
using System.Collections.Generic;
using System.Linq;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class PlayLevelTests
{
    [Fact]
    public void StartingALevelShowsTheObjectivesAndHintThenFillsTheBoardAndSpendsALife()
    {
        Play.Setup();
        // The count is read before loading because starting the level spends one life.
        int lives = LevelFactory.lives;
        Play.Load(1);
        Host.Run(2f);
        Assert.Contains("Level: 1", Play.Labels());
        Assert.Contains("Target Score: 1000", Play.Labels());

        // Button 0 on the objectives board closes it. After that the hint texture is drawn and no
        // objectives object still has a GuiObjectives.
        Play.ClickButton(0);
        Host.Run(2f);
        Assert.Contains("hints/hint1", Play.Textures());
        Assert.DoesNotContain(GameObject.FindGameObjectsWithTag("Objectives"), o => o.GetComponent<GuiObjectives>());

        // Closing the hint lets the board fill. One more frame runs before every cell is expected
        // to hold a fruit with no run left standing.
        Play.ClickButton(0);
        Assert.True(Play.RunUntil(() => Play.Manager.GameStatus == GameManager.GameStatusList.Ready, 10f));
        Host.Step();
        Level level = Play.Level;
        Assert.Equal(level.GetColumns() * level.GetRows(), level.GetAllFruits().Count);
        Assert.Empty(level.findBestMatch());
        Assert.Contains("20", Play.Labels());
        Assert.Contains("0", Play.Labels());
        Assert.Equal(lives - 1, LevelFactory.lives);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ALevelPastTheLastFileIsComingSoon()
    {
        Play.Setup();
        Play.Load(LevelFactory.MaxLevels + 1);
        Host.Run(1f);
        Assert.Contains("Coming Soon...", Play.Labels());
        Assert.Empty(Host.errors);
    }

    // Column 2's top cell is no cell, so column 2 refills only by fruits sliding in diagonally.
    static void StartPlacedBoard(string keys = "moves=10 score=5000 scoreobjective=1")
    {
        // Rows are given top first, so (2,3) is the hole, and column 2 holds apples in rows 1 and
        // 2.
        Play.Setup((1, Play.LevelText(keys, "1 1 0 1 1", "1 1 1 1 1", "1 1 1 1 1", "1 1 1 1 1")));
        Play.Load(1);
        Play.Place("BC-CB", "CBABC", "BCACB", "CBSAC");
        Play.Begin();
    }

    [Fact]
    public void DraggingAFruitIntoARunScoresCostsAMoveAndTheBoardRefillsDiagonallyUnderAHole()
    {
        StartPlacedBoard();
        Level level = Play.Level;
        // The apple at (3,0) moves to (2,0), under the apples at (2,1) and (2,2). That makes a
        // vertical run of three in column 2, which then refills until all 19 real cells are full.
        Play.Drag(level.getFruitAtLocation(3, 0), level.getFruitAtLocation(2, 0));
        Assert.True(Play.RunUntil(() => level.AllFruitsLanded() && level.GetAllFruits().Count == 19, 10f));
        Assert.Equal(9, level.getMoves());
        Assert.True(level.getScore() >= 30);
        Assert.Empty(level.findBestMatch());
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void SwipingWithAFingerSwapsToo()
    {
        StartPlacedBoard();
        Level level = Play.Level;
        // The touch path (true) makes the same swap that Drag makes through the mouse path.
        Program.Swipe(true, 3, 0, "left");
        Assert.True(Play.RunUntil(() => level.AllFruitsLanded(), 10f));
        Assert.Equal(9, level.getMoves());
        Assert.True(level.getScore() >= 30);
    }

    [Fact]
    public void ASwapThatMakesNoRunSwapsBackAndCostsNothing()
    {
        StartPlacedBoard();
        Level level = Play.Level;
        Fruit left = level.getFruitAtLocation(0, 0);
        Fruit right = level.getFruitAtLocation(1, 0);
        // Swapping the C at (0,0) with the B at (1,0) makes no three alike anywhere. Both fruits
        // return to their cells, no move is spent and NoMatchSound plays.
        Play.Drag(left, right);
        Host.Run(1f);
        Assert.Same(left, level.getFruitAtLocation(0, 0));
        Assert.Same(right, level.getFruitAtLocation(1, 0));
        Assert.Equal(new Vector3(0f, 0f, 1f).x, left.transform.position.x);
        Assert.Equal(10, level.getMoves());
        Assert.Contains("sound NoMatchSound", Host.log);
    }

    [Fact]
    public void ALockedFruitCannotBeMoved()
    {
        // The bottom-left map value 10 locks cell (0,0).
        Play.Setup((1, Play.LevelText("moves=10 score=5000 scoreobjective=1", "1 1 1", "1 1 1", "10 1 1")));
        Play.Load(1);
        Play.Place("BCS", "ASB", "SAA");
        Play.Begin();
        Level level = Play.Level;
        Fruit locked = level.getFruitAtLocation(0, 0);
        Play.Drag(locked, level.getFruitAtLocation(0, 1));
        Host.Run(1f);
        Assert.Same(locked, level.getFruitAtLocation(0, 0));
        Assert.Equal(10, level.getMoves());
    }

    [Fact]
    public void AComboRaisesTheScoreAndShowsItsWord()
    {
        Play.Setup((1, Play.LevelText("moves=10 score=5000 scoreobjective=1", "1 1 1", "1 1 1", "1 1 1")));
        Play.Load(1);
        // Column 0 starts as a run of three apples. With combo hits set to 4 before Begin, the
        // test expects 50 points for each of the three.
        Play.Place("ABC", "ACB", "ABC");
        Play.Level.setComboHits(4);
        Play.Begin();
        Assert.Equal(3 * 50, Play.Level.getScore());
        Assert.Contains("sound ComboSound1", Host.log);
    }

    [Fact]
    public void AfterEightIdleSecondsTheFruitsOfAMovePulse()
    {
        StartPlacedBoard();
        List<Fruit> hint = Play.Level.getHint();
        // At 6 idle seconds no hint pulses yet. By 8.5 seconds the first, third and fourth hint
        // fruits pulse.
        Host.Run(6f);
        Assert.False(hint[0].hintActive);
        Host.Run(2.5f);
        Assert.True(hint[0].hintActive && hint[2].hintActive && hint[3].hintActive);
    }

    [Fact]
    public void WithNoMoveLeftNoMoreMovesShowsAndThePlainFruitsAreReplaced()
    {
        // A single column of A, B, A has no move, because either vertical swap only trades the B
        // with an A.
        Play.Setup((1, Play.LevelText("fruits=3 score=100 scoreobjective=1", "1", "1", "1")));
        Play.Load(1);
        Play.Place("A", "B", "A");
        List<Fruit> before = Play.Level.GetAllFruits();
        Host.Run(2f);
        Play.ClickButton(0);
        Assert.True(Play.RunUntil(() => Play.Labels().Contains("No More Moves!"), 5f));
        Assert.True(Play.RunUntil(() => Play.Level.GetAllFruits().Count == 3 && !Play.Level.GetAllFruits().Intersect(before).Any(), 5f));
    }

    [Fact]
    public void SpendingTheLastMoveClearsTheBoardAndPlacesTheMissionFailedBoard()
    {
        // With one move allowed, the same run as above spends the last move: the board is emptied
        // and MissionFailed is placed with status OutOfMoves.
        StartPlacedBoard("moves=1 score=5000 scoreobjective=1");
        Level level = Play.Level;
        Play.Drag(level.getFruitAtLocation(3, 0), level.getFruitAtLocation(2, 0));
        Assert.True(Play.RunUntil(() => Host.Find("MissionFailed"), 10f));
        Assert.Equal(GameManager.GameStatusList.OutOfMoves, Play.Manager.GameStatus);
        Assert.Empty(level.GetAllFruits());
    }
}
