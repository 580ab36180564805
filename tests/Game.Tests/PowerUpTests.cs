/*
 * Covers the power-ups: how a run of four, two runs from one move and a run of five turn a fruit
 * into a juice (powerUp 1), a jug (2) or a ruby (3), and what each clears when set off alone or
 * swapped with another. Further tests check timed power-up and time-bonus drops, the cap on each
 * award, the header ruby button with its shop, and the video reward. StartBoard builds a map of
 * plain cells shaped like the rows and plays up to Ready. Effects are judged by which fruits
 * AllHit sees hit, by the effect objects Host.Find returns and by sounds in Host.log.
 */
using System.Collections.Generic;
using System.Linq;
using AssemblyCSharp;
using Elreno.Adrotator;
using UnityEngine;
using Xunit;

public class PowerUpTests
{
    /// <summary>Starts a level of plain cells holding these fruits (top row first).</summary>
    static Level StartBoard(string keys, params string[] rows)
    {
        // Each letter, '-' included, becomes a 1, so the map has one plain cell for every placed
        // position.
        string[] map = rows.Select(r => string.Join(" ", r.Select(c => "1"))).ToArray();
        Play.Setup((1, Play.LevelText(keys, map)));
        Play.Load(1);
        Play.Place(rows);
        Play.Begin();
        return Play.Level;
    }

    const string Keys = "moves=20 score=9000 scoreobjective=1 fruits=6";

    [Fact]
    public void ARunOfFourLeavesAJuiceThatBlastsItsRowAndTheNextJuiceItsColumn()
    {
        // Rows run 4 down to 0. Moving the apple at (2,1) up to (2,2) makes four apples across row
        // 2 in columns 0 to 3, and the second of them, at (1,2), becomes the juice.
        Level level = StartBoard(Keys, "COLSB", "BLCOS", "AASAC", "SCALO", "LSOBL");
        Fruit second = level.getFruitAtLocation(1, 2);
        Play.Drag(level.getFruitAtLocation(2, 1), level.getFruitAtLocation(2, 2));
        Assert.True(Play.RunUntil(() => level.AllFruitsLanded(), 5f));
        Assert.Equal(1, second.powerUp);

        GameManager.VerticalHitDirect = true;
        // The juice '=' at (0,0) joins (1,0) and the moved apple in a run of three. Its blast
        // reaches (4,0) at the far end of the row but not (0,1) above it.
        level = StartBoard(Keys, "COLSB", "BLAOS", "=ASCL");
        Fruit rowEnd = level.getFruitAtLocation(4, 0);
        Fruit above = level.getFruitAtLocation(0, 1);
        Play.Drag(level.getFruitAtLocation(2, 1), level.getFruitAtLocation(2, 0));
        Assert.True(Play.AllHit(new[] { rowEnd }, 2f));
        Assert.False(above.isDestroyed());
        Assert.True(Host.Find("JuiceLineEffectApple"));

        Assert.True(Play.RunUntil(() => level.AllFruitsLanded(), 5f));
        Fruit juice = level.getFruitAtLocation(2, 1);
        Fruit top = level.getFruitAtLocation(2, 2);
        Fruit side = level.getFruitAtLocation(4, 1);
        // The juice left at (2,1) is set off directly. This time it clears (2,2) above it but not
        // (4,1) in its row.
        juice.powerUp = 1;
        juice.HitFruit(juice, 10);
        Assert.True(Play.AllHit(new[] { top }, 2f));
        Assert.False(side.isDestroyed());
    }

    [Fact]
    public void TwoRunsFromOneMoveLeaveAJugThatSplashesTheEightCellsAroundIt()
    {
        Level level = StartBoard(Keys, "COLSB", "BLAOS", "SCALC", "AABAO", "LSOCL");
        Fruit second = level.getFruitAtLocation(1, 1);
        // Moving the apple at (3,1) left to (2,1) completes row 1's apples in columns 0 to 2 and
        // column 2's apples in rows 1 to 3. The fruit at (1,1) becomes the jug.
        Play.Drag(level.getFruitAtLocation(3, 1), level.getFruitAtLocation(2, 1));
        Assert.True(Play.RunUntil(() => level.AllFruitsLanded(), 5f));
        Assert.Equal(2, second.powerUp);

        // Once the apple at (3,1) moves up, the apple jug at (2,2) sits between two apples and
        // goes off in a run of three.
        level = StartBoard(Keys, "COLSB", "BLSOC", "CAJSB", "SCOAL", "LSBCO");
        List<Fruit> around = level.getNeighborFruits(2, 2, true);
        Fruit twoAway = level.getFruitAtLocation(0, 2);
        Play.Drag(level.getFruitAtLocation(3, 1), level.getFruitAtLocation(3, 2));
        // All eight neighbours, diagonals included, are hit, while (0,2), two cells away, is not.
        Assert.True(Play.AllHit(around, 3f));
        Assert.False(twoAway.isDestroyed());
    }

    [Fact]
    public void TwoJugsSwappedTogetherGiveTheBigSplash()
    {
        Level level = StartBoard(Keys, "COLSB", "BLSOC", "CJJLS", "SCOLB", "LSBCL");
        Fruit farLeft = level.getFruitAtLocation(0, 3);
        Fruit farRight = level.getFruitAtLocation(3, 1);
        // Swapping the two adjacent jugs sets off the larger splash, and the test expects its
        // effect scaled to 6.
        Play.Drag(level.getFruitAtLocation(1, 2), level.getFruitAtLocation(2, 2));
        Assert.True(Play.AllHit(new[] { farLeft, farRight }, 3f));
        Assert.Equal(6f, Host.Find("JugSplashEffectApple").transform.localScale.x);
    }

    [Fact]
    public void ARunOfFiveLeavesARubyThatClearsTheColourItIsSwappedWith()
    {
        Level level = StartBoard(Keys, "COALB", "AASAA", "LSOCS");
        // Moving the apple at (2,2) down to (2,1) makes five apples in row 1. The moved fruit
        // itself becomes the ruby and is retagged "ruby".
        Fruit moved = level.getFruitAtLocation(2, 2);
        Play.Drag(moved, level.getFruitAtLocation(2, 1));
        Assert.True(Play.RunUntil(() => level.AllFruitsLanded(), 5f));
        Assert.Equal("ruby", moved.tag);
        Assert.Equal(3, moved.powerUp);

        level = StartBoard(Keys, "COSLB", "BRSOC", "SCOLS");
        List<Fruit> strawberries = level.GetAllFruits().Where(f => f.tag == "Strawberry").ToList();
        Fruit lemon = level.getFruitAtLocation(3, 2);
        // The ruby at (1,1), swapped with a strawberry, clears every strawberry, leaves the lemon
        // and spends one move.
        Play.Drag(level.getFruitAtLocation(1, 1), level.getFruitAtLocation(2, 1));
        Assert.True(Play.AllHit(strawberries, 3f));
        Assert.False(lemon.isDestroyed());
        Assert.True(Host.Find("RubyBeamEffect"));
        Assert.Equal(19, level.getMoves());

        // Swapped with a vegetable, the ruby stays in place and no move is spent.
        level = StartBoard(Keys, "COSLB", "BRvOC", "SCOLS");
        Fruit ruby = level.getFruitAtLocation(1, 1);
        Play.Drag(ruby, level.getFruitAtLocation(2, 1));
        Host.Run(2f);
        Assert.False(ruby.isDestroyed());
        Assert.Equal(20, level.getMoves());
    }

    [Fact]
    public void ARubyWithARubyClearsTheBoardButWithAJuiceOrJugOnlyTurnsAndSetsOffThatColour()
    {
        Level level = StartBoard(Keys, "COSLB", "BRROC", "SCOLS");
        List<Fruit> all = level.GetAllFruits();
        Play.Drag(level.getFruitAtLocation(1, 1), level.getFruitAtLocation(2, 1));
        Assert.True(Play.AllHit(all, 3f));

        foreach (string partner in new[] { "=", "J" })
        {
            level = StartBoard(Keys, "COALB", "BR" + partner + "OC", "ACOLA");
            List<Fruit> apples = level.GetAllFruits().Where(f => f.tag == "Apple").ToList();
            // Explosion sounds are counted just before the drag, so the difference covers only
            // this move. The test expects at least one sound for each apple.
            int explosions = Host.log.Count(l => l == (partner == "=" ? "sound JuiceExplodeSound" : "sound JugExplodeSound"));
            Play.Drag(level.getFruitAtLocation(1, 1), level.getFruitAtLocation(2, 1));
            Assert.True(Play.AllHit(apples, 5f));
            Host.Run(0.5f);
            Assert.True(Host.log.Count(l => l == (partner == "=" ? "sound JuiceExplodeSound" : "sound JugExplodeSound")) - explosions >= apples.Count);
        }
    }

    [Fact]
    public void JuicesJugsAndTimeBonusesDropInAtTheLevelsIntervals()
    {
        Play.Setup((1, Play.LevelText("time=60 juice=2 jug=3 timebonus=4", "1 1", "1 1")));
        Play.Load(1);
        Level level = Play.Level;
        List<string> drops = new List<string>();
        // Twelve drops go into column 0 of a 2-by-2 board, and each is read from the top cell
        // (0,1).
        for (int i = 1; i <= 12; i++)
        {
            Play.Manager.dropFruit(0);
            Fruit dropped = level.getFruitAtLocation(0, 1);
            drops.Add(dropped.powerUp + (dropped.TimeBonus ? "t" : ""));
            // Clearing the cell and returning the fruit to the pool frees the top cell for the
            // next drop.
            level.setFruitLocation(0, 1, null);
            PoolManager.getInstance().cacheFruit(dropped);
        }
        // Traced: jugs fall on every third drop (3, 6, 9, 12) and win over juice on 6 and 12.
        // Juices fall on the other even drops, and time bonuses on drops 3, 7 and 11.
        Assert.Equal(new[] { "0", "1", "2t", "1", "0", "2", "0t", "1", "2", "1", "0t", "2" }, drops);
    }

    [Fact]
    public void MatchingATimeBonusFruitAddsFiveSeconds()
    {
        Play.Setup((1, Play.LevelText("time=60 score=9000 scoreobjective=1", "1 1 1", "1 1 1", "1 1 1")));
        Play.Load(1);
        // Row 0 is a run of three apples from the start, and (0,0) carries the time bonus, so the
        // first clear in Begin sets it off.
        Play.Place("COL", "BLC", "AAA");
        Play.Level.getFruitAtLocation(0, 0).AddTimeBonus();
        Play.Begin();
        Host.Run(1f);
        Assert.Contains("sound TimeBonusSound", Host.log);
        Assert.True(Play.Level.getTimeLimit() > 62f);
    }

    [Fact]
    public void EachAwardIsCappedAtAHundredPoints()
    {
        StartBoard(Keys, "COLSB", "BLCOS", "LSOBL");
        Play.Manager.addScore(250, 0, 0);
        Assert.Equal(100, Play.Level.getScore());
    }

    [Fact]
    public void TheHeaderRubyButtonSpendsARubyOrOpensTheShopThatStopsPlayUntilClosed()
    {
        Level level = StartBoard(Keys, "COLSB", "BLCOS", "LSOBL");
        LevelFactory.RubyCount = 1;
        // One frame lets the header draw with the new ruby count, and button 1 is its ruby button.
        Host.Step();
        Rect rubyButton = Play.Buttons()[1];
        // Spending the ruby places one ruby fruit, saves the count of 0 under "ruby" and sets
        // "achievement-boost" to 1.
        Play.ClickButton(1);
        Assert.Single(level.GetAllFruits(), f => f.powerUp == 3 && f.tag == "ruby");
        Assert.Equal(0, LevelFactory.RubyCount);
        Assert.Equal(0, PlayerPrefs.GetInt("ruby", -1));
        Assert.Equal(1, PlayerPrefs.GetInt("achievement-boost"));

        Host.Run(0.5f);
        // With no rubies left, pressing the same spot opens the shop instead. The shop holds the
        // status at Init until its button 0 closes it, and play then returns to Ready.
        Host.Click(rubyButton.x + 1, rubyButton.y + 1);
        Host.Run(0.5f);
        Assert.True(Shop.IsShopActive);
        Assert.Equal(GameManager.GameStatusList.Init, Play.Manager.GameStatus);
        Assert.Single(level.GetAllFruits(), f => f.powerUp == 3);
        Play.ClickButton(0);
        Host.Step();
        Assert.False(Shop.IsShopActive);
        Assert.Equal(GameManager.GameStatusList.Ready, Play.Manager.GameStatus);

        // Button 2 also opens the shop, and Escape closes it as well.
        Play.ClickButton(2);
        Host.Run(0.5f);
        Assert.True(Shop.IsShopActive);
        Host.Key(KeyCode.Escape);
        Host.Run(0.5f);
        Assert.False(Shop.IsShopActive);
        Assert.Equal(GameManager.GameStatusList.Ready, Play.Manager.GameStatus);
    }

    [Fact]
    public void AWatchedVideoSlidesTheObjectivesAwayAndTheBoardSpawnsWithARuby()
    {
        Play.Setup();
        Play.Load(2);
        Host.Run(2f);
        // Button 1 on level 2's objectives board plays the video. Once the video finishes, play
        // reaches Ready with one ruby on the board.
        Play.ClickButton(1);
        Assert.True(Play.RunUntil(() => Play.Manager.GameStatus == GameManager.GameStatusList.Ready, 10f));
        Assert.Contains("ad video", Host.log);
        Assert.Single(Play.Level.GetAllFruits(), f => f.powerUp == 3);
    }

    [Fact]
    public void AVideoClosedEarlyGivesNoRubyAndLeavesTheBoard()
    {
        Play.Setup();
        // Closing the video early grants no ruby and leaves the objectives board in place.
        MyAdRotator.current.ClosesVideoEarly = true;
        Play.Load(2);
        Host.Run(2f);
        Play.ClickButton(1);
        Host.Run(3f);
        Assert.False(Play.Manager.AddVideoAdRuby);
        Assert.True(Host.Find("Objectives"));
    }
}
