using System.IO;
using UnityEngine;
using Elreno.Adrotator;

/// <summary>
/// The host's part of the scenes: what the engine would build from the game's scenes and prefabs.
/// Setup runs once per run; the scene builders run on every load of their scene.
/// </summary>
public static class Scenes
{
    public const string Game = "Game";
    public const string Menu = "Menu";
    public static readonly string[] FruitKinds = { "Blueberry", "Apple", "Strawberry", "Orange", "Coconut", "Lemon" };

    /// <summary>
    /// Registers the scenes, prefabs and loaded art, reads PlayerPrefs from the given file (none
    /// for tests), and creates what lives across scenes.
    /// </summary>
    public static void Setup(string prefsFile)
    {
        Host.Reset();
        Screen.SetResolution(720, 1280, true);
        Application.platform = RuntimePlatform.Android;
        Host.PlayerPrefsFile(prefsFile);
        LevelFactory.LoadGameData();

        Host.Scene(Game, BuildGame);
        Host.Scene(Menu, BuildMenu);
        RegisterArt();
        Prefabs.Register();

        GameObject sound = new GameObject("SoundManager");
        sound.SetActive(false);
        sound.AddComponent<AudioSource>();
        sound.AddComponent<AudioSource>();
        Art.Fill(sound.AddComponent<SoundManager>());
        sound.SetActive(true);

        new GameObject("Achievements").AddComponent<Achievements>();
        new GameObject("AdRotator").AddComponent<MyAdRotator>();
        StudioServers.Register(prefsFile == null ? null : Path.Combine(Path.GetDirectoryName(prefsFile), "saves.txt"));
    }

    static void RegisterArt()
    {
        foreach (string path in new[] { "Backgrounds/GreenForest", "Backgrounds/GhostTown", "Backgrounds/BlueOcean", "GamePlay/PauseBackground" })
        {
            Host.Register(path, Art.Texture(path, 720, 1280));
        }
        foreach (string path in new[] { "GamePlay/Objective", "GamePlay/objectives", "GamePlay/objectives3" })
        {
            Host.Register(path, Art.Texture(path, 600, 500));
        }
        foreach (string path in new[] { "Sounds/90Sec", "Sounds/LevelCleared", "Sounds/LevelComplete", "Sounds/PuzzleSolved" })
        {
            Host.Register(path, Art.Clip(path));
        }
        for (int minutes = 1; minutes <= 10; minutes++)
        {
            Host.Register("Sounds/" + minutes + "Min", Art.Clip("Sounds/" + minutes + "Min"));
        }
        Host.Register("hints/hint1", Art.Texture("hints/hint1", 500, 400));
    }

    /// <summary>
    /// The game scene: the camera, the background, and the GameController with the GameManager,
    /// its three AudioSources (music, heartbeat, fan) and the PoolManager.
    /// </summary>
    public static void BuildGame()
    {
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();

        GameObject background = new GameObject("Background");
        background.AddComponent<GUITexture>();

        GameObject controller = new GameObject("GameController") { tag = "GameController" };
        controller.SetActive(false);
        for (int i = 0; i < 3; i++)
        {
            controller.AddComponent<AudioSource>().clip = Art.Clip(new[] { "GameMusic", "HeartBeat", "FanSound" }[i]);
        }
        GameManager manager = controller.AddComponent<GameManager>();
        manager.Background = background;
        manager.GamePlayHeaderTexture = Art.Texture("GamePlayHeaderTexture", 720, 240);
        manager.cellBackground = Prefabs.Sprite("CellBackground", "cellBackground");
        manager.fruits = Prefabs.Fruits;
        manager.ComboSounds = new AudioClip[7];
        for (int i = 0; i < manager.ComboSounds.Length; i++)
        {
            manager.ComboSounds[i] = Art.Clip("ComboSound" + i);
        }
        manager.pumpkinPrefab = Resources.Load("Sprites/Pumpkin") as GameObject;
        manager.WebPrefab = Resources.Load("Sprites/Web") as GameObject;
        Art.Fill(manager);

        PoolManager pool = controller.AddComponent<PoolManager>();
        pool.ScoreTextPrefab = Prefabs.Make<ScoreText>("ScoreText", "Untagged").gameObject;
        pool.PopEffects = new GameObject[FruitKinds.Length];
        pool.GlassExplosionEffects = new GameObject[FruitKinds.Length];
        pool.JugExplosionEffects = new GameObject[FruitKinds.Length];
        for (int i = 0; i < FruitKinds.Length; i++)
        {
            pool.PopEffects[i] = Art.Effect("PopEffect" + FruitKinds[i]);
            pool.GlassExplosionEffects[i] = Art.Effect("JuiceLineEffect" + FruitKinds[i]);
            pool.JugExplosionEffects[i] = Art.Effect("JugSplashEffect" + FruitKinds[i]);
        }
        Art.Fill(pool);
        controller.SetActive(true);
    }

    /// <summary>
    /// The menu scene: the menu that the settings board and the update board are opened over.
    /// </summary>
    public static void BuildMenu()
    {
        Art.Fill(new GameObject("Menu").AddComponent<MenuGui>());
    }
}
