/*
 * Each test starts a level of item codes with 50 moves and a score goal of 100, finds creatures
 * through getGhostAtLocation or the cell's game object, and then runs game time or hits them. Hits
 * come from Blast, which turns the fruit on a cell into a jug and bursts it over the cell and its
 * eight neighbours, or straight from the manager's HitGhosts on one cell. Rows are given top
 * first, so the last row string is row 0. The class has no Dispose check, so tests that need it
 * assert Host.errors themselves or through Cleared.
 */
using System.Collections.Generic;
using System.Linq;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class CreatureTests
{
    static Level Level => Play.Level;

    static void Start(params string[] rows)
    {
        Play.Setup((1, Play.LevelText("moves=50 score=100", rows)));
        Play.Start(1);
    }

    static T At<T>(int column, int row) where T : Component
    {
        // A cell without a creature gives null rather than failing, since the object is tested for
        // truth before GetComponent.
        GameObject creature = Level.getGhostAtLocation(column, row);
        return creature ? creature.GetComponent<T>() : null;
    }

    static T Block<T>(int column, int row) where T : Component
    {
        return Level.getGameObjectAtLocation(column, row).GetComponent<T>();
    }

    /// <summary>A jug on the fruit at column, row bursts over it and its eight neighbours.</summary>
    static void Blast(int column, int row)
    {
        // Waits up to five seconds for a landed fruit on the cell; the result is ignored, so if
        // none arrives the next lines act on a null fruit.
        Play.RunUntil(() => Level.getFruitAtLocation(column, row) && Level.AllFruitsLanded(), 5f);
        Fruit jug = Level.getFruitAtLocation(column, row);
        // powerUp 2 makes the fruit a jug, and hitting it with itself sets off the burst; half a
        // second lets the burst land.
        jug.powerUp = 2;
        jug.HitFruit(jug, 10);
        Host.Run(0.5f);
    }

    static void Cleared()
    {
        // Waits up to ten seconds for the level-cleared sound in the Host log, then requires that
        // no errors were logged.
        Assert.True(Play.RunUntil(() => Host.log.Contains("sound Sounds/LevelCleared"), 10f));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AGhostWandersOnItsTimerAndThreeBlastsBanishIt()
    {
        Start("1 1 1 1 1", "1 1 1 1 1", "1 1 58 1 1", "1 1 1 1 1", "1 1 1 1 1");
        // The ghost starts at the centre; after 17 seconds it has moved, and the lookup at its new
        // column and row finds the same object.
        Ghost ghost = At<Ghost>(2, 2);
        Host.Run(17f);
        Assert.False(Level.getGhostAtLocation(2, 2));
        Assert.Same(ghost, At<Ghost>(ghost.column, ghost.row));

        // Each blast must find the ghost still there; after the third it is destroyed, the ghost
        // achievement is stored as 1 and the level clears.
        for (int i = 0; i < 3; i++)
        {
            Assert.True(ghost);
            Blast(ghost.column, ghost.row);
        }
        Assert.False(ghost);
        Assert.Equal(1, PlayerPrefs.GetInt("achievement-ghost", 0));
        Cleared();
    }

    [Fact]
    public void BlackGhostsJumpLeavingPumpkinsOrGhostsAndFourBlastsBanishOne()
    {
        Start("1 1 1 1 1", "1 61 1 1 1", "1 1 1 1 1", "1 1 1 62 1", "1 1 1 1 1");
        BlackGhost pumpkinDropper = At<BlackGhost>(1, 3);
        BlackGhost ghostDropper = At<BlackGhost>(3, 1);
        // The 61 at column 1, row 3 and the 62 at column 3, row 1 are made to run once a second,
        // for at most 40 rounds, until a pumpkin code 50 and a Ghost are both on the board.
        for (int i = 0; i < 40 && (Level.getItemCountInMap(50) == 0 || !Ghosts().Any()); i++)
        {
            pumpkinDropper.gameObject.SendMessage("RunAround");
            ghostDropper.gameObject.SendMessage("RunAround");
            Host.Run(1f);
        }
        Assert.NotEmpty(Ghosts());
        // The pumpkin cell holds a Pumpkin object and no fruit, and the pumpkin dropper is still
        // found at its own cell.
        MatchPoint pumpkin = Cells().First(p => Level.getLevelMapItemAtLocation(p.column, p.row) == 50);
        Assert.True(Block<Pumpkin>(pumpkin.column, pumpkin.row));
        Assert.Null(Level.getFruitAtLocation(pumpkin.column, pumpkin.row));
        Assert.Same(pumpkinDropper, At<BlackGhost>(pumpkinDropper.column, pumpkinDropper.row));

        // Four blasts destroy the ghost dropper, one more than the plain ghost above takes.
        for (int i = 0; i < 4; i++)
        {
            Assert.True(ghostDropper);
            Blast(ghostDropper.column, ghostDropper.row);
        }
        Assert.False(ghostDropper);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void SpidersThrowWebsLoseTheirNestThenDieAndARedBackWithoutNestLeaps()
    {
        Start("1 1 1 1 1", "1 55 1 1 1", "1 1 1 1 1", "1 1 1 52 1", "1 1 1 1 1");
        // Both are cell objects, not creatures found through getGhostAtLocation: the 52 at column
        // 3, row 1 and the 55 at column 1, row 3.
        Spider spider = Block<Spider>(3, 1);
        Spider redBack = Block<Spider>(1, 3);
        spider.gameObject.SendMessage("ThrowWeb");
        // One throw turns exactly one cell into a 53.
        Assert.Equal(1, Level.getItemCountInMap(53));
        MatchPoint webbed = Cells().First(p => Level.getLevelMapItemAtLocation(p.column, p.row) == 53);
        Host.Run(1f);
        Vector3 web = Level.getGameObjectAtLocation(webbed.column, webbed.row).transform.position;
        // After a second the web object sits at its cell's column and row in world units, at depth
        // 0.65, compared to three decimals.
        Assert.Equal(((double)webbed.column, (double)webbed.row, 0.65), (System.Math.Round(web.x, 3), System.Math.Round(web.y, 3), System.Math.Round(web.z, 3)));

        // Blasts at column 4 beside the spider: the first leaves it alive, the second kills it and
        // frees its cell.
        Blast(4, 1);
        Assert.True(spider);
        Blast(4, 1);
        Assert.False(spider);
        Assert.Equal(1, Level.getLevelMapItemAtLocation(3, 1));

        Blast(2, 3);
        // After one blast beside it, the 55 throws up to ten times a second apart until it leaves
        // its cell; its old cell is then 1, and its new one holds code 55, its object and no
        // fruit.
        for (int i = 0; i < 10 && redBack.column == 1 && redBack.row == 3; i++)
        {
            redBack.gameObject.SendMessage("ThrowWeb");
            Host.Run(1f);
        }
        Assert.Equal(1, Level.getLevelMapItemAtLocation(1, 3));
        Assert.Equal(55, Level.getLevelMapItemAtLocation(redBack.column, redBack.row));
        Assert.Same(redBack.gameObject, Level.getGameObjectAtLocation(redBack.column, redBack.row));
        Assert.Null(Level.getFruitAtLocation(redBack.column, redBack.row));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TarantulasTakeTwoBlastsAndARunningOneWanders()
    {
        Start("1 1 1 1 1", "1 56 1 1 1", "1 1 1 1 1", "1 1 1 57 1", "1 1 1 1 1");
        Tarantula sitting = Block<Tarantula>(1, 3);
        Tarantula running = At<Tarantula>(3, 1);
        // Two blasts beside the 56 kill it and clear its cell to 1.
        Blast(2, 3);
        Assert.True(sitting);
        Blast(2, 3);
        Assert.False(sitting);
        Assert.Equal(1, Level.getLevelMapItemAtLocation(1, 3));

        // After 17 seconds the 57 has left its cell; two blasts on its new cell kill it, after
        // which the level clears.
        Host.Run(17f);
        Assert.False(Level.getGhostAtLocation(3, 1));
        Assert.Same(running, At<Tarantula>(running.column, running.row));
        Blast(running.column, running.row);
        Assert.True(running);
        Blast(running.column, running.row);
        Assert.False(running);
        Cleared();
    }

    [Fact]
    public void WitchesSeaHorsesCrabsAndPufferFishFallToTheirCountOfHits()
    {
        Start("70 1 1 1 1", "1 1 1 71 1", "69 1 1 1 1", "1 1 1 1 1", "59 1 60 1 67");
        // The 60 at column 2 of row 0 starts angry.
        Assert.True(At<Witch>(2, 0).IsAngry);
        // Each tuple names a cell and its direct hits: 59 two, 60 four, 67 two, 69 two, 70 one, 71
        // two; the creature must be there before every hit and gone after the last.
        foreach ((int column, int row, int hits) in new[] { (0, 0, 2), (2, 0, 4), (4, 0, 2), (0, 2, 2), (0, 4, 1), (3, 3, 2) })
        {
            for (int i = 0; i < hits; i++)
            {
                Assert.True(Level.getGhostAtLocation(column, row));
                Play.Manager.HitGhosts(column, row);
            }
            Assert.False(Level.getGhostAtLocation(column, row));
        }
        Host.Step();
        // One frame later four cells hold a PuffFish, though every listed creature is gone.
        Assert.Equal(4, Cells().Count(p => At<PuffFish>(p.column, p.row)));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheObjectivesBoardNamesEachKindAndTheLevelCompletesWithTheLastCreature()
    {
        // Level 1 holds a 52, a 59 and two 58, level 2 a 67, two 69 and a 70; each load shows its
        // objective names before play starts.
        Play.Setup((1, Play.LevelText("moves=50 score=100", "1 52 1 1 1", "1 1 1 59 1", "58 1 1 1 58")),
            (2, Play.LevelText("moves=50 score=100", "1 1 67 1 1", "1 1 1 1 1", "69 1 70 1 69")));
        Play.Load(1);
        Host.Run(2f);
        Assert.Empty(new[] { "Zap The Spider", "Defeat The Witch", "Banish Ghosts" }.Except(Play.Labels()));
        Play.Load(2);
        Host.Run(2f);
        Assert.Empty(new[] { "Stop the Seahorse", "Hunt Crabs", "Hunt the Pufferfish" }.Except(Play.Labels()));
        // Only level 2 is played; this button starts it.
        Play.ClickButton(0);

        // Two blasts each on the 67 and both 69 and one on the 70 clear the level, and the cleared
        // sound must not come before the last.
        foreach ((int column, int row, int blasts) in new[] { (2, 2, 2), (0, 0, 2), (4, 0, 2), (2, 0, 1) })
        {
            Assert.DoesNotContain("sound Sounds/LevelCleared", Host.log);
            for (int i = 0; i < blasts; i++)
            {
                Blast(column, row);
            }
        }
        Cleared();
    }

    [Fact]
    public void AGhostNeverStepsOntoALockedOrTakenCellNorStraightBackUnlessItMust()
    {
        // Row 1 is all 10, row 0 has code 0 at column 4 and ghosts at columns 5 and 6, which
        // leaves the walker columns 0 to 3.
        Start("1 1 1 1 1 1 1", "10 10 10 10 10 10 10", "58 1 1 1 0 58 58");
        Ghost walker = At<Ghost>(0, 0);
        Ghost[] boxed = { At<Ghost>(5, 0), At<Ghost>(6, 0) };
        List<int> path = new List<int> { 0 };
        // 3600 frames are one minute at the fixed 1/60 step; path records each new column the
        // walker reaches, and the three ghosts must stay on the board throughout.
        for (int frame = 0; frame < 3600; frame++)
        {
            Host.Step();
            if (walker.column != path[path.Count - 1])
            {
                path.Add(walker.column);
            }
            Assert.Equal(0, walker.row);
            Assert.Equal(3, Cells().Count(p => Level.getGhostAtLocation(p.column, p.row)));
        }
        Assert.True(path.Count > 6);
        for (int i = 1; i < path.Count; i++)
        {
            // Every move is one column, never past 3, and the walker turns straight back only at
            // column 0 or 3, where it has no other way.
            Assert.Equal(1, System.Math.Abs(path[i] - path[i - 1]));
            Assert.True(path[i] <= 3);
            if (i > 1 && path[i] == path[i - 2])
            {
                Assert.Contains(path[i - 1], new[] { 0, 3 });
            }
        }
        // The two boxed ghosts never move.
        Assert.Equal(new[] { 5, 6 }, boxed.Select(g => g.column));
    }

    [Fact]
    public void EachCreatureLeavesItsCellsInTheFrameItDies()
    {
        Start("58 1 61 1 59", "1 1 1 1 1", "69 1 70 1 56");
        // Each creature is hit directly, at most five times, until gone; in that same frame its
        // cell holds neither a creature nor a game object and the block count falls by one.
        foreach ((int column, int row) in new[] { (0, 2), (2, 2), (4, 2), (0, 0), (2, 0) })
        {
            int blocks = Level.getBlocksLeft();
            for (int i = 0; i < 5 && Level.getGhostAtLocation(column, row); i++)
            {
                Play.Manager.HitGhosts(column, row);
            }
            Assert.False(Level.getGhostAtLocation(column, row));
            Assert.False(Level.getGameObjectAtLocation(column, row));
            Assert.Equal(blocks - 1, Level.getBlocksLeft());
        }
        // The 56 at column 4 of row 0 is a cell object, so two blasts beside it kill it and leave
        // no blocks.
        Blast(3, 0);
        Blast(3, 0);
        Assert.Equal(1, Level.getLevelMapItemAtLocation(4, 0));
        Assert.Equal(0, Level.getBlocksLeft());
    }

    [Fact]
    public void ABigPufferFishSplitsOntoFreeNeighboursIntoSmallOnesThatGrowIn()
    {
        Start("1 1 1 1 1", "10 71 69 1 1", "1 1 1 1 1");
        // Two hits split the 71; its free neighbours above and below get small children, while the
        // 10 on its left and the 69 on its right get none.
        Play.Manager.HitGhosts(1, 1);
        Play.Manager.HitGhosts(1, 1);
        Host.Step();
        PuffFish[] children = { At<PuffFish>(1, 2), At<PuffFish>(1, 0) };
        Assert.All(children, child => Assert.True(child && !child.BigFish && child.transform.localScale.x < 0.5f));
        Assert.False(Level.getGhostAtLocation(0, 1));
        Assert.True(At<Crab>(2, 1));
        Host.Run(1f);
        // After one second a child has grown to scale 1, and a single hit removes it.
        Assert.Equal(1f, children[0].transform.localScale.x, 3);

        Play.Manager.HitGhosts(1, 2);
        Assert.False(Level.getGhostAtLocation(1, 2));
    }

    static IEnumerable<MatchPoint> Cells()
    {
        // Walks every column from 0 and, within it, every row from 0.
        for (int column = 0; column < Level.GetColumns(); column++)
        {
            for (int row = 0; row < Level.GetRows(); row++)
            {
                yield return new MatchPoint(column, row);
            }
        }
    }

    static IEnumerable<Ghost> Ghosts()
    {
        // Keeps the cells whose creature has a Ghost component.
        return Cells().Select(p => At<Ghost>(p.column, p.row)).Where(g => g);
    }
}
