/*
 * Each test builds a small level through Begin, which turns its row strings into a map of item
 * codes and a placement of fruits, loads it, clicks past the first board and waits for the board
 * to settle. The test then moves the game with swipes, hint drags or direct calls to the manager's
 * HitBlock and onFruitHit. It reads back map codes, block health and the level's counters. Columns
 * count from the left and rows from the bottom, so the last row string is row 0. All tests share
 * the static Play level and manager and the Host log.
 */
using System.Collections.Generic;
using System.Linq;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

/// <summary>
/// The blockers and the special fruits, each on a level of its own, played with swipes or hit as a
/// match beside them or a blast over them hits them.
/// </summary>
public class BlockerTests : System.IDisposable
{
    /// <summary>
    /// xUnit disposes the class after every test, so each test also fails if the game reported any
    /// error while it ran.
    /// </summary>
    public void Dispose() => Assert.Empty(Host.errors);

    /// <summary>
    /// Both properties read Play each time, so they follow whatever level the latest Begin started.
    /// </summary>
    static Level level => Play.Level;
    static GameManager manager => Play.Manager;

    /// <summary>
    /// Starts a level of the given keys and rows, top row first. A cell is an item code, a fruit
    /// letter (a free cell with that fruit) or a code followed by a letter (that fruit under it);
    /// the cells left to the level's own fill are "-".
    /// </summary>
    static void Begin(string keys, params string[] rows)
    {
        // Cells are split on single spaces, so rows need exactly one space between cells.
        string[][] cells = rows.Select(r => r.Split(' ')).ToArray();
        // The map text keeps each numeric code with its trailing fruit letters trimmed and writes
        // 1 for any other cell; the row "A 12A C" becomes "1 12 1".
        Play.Setup((1, Play.LevelText(keys, cells.Select(r => string.Join(" ", r.Select(c => char.IsDigit(c[0]) ? c.TrimEnd("ABCOSLJ".ToCharArray()) : "1"))).ToArray())));
        Play.Load(1);
        // Two seconds of game time pass after loading before the fruits are placed and the first
        // button is clicked.
        Host.Run(2f);
        // The placement keeps a cell's last character, a fruit letter or '-', and gives '-' to a
        // cell that ends in a digit; "A 12A C 10" becomes "AAC-".
        Play.Place(cells.Select(r => string.Concat(r.Select(c => char.IsDigit(c[^1]) ? '-' : c[^1]))).ToArray());
        Play.ClickButton(0);
        // Begin fails the test if the board is not Ready with every fruit landed within ten
        // seconds.
        Assert.True(Settle());
    }

    static bool Settle()
    {
        // Returns false instead of failing when the ten seconds run out; Swipe ignores that
        // result, so a move that never settles only shows in later assertions.
        return Play.RunUntil(() => manager.GameStatus == GameManager.GameStatusList.Ready && level.AllFruitsLanded(), 10f);
    }

    static void Swipe(int column, int row, string direction)
    {
        Program.Swipe(false, column, row, direction);
        Settle();
    }

    static int Code(int column, int row) => level.getLevelMapItemAtLocation(column, row);
    static Fruit FruitAt(int column, int row) => level.getFruitAtLocation(column, row);
    static T Block<T>(int column, int row) where T : class => level.getGameObjectAtLocation(column, row).GetComponent<T>();

    [Theory]
    [InlineData("12", 11)]
    [InlineData("53", 1)]
    public void AMatchOnALockedFruitBreaksOneStageOfItsGlassOrItsWeb(string code, int after)
    {
        Begin("moves=20", "B S B", "S B A", "A " + code + "A C", "B O A");
        // The locked fruit at column 1, row 1 cannot be swiped, so it stays an Apple and no move
        // is spent.
        Swipe(1, 1, "right");
        Assert.Equal("Apple", FruitAt(1, 1).tag);
        Assert.Equal(20, level.getMoves());

        // Swapping the row-0 A at column 2 up with the C above makes row 1 read A A A, a match
        // that includes the locked Apple and costs one move.
        Swipe(2, 0, "up");
        Assert.Equal(after, Code(1, 1));
        Assert.Equal(after != 1, level.IsCellLocked(1, 1));
        Assert.Equal(19, level.getMoves());
    }

    [Fact]
    public void GlassStagesFollowTheirMapCodes()
    {
        Begin("moves=20 bombphase=9", "10 11 12 13 14 15", "A A S A S O");
        // Codes 13 to 15 load as the same glass stage as 12, three hits strong, with a bomb, a
        // power-up 1 and a power-up 2 fruit under them.
        Assert.Equal(new[] { 10, 11, 12, 12, 12, 12 }, Enumerable.Range(0, 6).Select(c => Code(c, 1)));
        Assert.Equal(new[] { 1, 2, 3, 3, 3, 3 }, Enumerable.Range(0, 6).Select(c => Block<Glass>(c, 1).health));
        Assert.True(FruitAt(3, 1).isBomb());
        Assert.Equal(1, FruitAt(4, 1).powerUp);
        Assert.Equal(2, FruitAt(5, 1).powerUp);

        // Three direct hits on the 12 at column 2 step its code through 11 and 10 to 1.
        foreach (int code in new[] { 11, 10, 1 })
        {
            manager.HitBlock(FruitAt(2, 1), 2, 1);
            Assert.Equal(code, Code(2, 1));
        }
        // The emptied glass object and the cell lock are only gone one frame later.
        Host.Step();
        Assert.False(level.getGameObjectAtLocation(2, 1));
        Assert.False(level.IsCellLocked(2, 1));
    }

    [Fact]
    public void CratesAndWallsLoseAStageToAMatchBesideThemAndTheLevelCompletesWithTheLast()
    {
        Begin("moves=20", "O B C", "B A B", "21 S 20");
        // Bringing the top B down makes row 1 read B B B, a match beside both codes in row 0: the
        // 21 drops to 20 with one health left, while the 20 breaks and a fruit falls into its
        // cell.
        Swipe(1, 2, "down");
        Assert.Equal(20, Code(0, 0));
        Assert.Equal(1, Block<Brick>(0, 0).health);
        Assert.NotNull(FruitAt(2, 0));
        Assert.Equal(1, level.getBlocksLeft());

        // A direct hit on the fruit above the remaining 20 removes the last block, after which the
        // level must reach Completed.
        manager.onFruitHit(FruitAt(0, 1), 0, 1);
        Assert.Equal(0, level.getBlocksLeft());
        Assert.True(Play.RunUntil(() => manager.GameStatus == GameManager.GameStatusList.Completed, 20f));
    }

    [Fact]
    public void AColourBoxBreaksOnlyToAMatchOfItsColour()
    {
        Begin("moves=20 fruits=1", "A A S A", "A 25 B S");
        Assert.Equal("Blueberry", Block<Brick>(1, 0).color);
        // The box at column 1 of row 0 sits between an A and a B; the hit on the A leaves it at
        // 25, the hit on the B clears it to 1.
        manager.onFruitHit(FruitAt(0, 0), 0, 0);
        Assert.Equal(25, Code(1, 0));
        manager.onFruitHit(FruitAt(2, 0), 2, 0);
        Assert.Equal(1, Code(1, 0));
    }

    [Fact]
    public void AMatchBesideABlockerHitsItOnlyWhenItCarriesBrickHelper()
    {
        // Codes and hits pair by index: a blocker that clears to 1 within five hits must take
        // exactly its count, one that never clears is recorded as 0. The 11 and 53 get a B fruit
        // under them so they load as locked fruits.
        int[] codes = { 20, 21, 22, 23, 26, 42, 51, 54, 64, 65, 68, 50, 63, 66, 11, 53 };
        int[] hits = { 1, 2, 3, 4, 1, 1, 3, 3, 2, 2, 1, 0, 0, 0, 0, 0 };
        Begin("moves=20", string.Join(" ", codes.Select(c => c == 11 || c == 53 ? c + "B" : c.ToString())), "A A S A S A S A S A S A S A S A");
        Assert.Equal(codes.Length, level.getBlocksLeft());
        for (int i = 0; i < codes.Length; i++)
        {
            int n = 0;
            // The fruit below each blocker is hit at most five times, so a 22 needs three hits and
            // a 23 four, while 50, 63, 66, 11 and 53 stay.
            while (Code(i, 1) != 1 && n < 5)
            {
                manager.onFruitHit(FruitAt(i, 0), i, 0);
                n++;
            }
            Assert.Equal(hits[i], Code(i, 1) == 1 ? n : 0);
        }
        // The five codes with 0 hits are still counted as blocks left.
        Assert.Equal(5, level.getBlocksLeft());
    }

    [Fact]
    public void IceFreezesANeighbourNowAndThenAngryIceEveryOneAndAHitBreaksIt()
    {
        // Begin restarts the level on each pass, first with a 26 and then a 28 in the centre of a
        // 5 by 5 board the level fills.
        foreach (int code in new[] { 26, 28 })
        {
            Begin("moves=20 difficulty=5", "- - - - -", "- - - - -", "- - " + code + " - -", "- - - - -", "- - - - -");
            // Codes of the four cells left, right, below and above the centre.
            int[] around() => new[] { Code(1, 2), Code(3, 2), Code(2, 1), Code(2, 3) };
            Assert.True(Play.RunUntil(() => around().Contains(26), 10f));
            Host.Run(0.5f);
            // Half a second after the first 26 appears, a 26 centre has frozen exactly one
            // neighbour, a 28 centre all four.
            Assert.Equal(code == 26 ? 1 : 4, around().Count(c => c == 26));

            // A hit with no fruit on the centre clears it to 1.
            manager.HitBlock(null, 2, 2);
            Assert.Equal(1, Code(2, 2));
        }
    }

    [Fact]
    public void PuzzlePiecesTurnAHitAndLeaveOnlyWhenAllAreUpright()
    {
        Begin("moves=20 puzzle=0", "C S O O", "S A S A", "A 30 31 S");
        Puzzle first = Block<Puzzle>(1, 0);
        Puzzle second = Block<Puzzle>(2, 0);
        float turned = first.transform.rotation.eulerAngles.z;
        // Bringing the top S down makes row 1 read S S S A, a match beside both pieces, so the
        // first piece turns.
        Swipe(1, 2, "down");
        Assert.NotEqual(turned, first.transform.rotation.eulerAngles.z);

        // If the turn left the second piece upright, the first is kept for last; the other piece
        // is hit until it stands upright.
        Puzzle last = second.isItemFixed() ? first : second;
        Puzzle other = last == first ? second : first;
        while (!other.isItemFixed())
        {
            manager.HitBlock(null, other.column, 0);
        }
        // One more hit leaves an upright piece upright, and with the last piece still turned the
        // puzzle is unsolved and code 30 stays.
        manager.HitBlock(null, other.column, 0);
        Assert.True(other.isItemFixed());
        Assert.False(level.GetPuzzleResolved());
        Assert.Equal(30, Code(1, 0));

        // Once the last piece is upright too, both cells clear to 1.
        while (!level.GetPuzzleResolved())
        {
            manager.HitBlock(null, last.column, 0);
        }
        Assert.Equal(1, Code(1, 0));
        Assert.Equal(1, Code(2, 0));
    }

    [Fact]
    public void AHitOnTheFanSwitchTurnsTheFansOffAndFreesTheirCells()
    {
        Begin("moves=20", "S A S 41", "43 S 42 O", "C C A C");
        // The fan sound plays as soon as the level starts, and the three numbered cells count as
        // blocks.
        Assert.Contains("sound FanSound", Host.log);
        Assert.Equal(3, level.getBlocksLeft());
        // Swapping the A at column 2 of row 0 right makes C C C, a match under the 43 and the 42,
        // and that one move clears all three codes to 1.
        Swipe(2, 0, "right");
        Assert.Equal(new[] { 1, 1, 1 }, new[] { Code(3, 2), Code(0, 1), Code(2, 1) });
        Assert.Equal(0, level.getBlocksLeft());
    }

    [Fact]
    public void OnlyPowerUpsBreakAPumpkinAndAnAngryWallHealsWhenLeftAlone()
    {
        Begin("moves=20", "50 J J", "A S A");
        // A plain fruit hit beside the 50 leaves it even a second later; swapping the two J fruits
        // beside it clears it.
        manager.onFruitHit(FruitAt(0, 0), 0, 0);
        Host.Run(1f);
        Assert.Equal(50, Code(0, 1));
        Swipe(1, 1, "right");
        Assert.Equal(1, Code(0, 1));

        Begin("moves=20 difficulty=5", "51 A S 54", "A S A S");
        // After one hit each both stand at health 2; 5.5 seconds later only the 51 is back at 3,
        // with the heal sound.
        manager.onFruitHit(FruitAt(0, 0), 0, 0);
        manager.onFruitHit(FruitAt(3, 0), 3, 0);
        Assert.Equal(2, Block<AngryWall>(0, 1).health);
        Assert.Equal(2, Block<AngryStone>(3, 1).health);
        Host.Run(5.5f);
        Assert.Equal(3, Block<AngryWall>(0, 1).health);
        Assert.Contains("sound WallHealSound", Host.log);
        Assert.Equal(2, Block<AngryStone>(3, 1).health);
    }

    [Fact]
    public void SeaBlockersTakeTheirHitsCoralSpreadsAndAMysteryCrateOpens()
    {
        Begin("moves=20 difficulty=5", "- - - - -", "A A S A C", "63 64 65 66 68", "- - - - -");
        // The top and bottom rows are left to the level's fill; the test waits up to ten seconds
        // for the 65 to spread down into column 2, row 0.
        Assert.True(Play.RunUntil(() => Code(2, 0) == 65, 10f));
        Host.Run(1f);
        Fruit plain = FruitAt(0, 2), juice = FruitAt(1, 2), jug = FruitAt(2, 2);
        // Setting powerUp by hand makes the fruits at columns 1 and 2 of row 2 hit as a power-up 1
        // and a power-up 2.
        juice.powerUp = 1;
        jug.powerUp = 2;

        // A plain hit leaves the 63, which is 1 only after the two power-up hits; the 64 takes two
        // plain hits; the 65 keeps one health after one, and its spread copy breaks to a single
        // power-up 1 hit.
        manager.HitBlock(plain, 0, 1);
        Assert.Equal(63, Code(0, 1));
        manager.HitBlock(juice, 0, 1);
        manager.HitBlock(jug, 0, 1);
        Assert.Equal(1, Code(0, 1));
        manager.HitBlock(plain, 1, 1);
        manager.HitBlock(plain, 1, 1);
        Assert.Equal(1, Code(1, 1));
        manager.HitBlock(plain, 2, 1);
        Assert.Equal(1, Block<Coral>(2, 1).health);
        manager.HitBlock(juice, 2, 0);
        Assert.Equal(1, Code(2, 0));
        manager.HitBlock(plain, 3, 1);
        manager.HitBlock(jug, 3, 1);
        Assert.Equal(1, Code(3, 1));
        // One plain hit opens the 68 and leaves a power-up fruit in its cell.
        manager.HitBlock(plain, 4, 1);
        Assert.Equal(1, Code(4, 1));
        Assert.True(FruitAt(4, 1).powerUp > 0);
    }

    static void HintMove()
    {
        // Drags the first fruit of the game's hint onto the second, making a valid move on a board
        // the level filled.
        List<Fruit> hint = level.getHint();
        Play.Drag(hint[0], hint[1]);
        Settle();
    }

    [Fact]
    public void ABombCountsDownAMoveAndItsExplosionFailsTheLevel()
    {
        Begin("moves=20 bombphase=2 bombs=1", "- - - - -", "- - 27 - -", "- 13 - - -", "- - - - -");
        // Before any move only a 2 shows among the labels; after one move a 1 shows beside a 2.
        Assert.Contains("2", Play.Labels());
        Assert.DoesNotContain("1", Play.Labels());
        HintMove();
        Assert.Contains("1", Play.Labels());
        Assert.Contains("2", Play.Labels());

        // After the second move the explosion fails the level within two seconds, and its sound
        // plays exactly once.
        HintMove();
        Host.Run(2f);
        Assert.Equal(GameManager.GameStatusList.Failed, manager.GameStatus);
        Assert.Single(Host.log, line => line == "sound BombExplosionSound");
    }

    [Fact]
    public void APepperDropsAndIsCollectedOnItsColumnFloor()
    {
        Begin("moves=20 vegetables=1", "C A S", "A S C", "A C S");
        // The label x 1 counts the one pepper still to collect.
        Assert.Contains("x 1", Play.Labels());
        // Swapping the top-row A left lines up three A fruits in column 0; the pepper count must
        // then reach 0 within five seconds.
        Swipe(1, 2, "left");
        Assert.True(Play.RunUntil(() => level.GetVegetables() == 0, 5f));
        Assert.Contains("sound VegetableLandSound", Host.log);
    }

    [Fact]
    public void CherriesAreNeverMatchedOrDestroyedAndFreezingOneFailsTheLevel()
    {
        Begin("moves=20 difficulty=5", "- - - -", "- - - -", "5 5 5 26");
        // No run that findBestMatch returns touches row 0, where the three 5 cells stand.
        Assert.DoesNotContain(level.findBestMatch(), run => run.Any(point => point.row == 0));
        // A direct HitFruit with 10 on the fruit at column 0 of row 0 does not destroy it.
        FruitAt(0, 0).HitFruit(FruitAt(0, 1), 10);
        Assert.False(FruitAt(0, 0).isDestroyed());

        // The 26 beside them freezes column 2 of row 0, and that fails the level within ten
        // seconds.
        Assert.True(Play.RunUntil(() => manager.GameStatus == GameManager.GameStatusList.Failed, 10f));
        Assert.Equal(26, Code(2, 0));
    }

    [Fact]
    public void AJugBlastCatchesTheSwimmingFish()
    {
        Begin("moves=20 fish=1", "- - - - -", "- - J J -");
        Assert.Contains("x 1", Play.Labels());
        // Waits until the active fish has swum to x 1.4 or beyond before swapping the two J fruits
        // at columns 2 and 3 of row 0.
        Assert.True(Play.RunUntil(() => manager.ActiveFish && manager.ActiveFish.transform.position.x >= 1.4f, 10f));
        Swipe(2, 0, "right");
        Assert.Equal(0, level.GetFishCount());
    }
}
