/*
 * Each test sets up levels through Play.Setup, brings them to an end by a drag, by running out of
 * moves or time, or by a direct GameOver call, and then presses the board's buttons by index.
 * Results are read from labels, drawn textures, the active scene, PlayerPrefs and LevelFactory.
 * Lines the game writes to the Host log show posted scores and stats, shared results, opened URLs
 * and loaded scenes. Button indexes follow Play.Buttons, so the same index means a different
 * action on each board.
 */
using System.Linq;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class EndScreenTests
{
    /// <summary>
    /// Four of these rows make the 4x4 board every level here uses.
    /// </summary>
    const string Row = "1 1 1 1";
    static GameManager.GameStatusList Status => Play.Manager.GameStatus;

    /// <summary>A 4x4 level of five fruit kinds with a score goal of 100 and the given keys.</summary>
    static (int, string) Level(int number, string keys) => (number, Play.LevelText("fruits=5 score=100 " + keys, Row, Row, Row, Row));

    /// <summary>Starts a level that is won or lost by itself and runs until its end board shows its buttons.</summary>
    static void PlayToEnd(int level)
    {
        Play.Start(level);
        // The wait ends once at least two buttons show and the status compares above Paused; it
        // gives up without failing after 30 seconds.
        Play.RunUntil(() => Play.Buttons().Count >= 2 && Status > GameManager.GameStatusList.Paused, 30f);
    }

    /// <summary>Runs until the texture is drawn, then until the buttons are in place.</summary>
    static bool Shows(string texture)
    {
        bool shown = Play.RunUntil(() => Play.Textures().Contains(texture), 10f);
        Host.Run(1f);
        return shown;
    }

    static void Click(int button)
    {
        Play.ClickButton(button);
        // One frame lets the click take effect before the next state is read.
        Host.Step();
    }

    static bool Logged(string line) => Host.log.Contains(line);

    [Fact]
    public void CompletingALevelCountsTheScoreGivesStarsSavesAndContinuesToTheMap()
    {
        Play.Setup(Level(1, "moves=2 score=30 scoreobjective=1"));
        int lives = LevelFactory.lives;
        Play.Load(1);
        Host.Step();
        // Rows top first: dragging the A at column 2 of row 1 onto the B below makes row 0 A A A
        // C, reaching the goal with one move left.
        Play.Place("ABOJ", "SOSB", "BOAC", "AABC");
        Host.Run(2f);
        Play.ClickButton(0);
        Play.RunUntil(() => Status == GameManager.GameStatusList.Ready && Play.Level.AllFruitsLanded(), 10f);
        Play.Drag(Play.Level.getFruitAtLocation(2, 1), Play.Level.getFruitAtLocation(2, 0));
        Host.Run(1f);
        Assert.Contains("Level Cleared!", Play.Labels());
        Assert.True(Play.RunUntil(() => Status == GameManager.GameStatusList.Completed, 10f));
        Assert.Null(Play.Level.getFirstItem(true));

        Assert.True(Play.RunUntil(() => Play.Buttons().Count == 2, 20f));
        // The move left is worth 3 * 30 / (2 + 2) = 22 points; the jug's points give 3 stars.
        int score = Play.Level.getScore() + 22;
        Assert.Contains("Score: " + score, Play.Labels());
        // The win earns 3 stars, unlocks level 2, costs no life, stores the completion achievement
        // and posts the score.
        Assert.Equal(3, LevelFactory.GetLevelResult(1).stars);
        Assert.Equal(2, LevelFactory.lastUnlockedLevel);
        Assert.Equal(lives, LevelFactory.lives);
        Assert.Equal(1, PlayerPrefs.GetInt("achievement-level-completed", 0));
        Assert.True(Logged("post score level=1 score=" + score + " stars=3"));

        // Button 1 shares the result, then button 0 continues to the level map.
        Play.ClickButton(1);
        Assert.True(Logged("post share level=1 stars=3 score=" + score));
        Play.ClickButton(0);
        Host.Run(1f);
        Assert.Equal("LevelMap", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void FailingALevelShowsItsBoardRetriesOrExitsToTheMap()
    {
        Play.Setup(Level(1, "moves=1 score=1000 scoreobjective=1"));
        Play.Load(1);
        Host.Step();
        Play.Place("ABOS", "SOSB", "BOAC", "AABC");
        Host.Run(2f);
        Play.ClickButton(0);
        Play.RunUntil(() => Status == GameManager.GameStatusList.Ready && Play.Level.AllFruitsLanded(), 10f);
        // A 1000-point goal cannot be met in one move, so the drag ends the level out of moves and
        // posts its stats.
        Play.Drag(Play.Level.getFruitAtLocation(2, 1), Play.Level.getFruitAtLocation(2, 0));
        Assert.True(Shows("OutOfMovesTexture"));
        Assert.True(Logged("post stats level=1 score=0 stars=0 completed=False seconds=-1 moves=0"));

        int lives = LevelFactory.lives;
        // Button 0 retries, which costs a life and shows the Level: 1 label.
        Play.ClickButton(0);
        Host.Run(2f);
        Assert.Equal(lives - 1, LevelFactory.lives);
        Assert.Contains("Level: 1", Play.Labels());

        // The retry is started and then ended at once by GameOver, which draws the mission-failed
        // board; the failure achievement has counted both failures, and button 2 leaves to the
        // map.
        Play.ClickButton(0);
        Play.RunUntil(() => Status == GameManager.GameStatusList.Ready, 10f);
        Play.Manager.GameOver();
        Assert.True(Shows("MissionFailedTexture"));
        Assert.Equal(2, PlayerPrefs.GetInt("achievement-level-failed", 0));
        Play.ClickButton(2);
        Host.Run(1f);
        Assert.Equal("LevelMap", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void PauseStopsTheMusicAndResumesRetriesOrQuits()
    {
        Play.Setup(Level(1, "moves=5 scoreobjective=1"));
        Play.Start(1);
        Host.Step();
        AudioSource music = Play.Manager.GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        // Button 0 pauses: the pause background is drawn and the music stops; button 0 again
        // resumes at once.
        Play.ClickButton(0);
        Host.Step();
        Assert.Equal(GameManager.GameStatusList.Paused, Status);
        Assert.Contains("GamePlay/PauseBackground", Play.Textures());
        Assert.False(music.isPlaying);
        Play.ClickButton(0);
        Assert.Equal(GameManager.GameStatusList.Ready, Status);

        // Escape also pauses; button 1 then retries, posting stats with all 5 moves left and
        // loading the Game scene a second time.
        Host.Key(KeyCode.Escape);
        Host.Run(0.5f);
        Assert.Equal(GameManager.GameStatusList.Paused, Status);
        Play.ClickButton(1);
        Host.Run(1f);
        Assert.True(Logged("post stats level=1 score=0 stars=0 completed=False seconds=-1 moves=5"));
        Assert.Equal(2, Host.log.Count(l => l == "scene Game"));

        // A fresh start, paused again, quits to the map with button 2.
        Play.Start(1);
        Host.Step();
        Play.ClickButton(0);
        Host.Step();
        Play.ClickButton(2);
        Host.Run(1f);
        Assert.Equal("LevelMap", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void OutOfLivesReturnsToTheMap()
    {
        Play.Setup();
        Play.Load(1);
        // Opens the NoLives screen directly; its button 0 returns to the level map.
        Program.Open("NoLives");
        Play.ClickButton(0);
        Host.Run(1f);
        Assert.Equal("LevelMap", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheHintOverlayClosesOnEscapeAndIsGoneAtOnceWithoutAPicture()
    {
        // Both levels have hint=1; on level 1 the start button brings up hints/hint1, and Escape
        // closes it.
        Play.Setup(Level(1, "hint=1"), Level(2, "hint=1"));
        Play.Load(1);
        Host.Run(2f);
        Play.ClickButton(0);
        Host.Run(2f);
        Assert.Contains("hints/hint1", Play.Textures());
        Host.Key(KeyCode.Escape);
        Assert.True(Play.RunUntil(() => Status == GameManager.GameStatusList.Ready, 5f));

        // On level 2 the game reaches Ready straight after the start button.
        Play.Load(2);
        Host.Run(2f);
        Play.ClickButton(0);
        Assert.True(Play.RunUntil(() => Status == GameManager.GameStatusList.Ready, 5f));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void StarsNeedMoreThan135And188PercentOfTheGoal()
    {
        // A level without a score goal is won at once; each second left is worth 1% of the goal.
        int[] seconds = { 135, 136, 188, 189 };
        // For example 136 seconds are 136% of the goal, above 135%, so 2 stars; 189 passes 188%
        // for 3.
        int[] stars = { 1, 2, 2, 3 };
        for (int i = 0; i < seconds.Length; i++)
        {
            Play.Setup(Level(1, "time=" + seconds[i]));
            PlayToEnd(1);
            Assert.Equal(stars[i], LevelFactory.GetLevelResult(1).stars);
        }
    }

    [Fact]
    public void AResultIsSavedOnlyWhenItHasMoreStarsOrAsManyAndMoreScore()
    {
        // The level ends with 2 stars and a score of 150.
        string[] saved = { "900,0,1", "149,0,2", "150,0,2", "100,0,3" };
        // 900,0,1 is replaced since 2 stars beat 1 despite a lower score, 149,0,2 since 150 is
        // more; 150,0,2 stays, as an equal score is not more, and 100,0,3 stays on its 3 stars.
        string[] kept = { "150,149,2", "150,149,2", "150,0,2", "100,0,3" };
        for (int i = 0; i < saved.Length; i++)
        {
            Play.Setup(Level(1, "time=150"));
            // The old result goes under the level-1 key before the level is played.
            PlayerPrefs.SetString("level-1", saved[i]);
            PlayToEnd(1);
            Assert.Equal(kept[i], PlayerPrefs.GetString("level-1"));
        }
    }

    [Fact]
    public void SkipNeedsALockedNextLevelAndSpendsTenRubiesOrOpensTheShop()
    {
        (int, string)[] levels = { Level(1, "time=1 score=1000 scoreobjective=1"), Level(2, "") };
        Play.Setup(levels);
        // With level 2 already unlocked there is nothing to skip, so the failed level's board has
        // only two buttons.
        LevelFactory.lastUnlockedLevel = 2;
        PlayToEnd(1);
        Assert.Equal(2, Play.Buttons().Count);

        // Set up again, level 2 is locked, as the check of lastUnlockedLevel below shows; two
        // presses of button 1 without rubies open the shop, take down the time-up board and unlock
        // nothing.
        Play.Setup(levels);
        PlayToEnd(1);
        Click(1);
        Click(1);
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("shop"));
        Assert.DoesNotContain("TimeUpTexture", Play.Textures());
        Assert.Equal(1, LevelFactory.lastUnlockedLevel);

        Play.Setup(levels);
        // With 12 rubies the skip spends 10, leaving 2, stores 2 as the levels reached and goes to
        // the map.
        LevelFactory.RubyCount = 12;
        PlayToEnd(1);
        Click(1);
        Click(1);
        Host.Run(1f);
        Assert.Equal(2, PlayerPrefs.GetInt("ruby", 0));
        Assert.Equal(2, PlayerPrefs.GetInt("levels", 0));
        Assert.Equal("LevelMap", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheRemoveAdsOfferAndTheRateWindowShowOnlyOnTheirLevelsAndNotAfterNo()
    {
        (int, string)[] levels = Enumerable.Range(1, 45).Select(n => Level(n, "moves=1")).ToArray();
        Play.Setup(levels);
        Play.Start(19);
        // Starting level 19 puts an object tagged shop on screen within 30 seconds.
        Assert.True(Play.RunUntil(() => GameObject.FindGameObjectsWithTag("shop").Length > 0, 30f));

        Play.Setup(levels);
        foreach (int level in new[] { 14, 15, 30, 45 })
        {
            // Only levels 15 and 30 draw the Board texture at the end; on 15 button 0 logs the
            // opening of the store page, on 30 button 1 turns it down.
            PlayToEnd(level);
            bool shown = Play.Textures().Contains("Board");
            Assert.Equal(level == 15 || level == 30, shown);
            if (level == 15)
            {
                Play.ClickButton(0);
                Assert.True(Logged("open url market://details?id=com.FruitBump"));
            }
            else if (shown)
            {
                Play.ClickButton(1);
            }
            // Each pass waits until the board is gone and the two end buttons remain.
            Assert.True(Play.RunUntil(() => Play.Buttons().Count == 2 && !Play.Textures().Contains("Board"), 10f));
        }
    }
}
