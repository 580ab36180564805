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
        int lives = LevelFactory.lives;
        Play.Load(1);
        Host.Run(2f);
        Assert.Contains("Level: 1", Play.Labels());
        Assert.Contains("Target Score: 1000", Play.Labels());

        Play.ClickButton(0);
        Host.Run(2f);
        Assert.Contains("hints/hint1", Play.Textures());
        Assert.DoesNotContain(GameObject.FindGameObjectsWithTag("Objectives"), o => o.GetComponent<GuiObjectives>());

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
}
