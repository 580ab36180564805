/*
 * xUnit tests that drive the settings board, the settings panel and the update board through a
 * scripted host. Every test first resets to a signed-out menu scene, then opens a screen by name
 * and either clicks buttons by index or sends method names to the panel. The checks cover drawn
 * textures, visible children, sign-in state and stored values. Some tests swap the save server for
 * a handler that wraps StudioServers.SaveLoad, so it can tamper with the form or the reply.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

public class SettingsTests
{
    /// <summary>
    /// Read on every access, so it always reflects the current login state rather than a cached
    /// value.
    /// </summary>
    static bool SignedIn => SocialConnect.getInstance().IsLoggedIn();

    /// <summary>A fresh run on the menu scene, signed out.</summary>
    static void Menu(string prefsFile = null)
    {
        // Logging out first keeps a sign-in left over from an earlier test from carrying into this
        // one.
        if (SignedIn) SocialConnect.getInstance().Logout();
        Scenes.Setup(prefsFile);
        Host.LoadScene(Scenes.Menu);
    }

    static SettingsUI OpenPanel()
    {
        Program.Open("SettingsPanel");
        return Host.Find("SettingsPanel").GetComponent<SettingsUI>();
    }

    /// <summary>
    /// Routes panel calls through Program.Run as a "send" command with the panel name, the same
    /// path as the other scripted commands.
    /// </summary>
    static void Send(string method) => Program.Run(new[] { "send", "SettingsPanel", method });

    /// <summary>
    /// activeInHierarchy counts a child as shown only when it and all of its parents are active.
    /// </summary>
    static bool Shows(GameObject child) => child.activeInHierarchy;

    static void LoadGame()
    {
        Send("OnLoadGameClick");
        Send("AcceptConfirm");
    }

    /// <summary>A new start of the game: the update board's statics outlive scenes, and the tests share one process.</summary>
    static void FreshUpdates()
    {
        foreach (string name in new[] { "UpdateAvailable", "LastUpdateCheck" })
        {
            FieldInfo field = typeof(Updates).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
            // Converts 0 to the field's own type, so SetValue gets a value of matching type.
            field.SetValue(null, Convert.ChangeType(0, field.FieldType));
        }
    }

    [Fact]
    public void SettingsBoardStepsAndKeepsTheVolumesSignsInAndOutAndReturnsToTheMenu()
    {
        // A unique temp file lets the prefs written in this run be reread by Scenes.Setup at the
        // end.
        string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
        Menu(prefs);
        Program.Open("Settings");
        Assert.False(MenuGui.current.IsActive);
        Play.ClickButton(2);
        // Button 2 is clicked once and button 4 five times; the final checks expect sound at 80
        // and music at 0, with MuteIcon drawn.
        for (int i = 0; i < 5; i++) Play.ClickButton(4);
        Host.Step();
        Assert.Contains("MuteIcon", Play.Textures());

        // First click on button 1 signs in; the next asks for logout confirmation; the third
        // confirms, signs out and returns to the menu.
        Play.ClickButton(1);
        Assert.True(SignedIn);
        Host.Step();
        Play.ClickButton(1);
        Host.Step();
        Assert.Contains("ConfirmLogout", Play.Textures());
        Play.ClickButton(1);
        Host.Step();
        Assert.False(SignedIn);
        Assert.Null(Host.Find("Settings"));
        Assert.True(MenuGui.current.IsActive);
        Assert.Contains("FacebookConnect", Play.Textures());

        // Setting up again from the same file shows the volumes were persisted, not just held in
        // memory.
        Scenes.Setup(prefs);
        File.Delete(prefs);
        Assert.Equal(80, LevelFactory.SoundVolume);
        Assert.Equal(0, LevelFactory.MusicVolume);
    }

    [Fact]
    public void SettingsPanelShowsTheVolumesSavesSignsOutAndLoadsTheGameAfterASignIn()
    {
        Menu();
        LevelFactory.SoundVolume = 60;
        SettingsUI panel = OpenPanel();
        // With sound at 60, three sound bars show; one ReduceSound step leaves two.
        Assert.Equal(3, panel.SoundVolumes.Count(Shows));
        Assert.Equal(5, panel.MusicVolumes.Count(Shows));
        Send("ReduceSound");
        Assert.Equal(2, panel.SoundVolumes.Count(Shows));

        LevelFactory.RubyCount = 12;
        PlayerPrefs.SetString("level-1", "1200,30,2");
        PlayerPrefs.SetString("level-3", "900,40,1");
        Send("OnSaveGameClick");
        Assert.True(SignedIn);
        Assert.True(Shows(panel.ConfirmMessages[3]));
        Program.Run(new[] { "key", "escape" });

        Send("OnLogoutClick");
        Assert.True(Shows(panel.ConfirmMessages[0]));
        Assert.True(Shows(panel.ConfirmYesButton) && Shows(panel.ConfirmNoButton));
        Send("AcceptConfirm");
        Assert.False(SignedIn);

        // Wiping prefs and reloading clears local progress, so the values below must come from the
        // earlier save: 12 rubies, 2 + 1 = 3 stars, level 4 unlocked after level 3.
        PlayerPrefs.DeleteAll();
        LevelFactory.LoadGameData();
        Send("OnLoadGameClick");
        Assert.True(Shows(panel.ConfirmMessages[1]));
        Send("AcceptConfirm");
        Assert.True(Shows(panel.ConfirmMessages[4]));
        Assert.Equal(12, LevelFactory.RubyCount);
        Assert.Equal(3, LevelFactory.getTotalStars());
        Assert.Equal(4, LevelFactory.lastUnlockedLevel);
        Send("CloseConfirm");
        Send("CloseSettings");
        Assert.False(panel.gameObject.activeSelf);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void UpdateBoardSlidesInForANewerVersionAndOpensTheStorePage()
    {
        Menu();
        FreshUpdates();
        Program.Run(new[] { "publish", (LevelFactory.version + 1).ToString() });
        Program.Open("Updates");
        Assert.Contains("UpdateBoard", Play.Textures());
        // A non-negative x for the first button means the board has slid onto the screen.
        Assert.True(Play.Buttons()[0].x >= 0);
        Play.ClickButton(0);
        Assert.Contains("open url market://details?id=com.FruitBump", Host.log);
    }

    [Fact]
    public void VolumesStayWithinZeroToAHundred()
    {
        Menu();
        LevelFactory.MusicVolume = 0;
        Program.Open("Settings");
        Play.ClickButton(3);
        Play.ClickButton(4);
        OpenPanel();
        Send("AddSound");
        Send("ReduceMusic");
        // Sound is capped at 100 after AddSound, and music, starting at 0, stays at 0 after
        // ReduceMusic.
        Assert.Equal(100, LevelFactory.SoundVolume);
        Assert.Equal(0, LevelFactory.MusicVolume);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void SaveShowsFailedWhenTheSavePageRefusesTheHash()
    {
        Menu();
        Host.Server("www.studio.example", (path, form) =>
        {
            // Appending a level entry after the hash was computed makes the data and hash
            // disagree, so message 5 shows instead of 3.
            form["data"] += "level9:1,1,3;";
            return StudioServers.SaveLoad(path, form);
        });
        SettingsUI panel = OpenPanel();
        Send("OnSaveGameClick");
        Assert.True(Shows(panel.ConfirmMessages[5]));
        Assert.False(Shows(panel.ConfirmMessages[3]));
    }

    [Fact]
    public void LoadWithABadHashOrFewerStarsChangesNothing()
    {
        Menu();
        LevelFactory.RubyCount = 30;
        PlayerPrefs.SetString("level-1", "1200,30,1");
        SettingsUI panel = OpenPanel();
        Send("OnSaveGameClick");
        Send("CloseConfirm");
        PlayerPrefs.DeleteAll();
        LevelFactory.LoadGameData();

        Host.Server("www.studio.example", (path, form) =>
        {
            string[] words = StudioServers.SaveLoad(path, form).Split(' ');
            // Swapping only the first word of the reply for other data claiming 99 rubies leaves
            // the rest unchanged, so the load fails and rubies and stars stay at 0.
            words[0] = Convert.ToBase64String(Encoding.ASCII.GetBytes("ruby:99;level1:1200,30,1;"));
            return string.Join(" ", words);
        });
        LoadGame();
        Assert.True(Shows(panel.ConfirmMessages[5]));
        Assert.Equal(0, LevelFactory.RubyCount);
        Assert.Equal(0, LevelFactory.getTotalStars());
        Send("CloseConfirm");

        // With the real handler restored, local level-2 has 3 stars against the save's 1. The load
        // is refused, leaving 3 stars and level 1.
        Host.Server("www.studio.example", StudioServers.SaveLoad);
        PlayerPrefs.SetString("level-2", "800,20,3");
        LoadGame();
        Assert.True(Shows(panel.ConfirmMessages[5]));
        Assert.Equal(0, LevelFactory.RubyCount);
        Assert.Equal(3, LevelFactory.getTotalStars());
        Assert.Equal(1, LevelFactory.lastUnlockedLevel);
    }

    [Fact]
    public void NoUpdateBoardWhenThePlatformsPageHasNoNewerVersion()
    {
        // Cases: Android with the same version, Android with nothing published, and Windows with a
        // newer Android version. None may show the board.
        foreach ((RuntimePlatform platform, int? published) in new (RuntimePlatform, int?)[] { (RuntimePlatform.Android, LevelFactory.version), (RuntimePlatform.Android, null), (RuntimePlatform.WindowsPlayer, LevelFactory.version + 1) })
        {
            Menu();
            FreshUpdates();
            Application.platform = platform;
            if (published != null) StudioServers.Publish("android", published.Value);
            Program.Open("Updates");
            Assert.DoesNotContain("UpdateBoard", Play.Textures());
        }
    }
}
