/*
 * Runs a match-three board: Start sizes the camera, picks the chapter background and music, then
 * calls LoadLevel, which loads a Level from LevelFactory and chains StartLevel into spawn to build
 * fruits and obstacles from the level's numeric map codes. Update counts down the timer and turns
 * clicks, drags and swipes into swapFruit coroutines, which swap two neighbours and call
 * findMatches, or swap them back if nothing matches. Fruits call back into onFruitReady,
 * onColumnLand, onFruitHit and HitBlock, and dropFruits refills settled columns from the top. The
 * shared flags GameStatus, allowMove, isSwapping and isSpawning decide when input, refills and the
 * win check may run. The end paths (OutOfMoves, GameOver, TimeUp, LevelCompleted) clear the board
 * and open a result prefab, or reload the scene in test mode, while OnGUI draws the header and
 * queued messages.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using AssemblyCSharp;

public class GameManager : MonoBehaviour {
    /// <summary>
    /// Update accepts input, checks for completion and refills columns only in Ready. Init is used
    /// while a level loads, while the shop is open and during a reshuffle. Paused stops the music.
    /// </summary>
    public enum GameStatusList {
        Init, Loading, Ready, Paused, TimeUp, OutOfMoves, Failed, Completed
    }

    /// <summary>
    /// Set in Awake and found by the "GameController" tag in getInstance if it is still null.
    /// </summary>
    static GameManager instance = null;

    public GameObject Background;
    public Font font;

    public Texture clock;
    public Texture moves;
    public Texture vegetablesIcon;
    public Texture ScoreBarBackground;
    public Texture GamePlayHeaderTexture;
    public Texture FishIcon;

    public GameObject cellBackground;
    public GameObject[] fruits;
    /// <summary>
    /// These prefabs are loaded from Resources the first time a cell needs them and kept here, so
    /// null only means "not loaded yet".
    /// </summary>
    GameObject CratePrefab, WallPrefab, ChainedWallPrefab, LockedWallPrefab;
    GameObject MysteryCratePrefab, CrabPrefab, BlueBoxPrefab, GreenBoxPrefab, RedBoxPrefab, OrangeBoxPrefab, WhiteBoxPrefab, YellowBoxPrefab;
    GameObject GlassPrefab, puzzlePrefab, IcePrefab, BombPrefab;

    public GameObject JuiceExplosionEffect, JugExplosionEffect, RubyBeamEffect, RubyExplosionEffect;

    GameObject ClamPrefab, SeaShellPrefab, CoralPrefab, StarFishPrefab, SeaHorsePrefab, PuffFishPrefab;

    GameObject fanPrefab, fanSwitchPrefab;
    public GameObject pumpkinPrefab;
    public GameObject WebPrefab;

    GameObject AngryWallPrefab, AngryStonePrefab, SpiderPrefab, RedSpiderPrefab, TarantulaPrefab, GhostPrefab, BlackGhostPrefab, WitchPrefab;

    /// <summary>
    /// findMatches indexes this array from 0 to 6, so it needs at least seven clips.
    /// </summary>
    public AudioClip[] ComboSounds;
    public AudioClip PauseSound, GlassSound, BrickSound, VegetableLandSound, PuzzleTurnSound, IceCreateSound, IceBreakSound;
    public AudioClip TimeBonusSound, FanSwitchSound, BombExplosionSound, UnlockSound, ChainBreakSound;
    public AudioClip WallCrackSound, WallHealSound, WebDestroySound, SpiderKillSound;
    public AudioClip CoralSpreadSound;

    /// <summary>
    /// Toggles between 0 and 1 so that a combo count of 4 alternates between feedback message and
    /// sound 0 and feedback message and sound 1.
    /// </summary>
    public int LastFeedBackSound;
    /// <summary>
    /// Awake takes these from the second and third AudioSource on this object. The first source is
    /// the background music that Update starts and stops.
    /// </summary>
    private AudioSource HeartBeatSound;
    private AudioSource FanSound;

    /// <summary>
    /// Animated copies of the score and of the goal percentage. OnGUI and showScoreEffect move them
    /// toward the real values a step at a time, so the header counts up instead of jumping.
    /// </summary>
    private int displayScore;
    private float displayPercent;

    private Level level;
    /// <summary>
    /// The fruit picked by the first click or touch. It is cleared on release and by swapFruit.
    /// </summary>
    private Fruit selectedFruit;

    /// <summary>
    /// Seconds since the last interaction. Update shows a hint once it passes 8 (0.3 in test mode).
    /// Input, swaps, onFruitReady, spawn and showHint reset it.
    /// </summary>
    private float hintCounter;
    /// <summary>
    /// Queue of text banners. OnGUI draws only the head entry and removes it once its delay has run
    /// out.
    /// </summary>
    private List<GuiMessage> guiMessages = new List<GuiMessage>();

    public GameStatusList GameStatus = GameStatusList.Init;
    public static bool VerticalHitDirect = true;

    /// <summary>
    /// In test mode the objectives screens are skipped, hints are played automatically after 0.3 s,
    /// and every end state reloads the scene instead of opening a result prefab.
    /// </summary>
    private bool testMode = false;
    /// <summary>
    /// In test mode, a completed level advances LevelFactory.CurrentLevel by one before reloading
    /// when this is true. When false, the same level is replayed.
    /// </summary>
    private bool RepeatTest = true;

    /// <summary>
    /// Set before each swapFruit coroutine starts and cleared when it ends, so only one swap runs
    /// at a time. LoadLevel and spawn also reset it, because StopAllCoroutines can cut a swap off
    /// before its end.
    /// </summary>
    public bool isSwapping;
    /// <summary>
    /// True for the whole spawn coroutine. OnGUI uses it to draw the header and the pause button
    /// while GameStatus is still Init.
    /// </summary>
    private bool isSpawning = false;
    public bool allowMove = true;
    /// <summary>
    /// Column that received the last pepper. dropFruit will not drop the next pepper into the same
    /// column.
    /// </summary>
    private int vegetableDropColumn = -1;
    public bool GravityActive = true;

    private Achievements achievements;

    /// <summary>
    /// Counts every refill fruit across the level. The bomb, juice, jug and time-bonus intervals
    /// are all tested against it with a modulo.
    /// </summary>
    private int dropFruitCounter;
    /// <summary>
    /// During spawn, each fruit cell whose map code is empty, SoftGlass or HardGlass uses up one
    /// boost and becomes a ruby (powerUp 3). Boosts left over are added back to
    /// LevelFactory.RubyCount when spawn finishes.
    /// </summary>
    public int BoostCount;

    public int MusicVolume = 100;
    private bool showHeader = true;
    /// <summary>
    /// The fish that dropFruit spawned most recently. HitGhosts hits it when it lies within 0.6
    /// units of the struck cell on both axes.
    /// </summary>
    public Fish ActiveFish;
    /// <summary>
    /// When true, spawn turns one random fruit into a ruby 0.25 s after the board is filled, then
    /// clears the flag.
    /// </summary>
    public bool AddVideoAdRuby;

    /// <summary>
    /// Requires at least three AudioSource components on this object. The indexes below would throw
    /// with fewer.
    /// </summary>
    void Awake()
    {
        achievements = Achievements.getInstance();
        instance = this;
        AudioSource[] audioSources = GetComponents<AudioSource>();
        HeartBeatSound = audioSources[1];
        FanSound = audioSources[2];
    }

    // Use this for initialization
    void Start () {
        // Hides the loading overlay only if one exists in the scene.
        if (Loading.getInstance() != null)
        {
            Loading.getInstance().Hide();
        }

        // Aspect ratio is height/width with a floor of 1.59. A 1080x1920 portrait screen gives
        // 1.78 and an orthographic size of 8.0, while a 4:3 screen (1.33) is raised to 1.59,
        // giving 7.155. LoadLevel sets the camera again from the board size.
        float cameraRatio = (float)Screen.height / Screen.width;
        if (cameraRatio < 1.59f)
        {
            cameraRatio = 1.59f;
        }

        Camera.main.orthographicSize = cameraRatio * 4.5f;
        Camera.main.transform.position = new Vector3(4.0f, 4.0f, 0f);

        GUITexture background = Background.GetComponent<GUITexture>();
        // Chapters 2 and 3 get their own backgrounds. Any other chapter number, 1 included, falls
        // to the default case.
        switch (LevelFactory.CurrentChapter)
        {
            default: background.texture = Resources.Load("Backgrounds/GreenForest") as Texture; break;
            case 2: background.texture = Resources.Load("Backgrounds/GhostTown") as Texture; break;
            case 3: background.texture = Resources.Load("Backgrounds/BlueOcean") as Texture; break;
        }

        // Negative half-screen offsets centre the full-screen texture on the GUITexture's
        // position.
        Rect r = new Rect(-Screen.width / 2, -Screen.height / 2, Screen.width, Screen.height);
        background.pixelInset = r;

        MusicVolume = LevelFactory.MusicVolume;
        // The slider value runs from 0 to 100, so it is divided by 100 to give AudioSource's 0 to
        // 1 range.
        GetComponent<AudioSource>().volume = MusicVolume / 100f;
        LoadLevel(LevelFactory.CurrentLevel);
	}

    // Update is called once per frame
    void Update()
    {
        // Picks up any change to LevelFactory.MusicVolume made while the scene is running, at most
        // one frame late.
        if (MusicVolume != LevelFactory.MusicVolume)
        {
            MusicVolume = LevelFactory.MusicVolume;
            GetComponent<AudioSource>().volume = MusicVolume / 100f;
        }

        // While paused the music is stopped. It is only started again from the Ready branch below.
        if (GameStatus == GameStatusList.Paused)
        {
            var music = GetComponent<AudioSource>();
            if (music.isPlaying)
            {
                music.Stop();
            }
        }
        else if (GameStatus == GameStatusList.Ready && allowMove)
        {
            var music = GetComponent<AudioSource>();
            if (!music.isPlaying)
            {
                music.Play();
            }

            // A max time limit above -1 marks a timed level. The remaining time drops by the frame
            // time. When it would go negative it is held at 0 and TimeUp runs, which clears
            // allowMove so this branch stops on the next frame.
            if (getLevel().getMaxTimeLimit() > -1f)
            {
                float timeLimit = level.getTimeLimit() - Time.deltaTime;
                if (timeLimit < 0f)
                {
                    timeLimit = 0f;
                    TimeUp();
                }

                level.setTimeLimit(timeLimit);
            }

            // The Escape key (the back button on Android) pauses the game, but only on Android and
            // the Windows player.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsPlayer)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    PlaySound(PauseSound, 1f);
                    PauseGame(true);
                }
            }

            // Mouse drag swap: while the button is held with a fruit selected, a mouse axis
            // reading beyond ±1 picks the neighbour in that direction. Rows grow upward, so a
            // positive Mouse Y reading means row + 1. The first axis past the threshold wins, in
            // the order left, right, down, up.
            if(selectedFruit != null && Input.GetMouseButton(0))
            {
                Fruit swap = null;
                if(Input.GetAxis("Mouse X") < -1.0f)
                {
                    swap = level.getFruitAtLocation(selectedFruit.column - 1, selectedFruit.row);
                }
                else if (Input.GetAxis("Mouse X") > 1.0f)
                {
                    swap = level.getFruitAtLocation(selectedFruit.column + 1, selectedFruit.row);
                }
                else if (Input.GetAxis("Mouse Y") < -1.0f)
                {
                    swap = level.getFruitAtLocation(selectedFruit.column, selectedFruit.row - 1);
                }
                else if (Input.GetAxis("Mouse Y") > 1.0f)
                {
                    swap = level.getFruitAtLocation(selectedFruit.column, selectedFruit.row + 1);
                }
                else
                {
                    swap = null;
                }

                // The Unity object test is false for both null and destroyed fruits. The swap also
                // needs the whole board settled, an unlocked target and no swap already running.
                if (swap)
                {
                    hintCounter = 0;
                    if (level.AllFruitsLanded() && !swap.isLocked() && !isSwapping)
                    {
                        isSwapping = true;
                        StartCoroutine(swapFruit(selectedFruit, swap));
                    }
                }
            }

            // Releasing the button always drops the selection, whether or not a swap started.
            if (Input.GetMouseButtonUp(0))
            {
                if (selectedFruit)
                {
                    selectedFruit.SetSelected(false);
                }
                selectedFruit = null;
            }

            // Click-to-select: a 3D raycast from the cursor finds the fruit's collider. A new
            // click resets the idle timer even when it misses.
            if(Input.GetMouseButtonDown(0))
            {
                hintCounter = 0;
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.transform.gameObject)
                    {
                        Fruit hitFruit = hit.transform.gameObject.GetComponent<Fruit>();
                        if (hitFruit && GameStatus == GameStatusList.Ready && level.AllFruitsLanded() && !hitFruit.isLocked())
                        {
                            // With a valid selection, a second click tries a swap. swapFruit
                            // checks adjacency and clears the selection, so clicking a
                            // non-adjacent fruit just deselects.
                            if (selectedFruit)
                            {
                                if (!selectedFruit.isDestroyed() && selectedFruit.gameObject.activeSelf)
                                {
                                    if (!isSwapping)
                                    {
                                        isSwapping = true;
                                        StartCoroutine(swapFruit(selectedFruit, hitFruit));
                                    }
                                }
                                else
                                {
                                    // The old selection was destroyed or returned to the pool, so
                                    // the clicked fruit becomes the new selection instead.
                                    selectedFruit = hitFruit;
                                    hitFruit.SetSelected(true);
                                }
                            }
                            else
                            {
                                selectedFruit = hitFruit;
                                hitFruit.SetSelected(true);
                            }
                        }
                    }
                }
            }

        }

        // Touch input is handled outside the mouse block but with the same Ready and allowMove
        // gate, and only for exactly one finger.
        if (Input.touchCount == 1 && GameStatus == GameStatusList.Ready && allowMove)
        {
            // A touch that begins on a settled, unlocked, live fruit selects it.
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
                RaycastHit hit;

                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.transform.gameObject)
                    {
                        Fruit hitFruit = hit.transform.gameObject.GetComponent<Fruit>();
                        if (hitFruit && level.AllFruitsLanded() && !hitFruit.isLocked() && !hitFruit.isDestroyed() && hitFruit.gameObject.activeSelf)
                        {
                            selectedFruit = hitFruit;
                            hitFruit.SetSelected(true);
                        }
                    }
                }
            }

            if (selectedFruit != null)
            {
                // Swipes are not read in the Began phase, so the frame that selects a fruit never
                // also swaps it.
                if (Input.GetTouch(0).phase != TouchPhase.Began && selectedFruit.gameObject.activeSelf && !selectedFruit.isDestroyed())
                {
                    Touch touch = Input.GetTouch(0);
                    Fruit swap = null;

                    // A swipe needs a frame delta of at least 3 pixels on one axis, and the larger
                    // axis sets the direction. For a delta of (5, -2) the fruit swaps with its
                    // right neighbour. Equal magnitudes match neither branch and no swap happens.
                    if (Mathf.Abs(touch.deltaPosition.x) >= 3.0f || Mathf.Abs(touch.deltaPosition.y) >= 3.0f)
                    {
                        if (Mathf.Abs(touch.deltaPosition.x) > Mathf.Abs(touch.deltaPosition.y))
                        {
                            if (touch.deltaPosition.x > 0.0f)
                            {
                                // Unlike the mouse path, a swipe checks IsCellLocked on the target
                                // cell before looking up the fruit there.
                                if (!level.IsCellLocked(selectedFruit.column + 1, selectedFruit.row))
                                {
                                    swap = level.getFruitAtLocation(selectedFruit.column + 1, selectedFruit.row);
                                }
                            }
                            else if (touch.deltaPosition.x < 0.0f)
                            {
                                if (!level.IsCellLocked(selectedFruit.column - 1, selectedFruit.row))
                                {
                                    swap = level.getFruitAtLocation(selectedFruit.column - 1, selectedFruit.row);
                                }
                            }
                        }
                        else if (Mathf.Abs(touch.deltaPosition.y) > Mathf.Abs(touch.deltaPosition.x))
                        {
                            if (touch.deltaPosition.y > 0.0f)
                            {
                                if (!level.IsCellLocked(selectedFruit.column, selectedFruit.row + 1))
                                {
                                    swap = level.getFruitAtLocation(selectedFruit.column, selectedFruit.row + 1);
                                }
                            }
                            else if (touch.deltaPosition.y < 0.0f)
                            {
                                if (!level.IsCellLocked(selectedFruit.column, selectedFruit.row - 1))
                                {
                                    swap = level.getFruitAtLocation(selectedFruit.column, selectedFruit.row - 1);
                                }
                            }
                        }

                        if (swap)
                        {
                            hintCounter = 0;
                            if (level.AllFruitsLanded() && !swap.isLocked() && !isSwapping)
                            {
                                isSwapping = true;
                                StartCoroutine(swapFruit(selectedFruit, swap));
                            }
                        }
                    }
                }
            }

            // Lifting or cancelling the touch clears the selection.
            if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
            {
                if (selectedFruit)
                {
                    selectedFruit.SetSelected(false);
                }
                selectedFruit = null;
            }
        }


        // Win check: the score goal must be met, or the level must have no score objective. Then
        // no blocks, vegetables, vegetable objects or fish may remain, and the puzzle must be
        // resolved.
        if (GameStatus == GameStatusList.Ready)
        {
            if (level.getScore() >= level.getScoreGoal() || !level.IsScoreObjective())
            {
                if (level.getBlocksLeft() == 0 && level.GetVegetables() <= 0 && GameObject.FindGameObjectsWithTag("vegetable").Length == 0 && level.GetFishCount() <= 0 && allowMove && level.GetPuzzleResolved())
                {
                    // allowMove is cleared before the coroutine starts, so this check fails on
                    // later frames and LevelCompleted starts only once.
                    allowMove = false;
                    StartCoroutine(LevelCompleted());
                }
            }

            // Refills run every Ready frame. dropFruits itself only acts on columns that have
            // landed.
            dropFruits();
            hintCounter += Time.deltaTime;
            
            if (testMode)
            {
                if (hintCounter > 0.3f)
                {
                    showHint();
                }
            }
            else
            {
                // After 8 idle seconds a hint is shown only if the board has settled. Otherwise
                // the counter restarts, so hints never appear mid-cascade.
                if (hintCounter > 8f)
                {
                    if (level.AllFruitsLanded())
                    {
                        showHint();
                    }
                    else
                    {
                        hintCounter = 0f;
                    }
                }
            }
        }
    }

    void OnGUI()
    {
        // Styles are rebuilt on every OnGUI call. The header style is reused for several labels,
        // each changing its colour, size and alignment first.
        GUI.depth = 12;
        GUIStyle blankStyle = new GUIStyle();
        GUIStyle MessageStyle = new GUIStyle();
        MessageStyle.font = font;
        MessageStyle.normal.textColor = Color.white;

        // Banner animation: the frame count rises by one per OnGUI call up to 12, and the font
        // grows as Big × frames / 8. At 4 frames the text is half of Big; at 12 it is 1.5 times
        // Big.
        if (guiMessages.Count > 0)
        {
            MessageStyle.alignment = TextAnchor.MiddleCenter;
            GuiMessage guiMessage = guiMessages[0];
            guiMessage.frames++;
            if (guiMessage.frames > 12)
            {
                guiMessage.frames = 12;
            }

            MessageStyle.fontSize = Mathf.FloorToInt(Util.getFontSize(Util.FontSizeMode.Big) * guiMessage.frames / 8);
            Color guiColor = GUI.color;
            guiColor.a = .5f;
            GUI.color = guiColor;

            // Five copies at half alpha, offset down-right in black and up-left in gray, give the
            // banner a thick shadow before the full-alpha text is drawn on top.
            for (int i = 1; i <= 5; i++)
            {
                MessageStyle.normal.textColor = Color.black;
                GUI.Label(new Rect(i, i, Screen.width, Screen.height), guiMessage.message, MessageStyle);
                MessageStyle.normal.textColor = Color.gray;
                GUI.Label(new Rect(-i, -i, Screen.width, Screen.height), guiMessage.message, MessageStyle);
            }

            guiColor.a = 1f;
            GUI.color = guiColor;
            MessageStyle.normal.textColor = guiMessage.color;
            GUI.Label(new Rect(0, 0, Screen.width, Screen.height), guiMessage.message, MessageStyle);
            // The reduced delay and raised frame count are stored back into slot 0, and the banner
            // is dequeued once its delay reaches 0.
            guiMessage.delay -= Time.deltaTime;
            guiMessages[0] = guiMessage;
            if (guiMessage.delay <= 0)
            {
                guiMessages.RemoveAt(0);
            }
        }

        // The header is hidden during Init unless the board is spawning, and after an end state
        // has set showHeader to false.
        if (GameStatus == GameStatusList.Init && !isSpawning) return;
        if (!showHeader) return;

        // Header height keeps the texture's aspect ratio at full screen width. A 540x150 texture
        // on a 1080-pixel-wide screen is drawn 300 pixels tall.
        Rect TopBarRect = new Rect(0, 0, Screen.width, GamePlayHeaderTexture.height * Screen.width/GamePlayHeaderTexture.width);
        GUI.DrawTexture(TopBarRect, GamePlayHeaderTexture, ScaleMode.StretchToFill, true);

        // Score easing: each call adds floor(gap / 20) + 1. From 0 toward 1000 the shown score
        // goes 0, 51, 98 and so on, and the clamp below stops any overshoot.
        if (displayScore < getLevel().getScore())
        {
            int Diff = getLevel().getScore() - displayScore;
            displayScore += Mathf.FloorToInt(Diff/20);
            displayScore++;
        }

        if (displayScore > getLevel().getScore())
        {
            displayScore = getLevel().getScore();
        }

        // Score progress is capped at 100. A score of 450 against a goal of 1000 gives 45.
        float percent = getLevel().getScore() * 100 / getLevel().getScoreGoal();
        if(percent > 100f)
        {
            percent = 100f;
        }

        // The bar closes 1/40 of the gap plus 0.05 per call, so it slows as it nears the target
        // and then snaps to it.
        if (displayPercent < percent)
        {
            float dif = percent - displayPercent;
            displayPercent += dif / 40f;
            displayPercent += 0.05f;
        }

        if (displayPercent > percent)
        {
            displayPercent = percent;
        }

        MessageStyle.normal.textColor = Color.black;
        MessageStyle.fontSize = Util.getFontSize(Util.FontSizeMode.Big);
        if (level.IsScoreObjective())
        {
            Rect percentBarRect = new Rect(0, 0, Screen.width / 1.945f, TopBarRect.height * 0.405f);
            // The group is as wide as the filled fraction and clips the full-width bar texture, so
            // the fill is revealed rather than squashed. At 45% the group is 0.45 of the bar
            // width.
            GUI.BeginGroup(new Rect(Screen.width / 4.11f, TopBarRect.height * 0.595f, 0, TopBarRect.height * 0.405f) { width = percentBarRect.width * Mathf.Clamp(displayPercent, 0f, 100f) / 100f });
            GUI.DrawTexture(percentBarRect, ScoreBarBackground, ScaleMode.StretchToFill, true);
            GUI.EndGroup();
        }

        // The header counter shows vegetables left first, fish left if there are no vegetables,
        // and otherwise the animated score.
        if (level.GetVegetables() > 0)
        {
            MessageStyle.alignment = TextAnchor.UpperLeft;
            GUI.DrawTexture(new Rect(TopBarRect.width * 0.44f, TopBarRect.height * 0.63f, TopBarRect.height * 0.17f, TopBarRect.height * 0.17f), vegetablesIcon, ScaleMode.ScaleToFit, true);
            GUI.Label(new Rect(TopBarRect.width * 0.50f, TopBarRect.height * 0.65f, Screen.width, TopBarRect.height * 0.1f), "x " + level.GetVegetables(), MessageStyle);
        }
        else if (level.GetFishCount() > 0)
        {
            MessageStyle.alignment = TextAnchor.UpperLeft;
            GUI.DrawTexture(new Rect(TopBarRect.width * 0.40f, TopBarRect.height * 0.63f, TopBarRect.height * 0.27f, TopBarRect.height * 0.22f), FishIcon, ScaleMode.ScaleToFit, true);
            GUI.Label(new Rect(TopBarRect.width * 0.50f, TopBarRect.height * 0.65f, Screen.width, TopBarRect.height * 0.1f), "x " + level.GetFishCount(), MessageStyle);
        }
        else
        {
            MessageStyle.alignment = TextAnchor.UpperCenter;
            GUI.Label(new Rect(0, TopBarRect.height * 0.65f, Screen.width, TopBarRect.height * 0.1f), displayScore.ToString(), MessageStyle);
        }

        // The pause button is an invisible blank-style button over the header. It is live while
        // Ready or spawning, but only reacts when allowMove is set.
        if(GameStatus == GameStatusList.Ready || isSpawning)
        {
            Rect pauseButtonRect = new Rect(Screen.width * 0.85f, Screen.height * 0.017f, Screen.width * 0.12f, Screen.height * 0.08f);
            if (allowMove && GUI.Button(pauseButtonRect, string.Empty, blankStyle))
            {
                PlaySound(PauseSound, 1f);
                PauseGame(true);
            }
        }
        else
        {
            // Outside play, the heartbeat and fan loops are stopped every GUI call, so they cannot
            // keep running behind result or shop screens.
            if (HeartBeatSound.isPlaying)
            {
                HeartBeatSound.Stop();
            }
            if (FanSound.isPlaying)
            {
                FanSound.Stop();
            }
        }

        MessageStyle.normal.textColor = Color.white;
        // A negative max-moves value means the level has no move limit, and then the moves counter
        // is not drawn.
        if (getLevel().getMaxMoves() >= 0)
        {
            GUI.DrawTexture(new Rect(Screen.width * 0.035f, TopBarRect.height * 0.48f, Screen.width * 0.14f, Screen.width * 0.06f), moves, ScaleMode.ScaleToFit, true);
            MessageStyle.alignment = TextAnchor.MiddleLeft;
            MessageStyle.fontSize = Util.getFontSize(Util.FontSizeMode.Bigger);

            //Create Warning Blink Effect
            bool DrawText = true;
            // With 5 or fewer moves the counter blinks. frameCount / 15 is integer division, so
            // the text is hidden during every other block of 15 frames.
            if (level.getMoves() <= 5)
            {
                if (Mathf.FloorToInt(Time.frameCount / 15) % 2 == 1)
                {
                    DrawText = false;
                }
            }

            if (DrawText)
            {
                Rect movesRect = new Rect(Screen.width * 0.188f, TopBarRect.height * 0.5f, Screen.width * 0.1f, Screen.width * 0.06f);
                MessageStyle.normal.textColor = Color.white;
                // Two white copies offset by 1 and 2 pixels form a drop shadow under the final
                // label, which is red at 5 or fewer moves and black otherwise.
                GUI.Label(new Rect(movesRect.x + 1, movesRect.y + 1, movesRect.width, movesRect.height), getLevel().getMoves().ToString(), MessageStyle);
                GUI.Label(new Rect(movesRect.x + 2, movesRect.y + 2, movesRect.width, movesRect.height), getLevel().getMoves().ToString(), MessageStyle);
                if (level.getMoves() <= 5)
                {
                    MessageStyle.normal.textColor = Color.red;
                }
                else
                {
                    MessageStyle.normal.textColor = Color.black;
                }
                GUI.Label(movesRect, getLevel().getMoves().ToString(), MessageStyle);
            }
        }

        if (getLevel().getTimeLimit() >= 0)
        {
            MessageStyle.fontSize = Util.getFontSize(Util.FontSizeMode.Bigger);
            GUI.DrawTexture(new Rect(Screen.width * 0.035f, TopBarRect.height * 0.1f, Screen.width * 0.09f, Screen.width * 0.09f), clock, ScaleMode.ScaleToFit, true);
            MessageStyle.alignment = TextAnchor.MiddleLeft;

            // At 10 seconds or less the heartbeat loop starts, and whole seconds are shown in red
            // over yellow, blinking in blocks of 20 frames. Above 10 seconds the heartbeat stops
            // and LevelFactory.FormatTime draws the time in black over white.
            bool DrawText = true;
            // Time Limit Blink Effect
            if (getLevel().getTimeLimit() <= 10)
            {
                if (!HeartBeatSound.isPlaying)
                {
                    PlayAudioSource(HeartBeatSound, true);
                }

                if (Mathf.FloorToInt(Time.frameCount / 20) % 2 == 1)
                {
                    DrawText = false;
                }

                if (DrawText)
                {
                    Rect timeRect = new Rect(Screen.width * 0.14f, TopBarRect.height * 0.1f, Screen.width * 0.16f, Screen.width * 0.1f);
                    MessageStyle.normal.textColor = Color.yellow;
                    GUI.Label(new Rect(timeRect.x + 1, timeRect.y + 1, timeRect.width, timeRect.height), Mathf.FloorToInt(getLevel().getTimeLimit()).ToString(), MessageStyle);
                    GUI.Label(new Rect(timeRect.x + 2, timeRect.y + 2, timeRect.width, timeRect.height), Mathf.FloorToInt(getLevel().getTimeLimit()).ToString(), MessageStyle);
                    MessageStyle.normal.textColor = Color.red;
                    GUI.Label(timeRect, Mathf.FloorToInt(getLevel().getTimeLimit()).ToString(), MessageStyle);
                }
            }
            else
            {
                if (HeartBeatSound.isPlaying)
                {
                    HeartBeatSound.Stop();
                }
                MessageStyle.fontSize = Util.getFontSize(Util.FontSizeMode.Big);
                Rect timeRect = new Rect(Screen.width * 0.14f, Screen.height * 0.02f, Screen.width * 0.16f, Screen.width * 0.1f);
                MessageStyle.normal.textColor = Color.white;
                GUI.Label(new Rect(timeRect.x + 1, timeRect.y + 1, timeRect.width, timeRect.height), LevelFactory.FormatTime(getLevel().getTimeLimit()), MessageStyle);
                GUI.Label(new Rect(timeRect.x + 2, timeRect.y + 2, timeRect.width, timeRect.height), LevelFactory.FormatTime(getLevel().getTimeLimit()), MessageStyle);
                MessageStyle.normal.textColor = Color.black;
                GUI.Label(timeRect, LevelFactory.FormatTime(getLevel().getTimeLimit()), MessageStyle);
            }
        }

        // The ruby count is drawn with black copies 1 pixel down-right and up-left behind white
        // text.
        MessageStyle.alignment = TextAnchor.MiddleCenter;
        MessageStyle.normal.textColor = Color.black;
        GUI.Label(new Rect(Screen.width * 0.03f + 1.0f, TopBarRect.height * 0.22f + 1, Screen.width, TopBarRect.height * 0.2f), LevelFactory.RubyCount.ToString(), MessageStyle);
        GUI.Label(new Rect(Screen.width * 0.03f - 1.0f, TopBarRect.height * 0.22f - 1, Screen.width, TopBarRect.height * 0.2f), LevelFactory.RubyCount.ToString(), MessageStyle);
        MessageStyle.normal.textColor = Color.white;
        GUI.Label(new Rect(Screen.width * 0.03f, TopBarRect.height * 0.22f, Screen.width, TopBarRect.height * 0.2f), LevelFactory.RubyCount.ToString(), MessageStyle);

        // Two invisible header buttons. The left one turns a random fruit into a ruby if the
        // player owns any rubies, otherwise it opens the shop. The right one always opens the
        // shop.
        if(GameStatus == GameStatusList.Ready && allowMove)
        {
            if(GUI.Button(new Rect(Screen.width * 0.32f, TopBarRect.height * 0.1f, Screen.width * 0.12f, Screen.height * 0.08f), string.Empty, MessageStyle))
            {
                // Spending a ruby sets powerUp 3 on a random fruit, takes one from the stored
                // count and saves at once, so the purchase survives a crash or exit.
                if (LevelFactory.RubyCount > 0)
                {
                    Fruit fruit = level.getRandomFruit(true, true);
                    fruit.powerUp = 3;
                    SoundManager.current.PlayRubyCreateSound();
                    --LevelFactory.RubyCount;
                    LevelFactory.SaveData();
                    Achievements.getInstance().OnBoostUse();
                }
                else
                {
                    SoundManager.current.PlayClickSound();
                    // Switching to Init before opening the shop blocks all board input and refills
                    // until GameStatus is set back elsewhere.
                    GameStatus = GameStatusList.Init;
                    Instantiate(Resources.Load("Prefabs/Shop") as GameObject, transform.position, Quaternion.identity);
                }
            }

            if (GUI.Button(new Rect(Screen.width * 0.67f, TopBarRect.height * 0.1f, Screen.width * 0.12f, Screen.height * 0.08f), string.Empty, MessageStyle))
            {
                SoundManager.current.PlayClickSound();
                GameStatus = GameStatusList.Init;
                Instantiate(Resources.Load("Prefabs/Shop") as GameObject, transform.position, Quaternion.identity);
            }
        }
    }

    /// <summary>
    /// Shows a preset message on a pooled ScoreText. The calls in this class pass 0 to 6 for combo
    /// feedback, 7 when the level is cleared, 8 before a reshuffle and 9 to 18 for the time-limit
    /// announcement.
    /// </summary>
    public void ShowGuiMessage(int messageId)
    {
        ScoreText text = PoolManager.getInstance().getScoreText();
        text.gameObject.SetActive(true);
        text.ShowMessage(messageId);
    }

    /// <summary>
    /// Adds a banner to the queue, which OnGUI shows one at a time in the order added. The delay is
    /// in seconds, counted down by frame time.
    /// </summary>
    public void addGuiMessage(string strMessage, float delay, Color color, string callBack = "")
    {
        GuiMessage guiMessage = new GuiMessage();
        guiMessage.message = strMessage;
        guiMessage.delay = delay;
        guiMessage.color = color;
        guiMessage.frames = 0;
        guiMessages.Add(guiMessage);
    }

    /// <summary>
    /// A single award is capped at 100 points before it is added. The level score rises at once,
    /// while the header catches up through showScoreEffect and a floating score appears at the
    /// given cell.
    /// </summary>
    public void addScore(int score, float col, float row)
    {
        if (score > 100)
        {
            score = 100;
        }
        getLevel().setScore(getLevel().getScore() + score);
        StartCoroutine(showScoreEffect(level.getScore()));
        ScoreText text = PoolManager.getInstance().getScoreText();
        text.gameObject.SetActive(true);
        text.ShowScore(score, col, row);
    }

    /// <summary>
    /// Runs the same easing as OnGUI once per frame until the shown score reaches the target it was
    /// given. Several can run at once, and each ends by clamping to the real score.
    /// </summary>
    IEnumerator showScoreEffect(int Score)
    {
        while(displayScore < Score)
        {
            float difference = Score - displayScore;
            displayScore += Mathf.FloorToInt(difference / 20f);
            displayScore++;
            yield return null;
        }

        if (displayScore > getLevel().getScore())
        {
            displayScore = getLevel().getScore();
        }

        yield return null;
    }

    /// <summary>
    /// Counts a play session, takes a life (LevelCompleted gives it back), clears any previous
    /// board and stops every coroutine on this object before resetting isSwapping. Level numbers
    /// above MaxLevels only show a 50-second "Coming Soon..." banner and never reach Ready.
    /// </summary>
    public void LoadLevel(int levelNumber)
    {
        SessionManager.current.GamePlays++;

        if(HeartBeatSound && HeartBeatSound.isPlaying)
        {
            HeartBeatSound.Stop();
        }

        selectedFruit = null;
        GameStatus = GameStatusList.Init;

        LevelFactory.lives--;
        if (level != null)
        {
            RemoveItems(false);
        }

        StopAllCoroutines();

        isSwapping = false;
        if (levelNumber > LevelFactory.MaxLevels)
        {
            addGuiMessage("Coming Soon...", 50f, Color.white, string.Empty);
        }
        else
        {
            // The level loaded is LevelFactory.CurrentLevel. levelNumber is only used for the
            // MaxLevels check and is passed on to StartLevel.
            level = LevelFactory.loadLevel(LevelFactory.CurrentLevel);

            float cameraRatio = (float)Screen.height / Screen.width;
            if (cameraRatio < 1.59f)
            {
                cameraRatio = 1.59f;
            }
            // The camera size follows the column count: 9 columns at a 1.78 ratio give 9 × 0.913 ≈
            // 8.2. Centring at ((columns − 1) / 2, (rows − 0.5) / 2) lines the world grid up with
            // cell (column, row) at position (column, row).
            Camera.main.orthographicSize = level.GetColumns() * (cameraRatio / 1.95f);
            Camera.main.transform.position = new Vector3((level.GetColumns() - 1)/2f, ((level.GetRows() - 0.5f) / 2f), 0f);

            StartCoroutine(StartLevel(levelNumber));
        }
    }

    /// <summary>
    /// Startup sequence: short pause, objectives and optional hint screens, time-limit
    /// announcement, achievements hook, then the full board spawn. Because spawn is awaited, this
    /// coroutine ends only when the board is Ready.
    /// </summary>
    IEnumerator StartLevel(int levelNumber)
    {
        yield return new WaitForSeconds(0.1f);
        if (!testMode)
        {
            Instantiate(Resources.Load("Prefabs/Objectives") as GameObject, transform.position, Quaternion.identity);
            // Polls every 0.2 s until no object tagged "Objectives" remains. The second loop after
            // the hints prefab waits on the same tag.
            while (GameObject.FindGameObjectsWithTag("Objectives").Length > 0)
            {
                yield return new WaitForSeconds(0.2f);
            }

            if (level.getShowHint())
            {
                Instantiate(Resources.Load("Prefabs/Hints") as GameObject, transform.position, Quaternion.identity);
            }
            while (GameObject.FindGameObjectsWithTag("Objectives").Length > 0)
            {
                yield return new WaitForSeconds(0.2f);
            }
        }

        if (level.getMaxTimeLimit() > -1f)
        {
            // A limit of exactly 90 seconds gets its own banner and sound. Any other limit is
            // shown in whole minutes clamped to 1 to 10: 150 s gives 2, message 10 and
            // "Sounds/2Min", and 30 s is raised to 1.
            if (level.getMaxTimeLimit() == 90f)
            {
                addGuiMessage("90 Seconds", 4f, Color.white, string.Empty);
                PlaySound(Resources.Load("Sounds/90Sec") as AudioClip, 0.6f);
            }
            else
            {
                int mins = Mathf.Clamp(Mathf.FloorToInt(level.getMaxTimeLimit() / 60f), 1, 10);
                ShowGuiMessage(8 + mins);
                PlaySound(Resources.Load("Sounds/" + mins + "Min") as AudioClip, 0.6f);
            }
            yield return new WaitForSeconds(1f);
        }
        
        if(achievements)
        {
            achievements.OnLevelLoad();
        }

        // Waits for the full spawn, including backgrounds and obstacles, before this coroutine
        // finishes.
        yield return StartCoroutine(spawn(false));
        yield return null;
    }

    /// <summary>
    /// With FruitsOnly false this builds the whole board. With true it is a reshuffle: after 2 s it
    /// pools only the plain fruits and refills the empty fruit cells, leaving obstacles and
    /// backgrounds alone. Cells are visited row by row from row 0 upward, left to right, and only
    /// positive map codes are handled.
    /// </summary>
    IEnumerator spawn(bool FruitsOnly)
    {
        isSpawning = true;
        isSwapping = false;
        if (FruitsOnly)
        {
            yield return new WaitForSeconds(2f);
            RemoveItems(true);
        }

        for (int row = 0; row < level.GetRows(); row++)
        {
            for (int column = 0; column < level.GetColumns(); column++)
            {
                if (level.getLevelMapItemAtLocation(column, row) > 0)
                {
                    int ItemCode = level.getLevelMapItemAtLocation(column, row);

                    // Map codes that get a fruit: 1 to 19, 27, 53, 57 to 62, 67, 69 to 71 and 101.
                    // All other positive codes only get a background and their obstacle.
                    if (ItemCode == 67 || ItemCode == 101 || ItemCode == 53 || ItemCode == 69 || ItemCode == 70 || ItemCode == 71 || (ItemCode >= 57 && ItemCode <= 62) || (ItemCode == 27 || ItemCode >= 13 && ItemCode <= 15 || ItemCode >= 1 && ItemCode < 20))
                    {
                        // Only empty slots are filled, so fruits kept through a reshuffle stay
                        // where they are.
                        if (level.getFruitAtLocation(column, row) == null)
                        {
                            // Avoids ready-made matches. If the two cells to the left, or the two
                            // cells at rows − 1 and − 2 (already filled, since lower rows come
                            // first), share a tag, that tag is excluded. The pick comes from the
                            // first getFruitCount() prefabs, which must leave at least one
                            // candidate after up to two exclusions.
                            List<string> ignoreTags = new List<string>();
                            Fruit left1Fruit = level.getFruitAtLocation(column - 1, row);
                            Fruit left2Fruit = level.getFruitAtLocation(column - 2, row);
                            Fruit up1Fruit = level.getFruitAtLocation(column, row - 1);
                            Fruit up2Fruit = level.getFruitAtLocation(column, row - 2);
                            if (left1Fruit && left2Fruit && left1Fruit.tag == left2Fruit.tag)
                            {
                                ignoreTags.Add(left1Fruit.tag);
                            }
                            if (up1Fruit && up2Fruit && up1Fruit.tag == up2Fruit.tag)
                            {
                                ignoreTags.Add(up1Fruit.tag);
                            }

                            List<int> indexList = new List<int>();
                            for (int i = 0; i < level.getFruitCount(); i++)
                            {
                                if (!ignoreTags.Contains(fruits[i].tag))
                                {
                                    indexList.Add(i);
                                }
                            }

                            GameObject target = fruits[indexList[Random.Range(0, indexList.Count)]];
                            // Code 101 always takes the first fruit prefab, and the cell becomes
                            // empty.
                            if (ItemCode == 101)
                            {
                                target = fruits[0];
                                level.setLevelMapItemAtLocation(column, row, (int)Tile.TileType.empty);
                            }

                            // The boost check reads the map after any code-101 rewrite. The checks
                            // below may still replace the power-up a boost gave.
                            int FruitPowerUp = 0;
                            if (BoostCount > 0)
                            {
                                if (level.getLevelMapItemAtLocation(column, row) == (int)Tile.TileType.empty || level.getLevelMapItemAtLocation(column, row) == (int)Tile.TileType.SoftGlass || level.getLevelMapItemAtLocation(column, row) == (int)Tile.TileType.HardGlass)
                                {
                                    FruitPowerUp = 3;
                                    BoostCount--;
                                }
                            }

                            // Codes 2 and 14 give powerUp 1, codes 3 and 15 give powerUp 2, and
                            // code 4 gives powerUp 3. Codes 14 and 15 leave ChainedGlass behind;
                            // the others leave an empty cell. Each later check reads the map after
                            // the earlier rewrites.
                            if (level.getLevelMapItemAtLocation(column, row) == 2 || level.getLevelMapItemAtLocation(column, row) == 14)
                            {
                                FruitPowerUp = 1;
                                if (level.getLevelMapItemAtLocation(column, row) == 14)
                                {
                                    level.setLevelMapItemAtLocation(column, row, (int)Tile.TileType.ChainedGlass);
                                }
                                else
                                {
                                    level.setLevelMapItemAtLocation(column, row, (int)Tile.TileType.empty);
                                }
                            }

                            if (level.getLevelMapItemAtLocation(column, row) == 3 || level.getLevelMapItemAtLocation(column, row) == 15)
                            {
                                FruitPowerUp = 2;
                                if (level.getLevelMapItemAtLocation(column, row) == 15)
                                {
                                    level.setLevelMapItemAtLocation(column, row, (int)Tile.TileType.ChainedGlass);
                                }
                                else
                                {
                                    level.setLevelMapItemAtLocation(column, row, (int)Tile.TileType.empty);
                                }
                            }

                            if (level.getLevelMapItemAtLocation(column, row) == 4)
                            {
                                FruitPowerUp = 3;
                                level.setLevelMapItemAtLocation(column, row, (int)Tile.TileType.empty);
                            }

                            // Code 5 swaps the chosen fruit for the Cherries sprite and empties
                            // the cell.
                            if (level.getLevelMapItemAtLocation(column, row) == 5)
                            {
                                target = Resources.Load("Sprites/Cherries") as GameObject;
                                level.setLevelMapItemAtLocation(column, row, (int)Tile.TileType.empty);
                            }

                            // Codes 27 and 13 spawn a bomb that carries the chosen fruit's tag, so
                            // it still matches as that colour. The tag is written onto the cached
                            // prefab itself, so each instance takes whatever tag was set last.
                            // Code 13 leaves ChainedGlass behind.
                            if (level.getLevelMapItemAtLocation(column, row) == 27 || level.getLevelMapItemAtLocation(column, row) == 13)
                            {
                                string fruitTag = target.tag;
                                if (BombPrefab == null)
                                {
                                    BombPrefab = Resources.Load("Sprites/Bomb") as GameObject;
                                }
                                target = BombPrefab;
                                target.tag = fruitTag;

                                if (level.getLevelMapItemAtLocation(column, row) == 13)
                                {
                                    level.setLevelMapItemAtLocation(column, row, (int)Tile.TileType.ChainedGlass);
                                }
                                else
                                {
                                    level.setLevelMapItemAtLocation(column, row, (int)Tile.TileType.empty);
                                }
                            }

                            // A fruit sits at z 0.9, in front of the 1.1 cell background. It is
                            // registered in the level grid before its "hit" effect plays.
                            GameObject spawnFruit = Instantiate(target, new Vector3(column, row, 0.9f), Quaternion.identity);
                            Fruit fruit = spawnFruit.GetComponent<Fruit>();
                            fruit.column = column;
                            fruit.row = row;
                            fruit.powerUp = FruitPowerUp;

                            level.setFruitLocation(column, row, fruit);
                            fruit.addEffect("hit");
                            // Only bombs have a Bomb component, and their starting phase comes
                            // from the level.
                            Bomb bomb = spawnFruit.GetComponent<Bomb>();
                            if (bomb)
                            {
                                bomb.SetPhase(level.getBombsPhase());
                            }

                            // The 0.02 s pause per fruit makes the board fill cell by cell instead
                            // of all at once.
                            yield return new WaitForSeconds(0.02f);
                        }
                    }

                    // Backgrounds and obstacles are built only on the first spawn. A reshuffle
                    // skips this block so existing obstacles are not doubled.
                    if (!FruitsOnly)
                    {
                        Instantiate(cellBackground, new Vector3(column, row, 1.1f), Quaternion.identity);
                        // Glass health is code − 9 and is clamped to 1 to 3 in addGlass, so codes
                        // 12 to 15 that reach here all give health-3 glass.
                        if (level.getLevelMapItemAtLocation(column, row) >= 10 && level.getLevelMapItemAtLocation(column, row) <= 15)
                        {
                            addGlass(column, row, (level.getLevelMapItemAtLocation(column, row) - 9));
                        }

                        // Codes 20 to 24 go to addBrick with health code − 19.
                        if (level.getLevelMapItemAtLocation(column, row) >= 20 && level.getLevelMapItemAtLocation(column, row) <= 24)
                        {
                            addBrick(column, row, (level.getLevelMapItemAtLocation(column, row) - 19));
                        }

                        // Code 25 gives a coloured box, code 26 plain ice, code 28 angry ice, and
                        // codes 30 to 39 puzzle pieces 0 to 9.
                        if (level.getLevelMapItemAtLocation(column, row) == 25)
                        {
                            addFruitBox(column, row);
                        }

                        if (level.getLevelMapItemAtLocation(column, row) == 26)
                        {
                            addIce(column, row, false);
                        }

                        if (level.getLevelMapItemAtLocation(column, row) == 28)
                        {
                            addIce(column, row, true);
                        }

                        if (level.getLevelMapItemAtLocation(column, row) >= 30 && level.getLevelMapItemAtLocation(column, row) < 40)
                        {
                            addPuzzle(column, row, level.getLevelMapItemAtLocation(column, row) - 30);
                        }

                        //Add Fan + Switch
                        if(level.getLevelMapItemAtLocation(column, row) == 41 || level.getLevelMapItemAtLocation(column, row) == 43)
                        {
                            // Codes 41 and 43 place an active fan (43 is the angry one), and code
                            // 42 places a switch and starts the looping fan sound. All three are
                            // registered as the cell's grid object.
                            if (fanPrefab == null)
                            {
                                fanPrefab = Resources.Load("Sprites/Fan") as GameObject;
                            }

                            GameObject fan = Instantiate(fanPrefab, new Vector3(column, row, 1f), Quaternion.identity);
                            Fan fanComponent = fan.GetComponent<Fan>();
                            fanComponent.column = column;
                            fanComponent.row = row;
                            fanComponent.Active = true;
                            if(level.getLevelMapItemAtLocation(column, row) == 43)
                            {
                                fanComponent.Angry = true;
                            }
                            else
                            {
                                fanComponent.Angry = false;
                            }
                            level.setGameObjectLocation(column, row, fan);
                        }
                        else if (level.getLevelMapItemAtLocation(column, row) == 42)
                        {
                            if (fanSwitchPrefab == null)
                            {
                                fanSwitchPrefab = Resources.Load("Sprites/FanSwitch") as GameObject;
                            }

                            GameObject fanSwitch = Instantiate(fanSwitchPrefab, new Vector3(column, row, 1f), Quaternion.identity);
                            FanSwitch fanSwitchComponent = fanSwitch.GetComponent<FanSwitch>();
                            fanSwitchComponent.column = column;
                            fanSwitchComponent.row = row;
                            fanSwitchComponent.Active = true;
                            level.setGameObjectLocation(column, row, fanSwitch);
                            PlayFanSound(true);
                        }
                        else if(level.getLevelMapItemAtLocation(column, row) == 50)
                        {
                            GameObject pumpkin = Instantiate(pumpkinPrefab, new Vector3(column, row, 1f), Quaternion.identity);
                            Pumpkin pumpkinComponent = pumpkin.GetComponent<Pumpkin>();
                            pumpkinComponent.column = column;
                            pumpkinComponent.row = row;
                            level.setGameObjectLocation(column, row, pumpkin);
                        }
                        else if (level.getLevelMapItemAtLocation(column, row) == 51)
                        {
                            if (AngryWallPrefab == null)
                            {
                                AngryWallPrefab = Resources.Load("Sprites/AngryWall") as GameObject;
                            }

                            GameObject angryWall = Instantiate(AngryWallPrefab, new Vector3(column, row, 1f), Quaternion.identity);
                            AngryWall angryWallComponent = angryWall.GetComponent<AngryWall>();
                            angryWallComponent.column = column;
                            angryWallComponent.row = row;
                            level.setGameObjectLocation(column, row, angryWall);
                        }
                        else if(level.getLevelMapItemAtLocation(column, row) == 54)
                        {
                            if (AngryStonePrefab == null)
                            {
                                AngryStonePrefab = Resources.Load("Sprites/AngryStone") as GameObject;
                            }

                            GameObject angryStone = Instantiate(AngryStonePrefab, new Vector3(column, row, 1f), Quaternion.identity);
                            AngryStone angryStoneComponent = angryStone.GetComponent<AngryStone>();
                            angryStoneComponent.column = column;
                            angryStoneComponent.row = row;
                            level.setGameObjectLocation(column, row, angryStone);
                        }
                        else if(level.getLevelMapItemAtLocation(column, row) == 52)
                        {
                            if (SpiderPrefab == null)
                            {
                                SpiderPrefab = Resources.Load("Sprites/Spider") as GameObject;
                            }

                            GameObject spider = Instantiate(SpiderPrefab, new Vector3(column, row, 1f), Quaternion.identity);
                            Spider spiderComponent = spider.GetComponent<Spider>();
                            spiderComponent.column = column;
                            spiderComponent.row = row;
                            level.setGameObjectLocation(column, row, spider);
                        }
                        else if (level.getLevelMapItemAtLocation(column, row) == 55)
                        {
                            if (RedSpiderPrefab == null)
                            {
                                RedSpiderPrefab = Resources.Load("Sprites/RedSpider") as GameObject;
                            }

                            GameObject spider = Instantiate(RedSpiderPrefab, new Vector3(column, row, 1f), Quaternion.identity);
                            Spider spiderComponent = spider.GetComponent<Spider>();
                            spiderComponent.column = column;
                            spiderComponent.row = row;
                            spiderComponent.RedBackSpider = true;
                            level.setGameObjectLocation(column, row, spider);
                        }
                        else if (level.getLevelMapItemAtLocation(column, row) == 56 || level.getLevelMapItemAtLocation(column, row) == 57)
                        {
                            if (TarantulaPrefab == null)
                            {
                                TarantulaPrefab = Resources.Load("Sprites/Tarantula") as GameObject;
                            }

                            // Code 56 places a registered tarantula. Code 57 sets it running,
                            // empties the cell and leaves it out of the grid.
                            GameObject spider = Instantiate(TarantulaPrefab, new Vector3(column, row, 0.6f), Quaternion.identity);
                            Tarantula spiderComponent = spider.GetComponent<Tarantula>();
                            spiderComponent.column = column;
                            spiderComponent.row = row;
                            if (level.getLevelMapItemAtLocation(column, row) == 57)
                            {
                                spiderComponent.Running = true;
                                level.setLevelMapItemAtLocation(column, row, (int)Tile.TileType.empty);
                            }
                            else
                            {
                                level.setGameObjectLocation(column, row, spider);
                            }
                        }
                        else if(level.getLevelMapItemAtLocation(column, row) == 53)
                        {
                            // Code 53 and codes 58 to 71 are built by AddSprite, which registers
                            // or clears the cell itself.
                            AddSprite("Web", column, row);
                        }
                        else if (level.getLevelMapItemAtLocation(column, row) == 58)
                        {
                            AddSprite("Ghost", column, row);
                        }
                        else if (ItemCode == 61)
                        {
                            AddSprite("BlackGhost", column, row);
                        }
                        else if (ItemCode == 62)
                        {
                            AddSprite("AngryBlackGhost", column, row);
                        }
                        else if (ItemCode == 59)
                        {
                            AddSprite("Witch", column, row);
                        }
                        else if (ItemCode == 60)
                        {
                            AddSprite("AngryWitch", column, row);
                        }
                        else if (ItemCode == 63)
                        {
                            AddSprite("Clam", column, row);
                        }
                        else if (ItemCode == 64)
                        {
                            AddSprite("SeaShell", column, row);
                        }
                        else if (ItemCode == 65)
                        {
                            AddSprite("Coral", column, row);
                        }
                        else if (ItemCode == 66)
                        {
                            AddSprite("StarFish", column, row);
                        }
                        else if (ItemCode == 67)
                        {
                            AddSprite("SeaHorse", column, row);
                        }
                        else if (ItemCode == 68)
                        {
                            AddSprite("MysteryCrate", column, row);
                        }
                        else if (ItemCode == 69)
                        {
                            AddSprite("Crab", column, row);
                        }
                        else if (ItemCode == 70)
                        {
                            AddSprite("PuffFish", column, row);
                        }
                        else if (ItemCode == 71)
                        {
                            AddSprite("PuffFishBig", column, row);
                        }
                    }
                }
            }
        }

        // Boosts that found no eligible cell go back into the ruby count, which is saved at once.
        LevelFactory.RubyCount += BoostCount;
        BoostCount = 0;
        LevelFactory.SaveData();

        hintCounter = 0f;

        // Waits a quarter second so the reward ruby appears after the board has filled.
        if (AddVideoAdRuby)
        {
            yield return new WaitForSeconds(0.25f);
            AddVideoAdRuby = false;
            Fruit randomFruit = level.getRandomFruit(true, true);
            randomFruit.powerUp = 3;
            SoundManager.current.PlayRubyCreateSound();
        }

        // A pause pressed while spawning, which the header allows, is kept instead of being
        // overwritten by Ready.
        if (GameStatus != GameStatusList.Paused)
        {
            GameStatus = GameStatusList.Ready;
        }

        allowMove = true;
        isSpawning = false;

        // In test mode the first hint is played at once instead of waiting for the idle timer.
        if (testMode) { showHint(); }
        yield return null;
    }

    /// <summary>
    /// Places a named special item at (col, row), keeping both the level grid and its map code up
    /// to date. Names not listed do nothing. childStart only affects "PuffFish".
    /// </summary>
    public void AddSprite(string spriteName, int col, int row, bool childStart = false)
    {
        GameObject spriteObject = null;

        switch (spriteName)
        {
            // Juice, Jug and Ruby take a pooled fruit of a random colour, give it powerUp 1, 2 or
            // 3, snap it to the cell and mark the cell empty.
            case "Juice":
                Fruit juice = PoolManager.getInstance().getFruit(fruits[Random.Range(0, level.getFruitCount())].tag);
                juice.column = col;
                juice.row = row;
                juice.powerUp = 1;
                juice.Align();
                juice.gameObject.SetActive(true);
                level.setFruitLocation(col, row, juice);
                level.setLevelMapItemAtLocation(col, row, (int)Tile.TileType.empty);
                break;
            case "Jug":
                Fruit jug = PoolManager.getInstance().getFruit(fruits[Random.Range(0, level.getFruitCount())].tag);
                jug.column = col;
                jug.row = row;
                jug.powerUp = 2;
                jug.Align();
                jug.gameObject.SetActive(true);
                level.setFruitLocation(col, row, jug);
                level.setLevelMapItemAtLocation(col, row, (int)Tile.TileType.empty);
                break;
            case "Ruby":
                Fruit ruby = PoolManager.getInstance().getFruit(fruits[Random.Range(0, level.getFruitCount())].tag);
                ruby.column = col;
                ruby.row = row;
                ruby.powerUp = 3;
                ruby.Align();
                ruby.gameObject.SetActive(true);
                level.setFruitLocation(col, row, ruby);
                level.setLevelMapItemAtLocation(col, row, (int)Tile.TileType.empty);
                break;
            // Ghosts, black ghosts, witches and sea horses sit in front of the fruits (z 0.4 to
            // 0.6). They are not registered as grid objects and their cell is marked empty, since
            // they move over the board.
            case "Ghost":
                if (GhostPrefab == null)
                {
                    GhostPrefab = Resources.Load("Sprites/Ghost") as GameObject;
                }

                spriteObject = Instantiate(GhostPrefab, new Vector3(col, row, 0.6f), Quaternion.identity);
                Ghost GhostScript = spriteObject.GetComponent<Ghost>();
                GhostScript.column = col;
                GhostScript.row = row;
                level.setLevelMapItemAtLocation(col, row, (int)Tile.TileType.empty);
                break;
            case "BlackGhost":
                if (BlackGhostPrefab == null)
                {
                    BlackGhostPrefab = Resources.Load("Sprites/BlackGhost") as GameObject;
                }

                spriteObject = Instantiate(BlackGhostPrefab, new Vector3(col, row, 0.4f), Quaternion.identity);
                BlackGhost BlackGhostScript = spriteObject.GetComponent<BlackGhost>();
                BlackGhostScript.column = col;
                BlackGhostScript.row = row;
                level.setLevelMapItemAtLocation(col, row, (int)Tile.TileType.empty);
                break;
            case "AngryBlackGhost":
                if (BlackGhostPrefab == null)
                {
                    BlackGhostPrefab = Resources.Load("Sprites/BlackGhost") as GameObject;
                }

                spriteObject = Instantiate(BlackGhostPrefab, new Vector3(col, row, 0.4f), Quaternion.identity);
                BlackGhost AngryBlackGhostScript = spriteObject.GetComponent<BlackGhost>();
                AngryBlackGhostScript.column = col;
                AngryBlackGhostScript.row = row;
                AngryBlackGhostScript.DropGhost = true;
                level.setLevelMapItemAtLocation(col, row, (int)Tile.TileType.empty);
                break;
            // Webs, clams, sea shells, corals, starfish and mystery crates become the cell's grid
            // object and write their own map code (53 and 63 to 68) back, so the cell keeps its
            // type after this call.
            case "Web":
                spriteObject = Instantiate(WebPrefab, new Vector3(col, row, 0.65f), Quaternion.identity);
                Web webScript = spriteObject.GetComponent<Web>();
                webScript.column = col;
                webScript.row = row;
                level.setGameObjectLocation(col, row, spriteObject);
                level.setLevelMapItemAtLocation(col, row, 53);
                break;
            case "Witch":
                if (WitchPrefab == null)
                {
                    WitchPrefab = Resources.Load("Sprites/Witch") as GameObject;
                }

                spriteObject = Instantiate(WitchPrefab, new Vector3(col, row, 0.5f), Quaternion.identity);
                Witch WitchScript = spriteObject.GetComponent<Witch>();
                WitchScript.column = col;
                WitchScript.row = row;
                WitchScript.IsAngry = false;
                level.setLevelMapItemAtLocation(col, row, (int)Tile.TileType.empty);
                break;
            case "AngryWitch":
                if (WitchPrefab == null)
                {
                    WitchPrefab = Resources.Load("Sprites/Witch") as GameObject;
                }

                spriteObject = Instantiate(WitchPrefab, new Vector3(col, row, 0.5f), Quaternion.identity);
                Witch AngryWitchScript = spriteObject.GetComponent<Witch>();
                AngryWitchScript.column = col;
                AngryWitchScript.row = row;
                AngryWitchScript.IsAngry = true;
                level.setLevelMapItemAtLocation(col, row, (int)Tile.TileType.empty);
                break;
            case "Clam":
                if (ClamPrefab == null)
                {
                    ClamPrefab = Resources.Load("Sprites/Clam") as GameObject;
                }

                spriteObject = Instantiate(ClamPrefab, new Vector3(col, row, 1f), Quaternion.identity);
                Clam ClamScript = spriteObject.GetComponent<Clam>();
                ClamScript.column = col;
                ClamScript.row = row;
                level.setGameObjectLocation(col, row, spriteObject);
                level.setLevelMapItemAtLocation(col, row, 63);
                break;
            case "SeaShell":
                if (SeaShellPrefab == null)
                {
                    SeaShellPrefab = Resources.Load("Sprites/SeaShell") as GameObject;
                }

                spriteObject = Instantiate(SeaShellPrefab, new Vector3(col, row, 1f), Quaternion.identity);
                SeaShell SeaShellScript = spriteObject.GetComponent<SeaShell>();
                SeaShellScript.column = col;
                SeaShellScript.row = row;
                level.setGameObjectLocation(col, row, spriteObject);
                level.setLevelMapItemAtLocation(col, row, 64);
                break;
            case "Coral":
                if (CoralPrefab == null)
                {
                    CoralPrefab = Resources.Load("Sprites/Coral") as GameObject;
                }

                spriteObject = Instantiate(CoralPrefab, new Vector3(col, row, 1f), Quaternion.identity);
                Coral CoralScript = spriteObject.GetComponent<Coral>();
                CoralScript.column = col;
                CoralScript.row = row;
                level.setGameObjectLocation(col, row, spriteObject);
                level.setLevelMapItemAtLocation(col, row, 65);
                break;
            case "StarFish":
                if (StarFishPrefab == null)
                {
                    StarFishPrefab = Resources.Load("Sprites/StarFish") as GameObject;
                }

                spriteObject = Instantiate(StarFishPrefab, new Vector3(col, row, 0.6f), Quaternion.identity);
                StarFish StarFishScript = spriteObject.GetComponent<StarFish>();
                StarFishScript.column = col;
                StarFishScript.row = row;
                level.setGameObjectLocation(col, row, spriteObject);
                level.setLevelMapItemAtLocation(col, row, 66);
                break;
            case "SeaHorse":
                if (SeaHorsePrefab == null)
                {
                    SeaHorsePrefab = Resources.Load("Sprites/SeaHorse") as GameObject;
                }

                spriteObject = Instantiate(SeaHorsePrefab, new Vector3(col, row, 0.6f), Quaternion.identity);
                SeaHorse SeaHorseScript = spriteObject.GetComponent<SeaHorse>();
                SeaHorseScript.column = col;
                SeaHorseScript.row = row;
                level.setLevelMapItemAtLocation(col, row, (int)Tile.TileType.empty);
                break;
            case "MysteryCrate":
                if (MysteryCratePrefab == null)
                {
                    MysteryCratePrefab = Resources.Load("Sprites/MysteryCrate") as GameObject;
                }

                spriteObject = Instantiate(MysteryCratePrefab, new Vector3(col, row, 1f), Quaternion.identity);
                MysteryCrate MysteryCrateScript = spriteObject.GetComponent<MysteryCrate>();
                MysteryCrateScript.column = col;
                MysteryCrateScript.row = row;
                level.setGameObjectLocation(col, row, spriteObject);
                level.setLevelMapItemAtLocation(col, row, 68);
                break;
            // Crabs and puffers are registered as grid objects but their cell code is set to
            // empty. "PuffFishBig" is the same prefab with BigFish set.
            case "Crab":
                if (CrabPrefab == null)
                {
                    CrabPrefab = Resources.Load("Sprites/Crab") as GameObject;
                }

                spriteObject = Instantiate(CrabPrefab, new Vector3(col, row, 0.6f), Quaternion.identity);
                Crab CrabScript = spriteObject.GetComponent<Crab>();
                CrabScript.column = col;
                CrabScript.row = row;
                level.setGameObjectLocation(col, row, spriteObject);
                level.setLevelMapItemAtLocation(col, row, (int)Tile.TileType.empty);
                break;
            case "PuffFish":
                if (PuffFishPrefab == null)
                {
                    PuffFishPrefab = Resources.Load("Sprites/PuffFish") as GameObject;
                }

                spriteObject = Instantiate(PuffFishPrefab, new Vector3(col, row, 0.59f), Quaternion.identity);
                PuffFish PuffFishScript = spriteObject.GetComponent<PuffFish>();
                PuffFishScript.column = col;
                PuffFishScript.row = row;
                if (childStart)
                {
                    PuffFishScript.ChildStart = true;
                }
                level.setGameObjectLocation(col, row, spriteObject);
                level.setLevelMapItemAtLocation(col, row, (int)Tile.TileType.empty);
                break;
            case "PuffFishBig":
                if (PuffFishPrefab == null)
                {
                    PuffFishPrefab = Resources.Load("Sprites/PuffFish") as GameObject;
                }

                spriteObject = Instantiate(PuffFishPrefab, new Vector3(col, row, 0.59f), Quaternion.identity);
                PuffFish BigPuffFishScript = spriteObject.GetComponent<PuffFish>();
                BigPuffFishScript.column = col;
                BigPuffFishScript.row = row;
                BigPuffFishScript.BigFish = true;
                level.setGameObjectLocation(col, row, spriteObject);
                level.setLevelMapItemAtLocation(col, row, (int)Tile.TileType.empty);
                break;
        }
    }

    /// <summary>
    /// Health is clamped to 1 to 3 and the map code is set to health + 9, so a requested health of
    /// 5 gives health-3 glass with code 12.
    /// </summary>
    void addGlass(int column, int row, int health)
    {
        if (GlassPrefab == null)
        {
            GlassPrefab = Resources.Load("Sprites/Glass") as GameObject;
        }

        GameObject glass = Instantiate(GlassPrefab, new Vector3(column, row, 0.9f), Quaternion.identity);
        Glass glassComponent = glass.GetComponent<Glass>();
        glassComponent.column = column;
        glassComponent.row = row;
        glassComponent.health = Mathf.Clamp(health, 1, 3);
        level.setGameObjectLocation(column, row, glass);
        level.setLevelMapItemAtLocation(column, row, Mathf.Clamp(health, 1, 3) + 9);
    }

    /// <summary>
    /// Health 1 to 4 selects crate, wall, chained wall or locked wall. The map code is set to
    /// health + 19, so walls occupy codes 20 to 23. Any other health leaves no prefab chosen.
    /// </summary>
    public void addBrick(int column, int row, int health)
    {
        GameObject PrefabToUse = null;
        switch (health)
        {
            case 1:
                if (CratePrefab == null)
                {
                    CratePrefab = Resources.Load("Sprites/Crate") as GameObject;
                }
                PrefabToUse = CratePrefab;
                break;
            case 2:
                if (WallPrefab == null)
                {
                    WallPrefab = Resources.Load("Sprites/Wall") as GameObject;
                }
                PrefabToUse = WallPrefab;
                break;
            case 3:
                if (ChainedWallPrefab == null)
                {
                    ChainedWallPrefab = Resources.Load("Sprites/ChainedWall") as GameObject;
                }
                PrefabToUse = ChainedWallPrefab;
                break;
            case 4:
                if (LockedWallPrefab == null)
                {
                    LockedWallPrefab = Resources.Load("Sprites/LockedWall") as GameObject;
                }
                PrefabToUse = LockedWallPrefab;
                break;
        }

        GameObject brick = Instantiate(PrefabToUse, new Vector3(column, row, 0.9f), Quaternion.identity);
        Brick brickComponent = brick.GetComponent<Brick>();
        brickComponent.column = column;
        brickComponent.row = row;
        brickComponent.health = health;
        level.setGameObjectLocation(column, row, brick);
        level.setLevelMapItemAtLocation(column, row, health + 19);
    }

    /// <summary>
    /// The box colour is random among the first getFruitCount() indexes, but only 0 to 5 have a
    /// prefab. A higher roll places no box and leaves the map unchanged.
    /// </summary>
    void addFruitBox(int column, int row)
    {
        GameObject PrefabToUse = null;
        int rand = Random.Range(0, level.getFruitCount());
        switch (rand)
        {
            case 0:
                if (BlueBoxPrefab == null)
                {
                    BlueBoxPrefab = Resources.Load("Sprites/BlueBox") as GameObject;
                }
                PrefabToUse = BlueBoxPrefab;
                break;
            case 1:
                if (GreenBoxPrefab == null)
                {
                    GreenBoxPrefab = Resources.Load("Sprites/GreenBox") as GameObject;
                }
                PrefabToUse = GreenBoxPrefab;
                break;
            case 2:
                if (RedBoxPrefab == null)
                {
                    RedBoxPrefab = Resources.Load("Sprites/RedBox") as GameObject;
                }
                PrefabToUse = RedBoxPrefab;
                break;
            case 3:
                if (OrangeBoxPrefab == null)
                {
                    OrangeBoxPrefab = Resources.Load("Sprites/OrangeBox") as GameObject;
                }
                PrefabToUse = OrangeBoxPrefab;
                break;
            case 4:
                if (WhiteBoxPrefab == null)
                {
                    WhiteBoxPrefab = Resources.Load("Sprites/WhiteBox") as GameObject;
                }
                PrefabToUse = WhiteBoxPrefab;
                break;
            case 5:
                if (YellowBoxPrefab == null)
                {
                    YellowBoxPrefab = Resources.Load("Sprites/YellowBox") as GameObject;
                }
                PrefabToUse = YellowBoxPrefab;
                break;
        }

        if (PrefabToUse != null)
        {
            GameObject brick = Instantiate(PrefabToUse, new Vector3(column, row, 0.9f), Quaternion.identity);
            Brick brickComponent = brick.GetComponent<Brick>();
            brickComponent.column = column;
            brickComponent.row = row;
            brickComponent.health = 1;
            level.setGameObjectLocation(column, row, brick);
            level.setLevelMapItemAtLocation(column, row, 25);
        }
    }

    /// <summary>
    /// Both plain and angry ice write code 26 back, so after spawn an angry cell no longer reads 28
    /// in the map.
    /// </summary>
    void addIce(int column, int row, bool angry)
    {
        if (IcePrefab == null)
        {
            IcePrefab = Resources.Load("Sprites/IceCube") as GameObject;
        }

        GameObject ice = Instantiate(IcePrefab, new Vector3(column, row, 0.9f), Quaternion.identity);
        IceCube iceComponent = ice.GetComponent<IceCube>();
        iceComponent.column = column;
        iceComponent.row = row;
        iceComponent.angry = angry;
        level.setGameObjectLocation(column, row, ice);
        level.setLevelMapItemAtLocation(column, row, 26);
    }

    /// <summary>
    /// Loads the puzzle prefab on every call and leaves the map code as it is, unlike the other add
    /// methods.
    /// </summary>
    void addPuzzle(int column, int row, int index)
    {
        GameObject puzzle = Instantiate(Resources.Load("Sprites/Puzzle") as GameObject, new Vector3(column, row, 1f), Quaternion.identity);
        Puzzle puzzleComponent = puzzle.GetComponent<Puzzle>();
        puzzleComponent.index = index;
        puzzleComponent.column = column;
        puzzleComponent.row = row;
        level.setGameObjectLocation(column, row, puzzle);
    }

    /// <summary>
    /// With false this tears down the whole board: every fruit goes back to the pool, and effects,
    /// glass, ice, bricks, puzzles, fish, backgrounds and all grid objects are destroyed. With true
    /// (reshuffle) only plain fruits are pooled (no cherry, vegetable, bomb, locked or powered
    /// fruit) and only effects are destroyed.
    /// </summary>
    public void RemoveItems(bool NoMoreMoves)
    {
        List<Fruit> fruits = level.GetAllFruits();
        for (int i = 0; i < fruits.Count; i++)
        {
            if (!NoMoreMoves || (!fruits[i].isCherry() && !fruits[i].IsVegetable && !fruits[i].isBomb() && !fruits[i].isLocked() && fruits[i].powerUp <= 0))
            {
                // The grid slot is cleared before the fruit is pooled, so the level never points
                // at a recycled fruit.
                level.setFruitLocation(fruits[i].column, fruits[i].row, null);
                PoolManager.getInstance().cacheFruit(fruits[i]);
            }
        }

        GameObject[] effects = GameObject.FindGameObjectsWithTag("Effect");
        for (int i = 0; i < effects.Length; i++)
        {
            Destroy(effects[i]);
        }

        if (!NoMoreMoves)
        {
            GameObject[] glasses = GameObject.FindGameObjectsWithTag("glass");
            for (int i = 0; i < glasses.Length; i++)
            {
                Destroy(glasses[i]);
            }

            GameObject[] ices = GameObject.FindGameObjectsWithTag("ice");
            for (int i = 0; i < ices.Length; i++)
            {
                Destroy(ices[i]);
            }

            GameObject[] bricks = GameObject.FindGameObjectsWithTag("brick");
            for (int i = 0; i < bricks.Length; i++)
            {
                Destroy(bricks[i]);
            }

            GameObject[] puzzles = GameObject.FindGameObjectsWithTag("puzzle");
            for (int i = 0; i < puzzles.Length; i++)
            {
                Destroy(puzzles[i]);
            }

            GameObject[] fishes = GameObject.FindGameObjectsWithTag("fish");
            for (int i = 0; i < fishes.Length; i++)
            {
                Destroy(fishes[i]);
            }

            GameObject[] cellBackgrounds = GameObject.FindGameObjectsWithTag("cellBackground");
            for (int i = 0; i < cellBackgrounds.Length; i++)
            {
                Destroy(cellBackgrounds[i]);
            }

            // Grid objects include the fans, spiders, webs, sea items and other obstacles from
            // spawn that carry none of the tags above.
            for (int i = 0; i < level.GetColumns(); i++)
            {
                for (int k = 0; k < level.GetRows(); k++)
                {
                    GameObject ObjectToDestroy = level.getGameObjectAtLocation(i, k);
                    if (ObjectToDestroy)
                    {
                        Destroy(ObjectToDestroy);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs one swap attempt and always ends by clearing isSwapping unless it is stopped. Fruits
    /// must be adjacent by Level.getNeighborFruits. Rubies and jug pairs trigger at once, and
    /// ordinary pairs swap visually, then stay or return depending on findBestMatch.
    /// </summary>
    IEnumerator swapFruit(Fruit target, Fruit destination)
    {
        DeselectAll();
        if (target && destination && !target.isDestroyed() && !destination.isDestroyed())
        {
            // Each player move starts a new combo chain at 0.
            level.setComboHits(0);
            selectedFruit = null;
            target.SetSelected(false);
            destination.SetSelected(false);
            bool isNeighbor = false;

            List<Fruit> neighbors = level.getNeighborFruits(target.column, target.row, false);
            for(int i = 0; i < neighbors.Count; i++)
            {
                if(neighbors[i].column == destination.column && neighbors[i].row == destination.row)
                {
                    isNeighbor = true;
                }
            }

            if (isNeighbor)
            {
                // A ruby hits its partner with a score of 20 and costs one move. If the partner is
                // a vegetable nothing happens and no move is spent.
                if (target.tag == "ruby" || destination.tag == "ruby")
                {
                    if (target.tag == "ruby" && !destination.IsVegetable)
                    {
                        target.HitFruit(destination, 20);
                        level.setMoves(level.getMoves() - 1);
                    }
                    else if(destination.tag == "ruby" && !target.IsVegetable)
                    {
                        destination.HitFruit(target, 20);
                        level.setMoves(level.getMoves() - 1);
                    }
                    yield return null;
                }
                else if (target.powerUp == 2 && destination.powerUp == 2)
                {
                    // Two jugs (powerUp 2) combine through HitFruit with a score of 30. This
                    // branch does not take a move here.
                    target.HitFruit(destination, 30);
                }
                else
                {
                    // The logical positions are swapped first. SwapMode lets the fruits travel to
                    // their new cells, and the loop waits frame by frame until target's transform
                    // sits exactly on its new column and row, or target is destroyed.
                    int tmpColumn = target.column;
                    int tmpRow = target.row;

                    target.column = destination.column;
                    target.row = destination.row;

                    destination.column = tmpColumn;
                    destination.row = tmpRow;

                    target.SwapMode = destination.SwapMode = true;
                    if (target.gameObject)
                    {
                        bool shouldWait = true;
                        while (shouldWait)
                        {
                            if (target.isDestroyed())
                            {
                                shouldWait = false;
                            }
                            else
                            {
                                if(target.column == target.transform.position.x && target.row == target.transform.position.y)
                                {
                                    shouldWait = false;
                                }
                                else
                                {
                                    yield return null;
                                }
                            }
                        }
                    }
                    target.SwapMode = destination.SwapMode = false;

                    // The grid is updated only after the move has finished, so findBestMatch sees
                    // the swapped layout.
                    level.setFruitLocation(target.column, target.row, target);
                    level.setFruitLocation(destination.column, destination.row, destination);
                    List<List<MatchPoint>> matches = level.findBestMatch();

                    // With no match the coordinates and grid slots are restored, a no-match sound
                    // plays, and the loop polls every 0.05 s until target is back, inactive or
                    // destroyed.
                    if (matches.Count == 0)
                    {
                        destination.column = target.column;
                        destination.row = target.row;

                        target.column = tmpColumn;
                        target.row = tmpRow;

                        level.setFruitLocation(target.column, target.row, target);
                        level.setFruitLocation(destination.column, destination.row, destination);

                        SoundManager.current.PlayNoMatchSound();

                        target.SwapMode = destination.SwapMode = true;

                        if (target)
                        {
                            bool shouldWait = true;
                            while (shouldWait)
                            {
                                if(!target.gameObject.activeSelf || target.isDestroyed())
                                {
                                    shouldWait = false;
                                }
                                else if (target.column == target.transform.position.x &&
                                    target.row == target.transform.position.y)
                                {
                                    shouldWait = false;
                                }

                                yield return new WaitForSeconds(0.05f);
                            }
                        }
                        target.SwapMode = destination.SwapMode = false;
                    }
                    else
                    {
                        // On a match both fruits are marked unlanded so the board is not settled
                        // while the cascade resolves. One move is spent, then findMatches clears
                        // the matches.
                        target.isLanded = false;
                        destination.isLanded = false;

                        level.setMoves(level.getMoves() - 1);
                        findMatches();
                    }
                }
            }
        }

        isSwapping = false;
        yield return null;
    }

    /// <summary>
    /// Loads the current level on first use if LoadLevel has not set one yet, so OnGUI and Update
    /// can call this before the level exists.
    /// </summary>
    public Level getLevel()
    {
        if (level == null)
        {
            level = LevelFactory.loadLevel(LevelFactory.CurrentLevel);
        }
        return level;
    }

    /// <summary>
    /// Sets the status before RemoveItems so Ready-only logic stops first. Outside test mode the
    /// header is hidden and the MissionFailed screen is opened.
    /// </summary>
    void OutOfMoves()
    {
        GameStatus = GameStatusList.OutOfMoves;
        RemoveItems(false);

        if (testMode)
        {
            Retry();
        }
        else
        {
            showHeader = false;
            GameStatus = GameStatusList.OutOfMoves;
            RemoveItems(false);
            Instantiate(Resources.Load("Prefabs/MissionFailed") as GameObject, transform.position, Quaternion.identity);
        }
    }

    public void CheckGameOver()
    {
        // Game over needs few free cells, no available hint and a Ready board. The free-cell
        // threshold is 6 plus 2 per fish, so 2 fish give 10.
        if (level.GetFreeSlots() <= 6 + (level.GetFishCount() * 2) && level.getHint().Count == 0 && GameStatus == GameStatusList.Ready)
        {
            GameOver();
        }
    }

    public void GameOver()
    {
        GameStatus = GameStatusList.Failed;
        RemoveItems(false);

        if (testMode)
        {
            Retry();
        }
        else
        {
            showHeader = false;
            GameStatus = GameStatusList.Failed;
            RemoveItems(false);
            Instantiate(Resources.Load("Prefabs/MissionFailed") as GameObject, transform.position, Quaternion.identity);
        }
    }

    public void TimeUp()
    {
        GameStatus = GameStatusList.TimeUp;
        // allowMove is cleared as well as the status, so Update's timer branch and the header
        // buttons stop at once.
        allowMove = false;
        RemoveItems(false);

        if (testMode)
        {
            Retry();
        }
        else
        {
            showHeader = false;
            GameStatus = GameStatusList.TimeUp;
            RemoveItems(false);
            Instantiate(Resources.Load("Prefabs/MissionFailed") as GameObject, transform.position, Quaternion.identity);
        }
    }

    /// <summary>
    /// Ending sequence: waits for the board to settle, plays the cleared sound and message 7,
    /// switches music, then sets off every remaining special one by one before the completion
    /// screen.
    /// </summary>
    public IEnumerator LevelCompleted()
    {
        DeselectAll();
        guiMessages.Clear();

        while (!level.AllFruitsLanded())
        {
            yield return new WaitForSeconds(0.2f);
        }

        guiMessages.Clear();
        PlaySound(Resources.Load("Sounds/LevelCleared") as AudioClip, 0.4f);
        ShowGuiMessage(7);
        yield return new WaitForSeconds(2f);

        GetComponent<AudioSource>().Stop();
        PlayMusic(Resources.Load("Sounds/LevelComplete") as AudioClip);
        allowMove = false;

        // Gives back the life that LoadLevel took, so a completed level costs none.
        LevelFactory.lives++;

        bool SpecialsExist = true;
        // The plain fruit is chosen once and used as the partner for every special's HitFruit
        // call.
        Fruit plainFruit = level.getFirstItem(false);
        // Each pass fires the first remaining special with a score of 10 and waits 0.5 s. The loop
        // ends when none remain and the board is still settled 0.1 s after it first looked
        // settled, so specials landing late are not missed.
        while (SpecialsExist)
        {
            Fruit item = level.getFirstItem(true);
            if (item)
            {
                item.HitFruit(plainFruit, 10);
                yield return new WaitForSeconds(0.5f);
            }
            else
            {
                if (level.AllFruitsLanded())
                {
                    yield return new WaitForSeconds(0.1f);
                    if (level.AllFruitsLanded())
                    {
                        SpecialsExist = false;
                    }
                }
            }
            yield return new WaitForSeconds(0.5f);
        }

        if (testMode)
        {
            if (!RepeatTest)
            {
                Retry();
            }
            else
            {
                // Test-mode repeat moves on to the next level before reloading the scene.
                LevelFactory.CurrentLevel = level.getLevel() + 1;
                Retry();
            }
        }
        else
        {
            showHeader = false;
            GameStatus = GameStatusList.Completed;
            RemoveItems(false);
            Instantiate(Resources.Load("Prefabs/LevelComplete") as GameObject, transform.position, Quaternion.identity);
        }

        yield return null;
    }

    /// <summary>
    /// Pausing opens the Pause prefab. Unpausing just sets Ready and relies on that prefab for its
    /// own teardown.
    /// </summary>
    public void PauseGame(bool isPaused)
    {
        if (isPaused)
        {
            GameStatus = GameStatusList.Paused;
            Instantiate(Resources.Load("Prefabs/Pause") as GameObject, transform.position, Quaternion.identity);
        }
        else
        {
            GameStatus = GameStatusList.Ready;
        }
    }

    /// <summary>
    /// Reloading the active scene restarts everything, including this manager and its level.
    /// </summary>
    public void Retry()
    {
        StopAllCoroutines();
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void OnPauseRetry()
    {
        showHeader = false;
        StopAllCoroutines();
        // The board is cleared and the header hidden before the scene reload starts, so the old
        // board does not show during the change.
        RemoveItems(false);
        StartCoroutine(_OnPauseRetry());
    }

    IEnumerator _OnPauseRetry()
    {
        // Tells the current ad rotator, if there is one, to skip interstitials, then reloads the
        // scene.
        if (Elreno.Adrotator.MyAdRotator.current != null)
        {
            Elreno.Adrotator.MyAdRotator.current.ShowInterstitials(false);
        }
        Retry();
        yield return null;
    }

    /// <summary>
    /// With no possible move on a Ready board this sets Init, shows message 8 and starts a
    /// reshuffle spawn, which sets Ready again when it ends. Otherwise it highlights the hinted
    /// fruits and, in test mode, swaps the first two while moves remain or there is no move limit.
    /// </summary>
    void showHint()
    {
        DeselectAll();
        List<Fruit> hint = level.getHint();
        if (hint.Count == 0)
        {
            if (GameStatus == GameStatusList.Ready)
            {
                GameStatus = GameStatusList.Init;
                guiMessages.Clear();
                ShowGuiMessage(8);

                StartCoroutine(spawn(true));
            }
        }
        else
        {
            if (!isSwapping && allowMove)
            {
                if (testMode && (level.getMoves() > 0 || level.getMaxMoves() < 0) && level.AllFruitsLanded())
                {
                    isSwapping = true;
                    StartCoroutine(swapFruit(hint[0], hint[1]));
                }

                // A two-fruit hint highlights both. A four-fruit hint highlights indexes 0, 2 and
                // 3.
                if (hint.Count == 2)
                {
                    hint[0].ShowHint();
                    hint[1].ShowHint();
                }

                if (hint.Count == 4)
                {
                    hint[0].ShowHint();
                    hint[2].ShowHint();
                    hint[3].ShowHint();
                }
                hintCounter = 0;
            }
        }
    }

	/// <summary>
	/// Runs only in Ready. Each column the level allows to receive a fruit, and whose fruits have
	/// landed, gets one new fruit per call.
	/// </summary>
	public void dropFruits() {
		if (GameStatus != GameStatusList.Ready)
			return;

		for (int column = 0; column < level.GetColumns(); column++) {
			if (level.AllowDropFruit(column) && level.isColumnLanded(column)) {
				dropFruit(column);
			}
		}
	}

	public void onColumnLand(int columnNumber) {
        // The land sound plays only once the whole board has settled, not for every column.
        if(level.AllFruitsLanded())
        {
            SoundManager.current.PlayFruitLandSound();
        }
        dropFruits();
	}

	/// <summary>
	/// Called when a fruit settles. It resets the idle timer, clears matches only once the whole
	/// board is still, then refills.
	/// </summary>
	public void onFruitReady() {
        hintCounter = 0;
		if (level.AllFruitsLanded() && GameStatus == GameStatusList.Ready) {
			findMatches ();
		}
		dropFruits ();
	}

	/// <summary>
	/// Draws a juice blast as two pooled beams from the fruit to the board edges, vertical or
	/// horizontal. If the pool cannot supply both effects, only the sound plays.
	/// </summary>
	public void OnJuiceExplode(Fruit fruit, bool vertical) {

        SoundManager.current.PlayJuiceExplodeSound();
        UVAnimation EffectUp = PoolManager.getInstance().getGlassExplosionEffect(fruit.tag);
        UVAnimation EffectDown = PoolManager.getInstance().getGlassExplosionEffect(fruit.tag);
		
        if(!EffectUp || !EffectDown)
        {
            return;
        }

		float zPos = 0.65f;
		if (vertical) {
			if (fruit.row < (level.GetRows () - 1)) {
				// The upward beam runs from the fruit to half a cell past the top row. With 9 rows
				// and the fruit on row 3 it is 5.5 long and centred at 5.75. Its x scale is the
				// length, and xScaleFactor = length / 10 keeps the texture's animation frames in
				// proportion.
				float beamLength = level.GetRows () + 0.5f - (fruit.row + 1);
				EffectUp.transform.position = new Vector3 (fruit.column, fruit.row + beamLength / 2, zPos);
				EffectUp.transform.rotation = Quaternion.Euler (new Vector3 (0f, 0f, 90f));
				Vector3 s = EffectUp.transform.localScale;
				s.x = beamLength;
				EffectUp.transform.localScale = s;
				EffectUp.xScaleFactor = beamLength / 10;
                EffectUp.framesPerSecond = 18f;
                EffectUp.Play ();
			}

			if (fruit.row > 0) {
				// The downward beam is row + 0.5 long, so from row 3 it is 3.5 long and centred at
				// y = 1.5. It is only drawn when the fruit is above row 0.
				float beamLength = fruit.row + 0.5f;
				EffectDown.transform.position = new Vector3 (fruit.column, (fruit.row - 1) / 2f + 0.5f, zPos);
				EffectDown.transform.rotation = Quaternion.Euler (new Vector3 (0f, 0f, -90f));
				Vector3 s = EffectDown.transform.localScale;
				s.x = beamLength;
				EffectDown.transform.localScale = s;
				EffectDown.xScaleFactor = beamLength / 10;
                EffectDown.framesPerSecond = 18f;
                EffectDown.Play ();
			}
		} else {
			if (fruit.column < (level.GetColumns () - 1)) {
				// The horizontal case mirrors the vertical one. With 9 columns and the fruit in
				// column 4 the right beam is 4.5 long and centred at x = 6.25, and the left beam
				// is turned 180 degrees.
				float beamLength = level.GetColumns () + 0.5f - (fruit.column + 1);
				EffectUp.transform.position = new Vector3 (fruit.column + beamLength / 2, fruit.row, zPos);
				EffectUp.transform.rotation = Quaternion.identity;
				Vector3 s = EffectUp.transform.localScale;
				s.x = beamLength;
				EffectUp.transform.localScale = s;
				EffectUp.xScaleFactor = beamLength / 10;
                EffectUp.framesPerSecond = 18f;
                EffectUp.Play ();
			}

			if (fruit.column > 0) {
				float beamLength = fruit.column + 0.5f;
				EffectDown.transform.position = new Vector3 ((fruit.column - 1) / 2f, fruit.row, zPos);
				EffectDown.transform.rotation = Quaternion.Euler (new Vector3 (0f, 0f, 180f));
				Vector3 s = EffectDown.transform.localScale;
				s.x = beamLength;
				EffectDown.transform.localScale = s;
				EffectDown.xScaleFactor = beamLength / 10;
                EffectDown.framesPerSecond = 18f;
                EffectDown.Play ();
			}
		}
	}

    public void OnWallHeal()
    {
        PlaySound(WallHealSound, 0.8f);
    }

    public void OnCoralSpread()
    {
        PlaySound(CoralSpreadSound, 0.6f);
    }

	/// <summary>
	/// Places a pooled jug blast on the fruit's cell. For a combo it is scaled to 6 on x and y for
	/// a larger area.
	/// </summary>
	public void OnJugExplode(Fruit fruit, bool combo) {
        SoundManager.current.PlayJugExplodeSound();
        UVAnimation Effect = PoolManager.getInstance().getJugExplosionEffect(fruit.tag);

        if(Effect)
        {
            Effect.gameObject.transform.position = new Vector3(fruit.column, fruit.row, 0.8f);
            Effect.Play();
            if (combo)
            {
                Vector3 v = Effect.gameObject.transform.localScale;
                v.x = v.y = 6f;
                Effect.gameObject.transform.localScale = v;
            }
        }
	}

    public void PlayUnlockSound()
    {
        PlaySound(UnlockSound, 1f);
    }

    /// <summary>
    /// Starts or stops the looping fan sound through PlayAudioSource.
    /// </summary>
    public void PlayFanSound(bool playing)
    {
        PlayAudioSource(FanSound, playing);
    }

    /// <summary>
    /// The ruby blast is a new instance of the effect prefab, not a pooled one.
    /// </summary>
    public void OnRubyExplode(Fruit fruit) {
        SoundManager.current.PlayRubyExplodeSound();
        Instantiate (RubyExplosionEffect, fruit.transform.position, Quaternion.identity);
	}	

	/// <summary>
	/// Draws one ruby beam between the ruby and a target fruit. Nothing is drawn if either is
	/// missing or destroyed.
	/// </summary>
	public void AddRubyBeam(Fruit ruby, Fruit fruit) {
        
        if (!fruit || !ruby)
        {
            return;
        }

		// Beam angle: for a target one column to the right the arctangent term gives about −90 and
		// adding 90 gives about 0, a horizontal beam. A target directly above gives 90. Negative
		// results are wrapped into 0 to 360.
		float deg = -Mathf.Atan2 ((fruit.column-ruby.column),(fruit.row-ruby.row)) * 180 / 3.14f;
		deg += 90;
        if (deg < 0)
        {
            deg += 360;
        }

		// Both branches give the midpoint of the two columns (and of the two rows below), so the
		// beam is centred between the two fruits.
		float x = (ruby.column - fruit.column) / 2f + fruit.column;
		if (fruit.column > ruby.column) {
			x = (fruit.column - ruby.column) / 2f + ruby.column;
		}

		float y = (ruby.row - fruit.row) / 2f + fruit.row;
		if (fruit.row < ruby.row) {
			y = (fruit.row - ruby.row) / 2f + ruby.row;
		}

		// The beam takes the target's tag and is stretched to the world distance between the two
		// fruits, with its texture scale set to distance / 10 to match.
		GameObject beam = Instantiate (RubyBeamEffect, new Vector3(x, y, 0.99f), Quaternion.Euler (new Vector3 (0f, 0f, deg)));
		beam.tag = fruit.tag;
        float dist = Vector3.Distance(ruby.transform.position, fruit.transform.position);
        Vector3 scale = beam.transform.localScale;
        scale.x = dist;
        beam.transform.localScale = scale;
        UVAnimation anim = beam.GetComponent<UVAnimation>();
        anim.xScaleFactor = dist/10f;
        anim.framesPerSecond = 30f;
    }

    /// <summary>
    /// Sets Failed directly without GameOver, so Ready-only input, refills and the win check stop.
    /// No failure screen is opened here.
    /// </summary>
    public void OnBombExplode()
    {
        PlaySound(BombExplosionSound, 1f);
        GameStatus = GameStatusList.Failed;
    }

    /// <summary>
    /// Each time-bonus fruit hit adds 5 seconds to the remaining time.
    /// </summary>
    public void OnTimeBonusHit(Fruit fruit)
    {
        PlaySound(TimeBonusSound, 1f);
        level.setTimeLimit(level.getTimeLimit() + 5f);
    }

    public void OnVegetableLand()
    {
        PlaySound(VegetableLandSound, 1f);
    }

    /// <summary>
    /// Marks the puzzle as solved, which the win check in Update requires. destroyAfterSolve also
    /// removes the puzzle pieces.
    /// </summary>
    public void OnPuzzleResolve(bool destroyAfterSolve)
    {
        level.SetPuzzleResolved(true);
        if (destroyAfterSolve)
        {
            level.removePuzzles();
            PlaySound(BrickSound, 1f);
        }
        else
        {
            PlaySound(Resources.Load("Sounds/PuzzleSolved") as AudioClip, 1f);
        }
    }

    public void OnIceCreate()
    {
        PlaySound(IceCreateSound, 0.5f);
    }

    public void OnIceCrash(bool angry)
    {
        PlaySound(IceBreakSound, 1f);
    }

    /// <summary>
    /// Clears the current matches and returns how many match groups were found. It also decides
    /// out-of-moves, reshuffles, which single special item this chain creates, the score per fruit
    /// and combo feedback.
    /// </summary>
    public int findMatches() {
        List<List<MatchPoint>> matches = level.findBestMatch();

        if (matches.Count == 0)
        {
            // With no match and no moves left on a limited level the game ends as out of moves.
            // Otherwise, if no move is possible at all, showHint starts a reshuffle.
            if (level.getMoves() <= 0 && level.getMaxMoves() >= 0 && allowMove)
            {
                OutOfMoves();
                return 0;
            }
            else
            {
                if (level.getHint().Count == 0)
                {
                    showHint();
                }
            }
        }

        // The points multiplier is the combo count capped at 10, plus the length of the first
        // match beyond 3, capped at 3. A combo of 2 with a five-fruit first match gives 4, so each
        // fruit is hit for (4 + 1) × 10 = 50.
        int hits = level.getComboHits();
        if(hits > 10)
        {
            hits = 10;
        }

        if (matches.Count > 0)
        {
            hits += Mathf.Clamp(matches[0].Count - 3, 0, 3);
        }

        // At most one special is created per call, and only while allowMove is set, so the
        // end-of-level cascade creates none.
        bool rubyCreated = false;
        for (int matchIndex = 0; matchIndex < matches.Count; matchIndex++) {
			for (int i = 0; i < matches[matchIndex].Count; i++) {
				MatchPoint matchPoint = matches[matchIndex][i];
				Fruit fruit = level.getFruitAtLocation (matchPoint.column, matchPoint.row);
				if (fruit) {
                    if (!rubyCreated)
                    {
                        // A ruby is made when the first or second match has 5 or more fruits. It
                        // always goes on the third fruit of the first match, unless that fruit is
                        // a bomb.
                        bool createRuby = false;
                        if(matches[0].Count >= 5)
                        {
                            createRuby = true;
                        }

                        if (matches.Count > 1 && matches[1].Count >= 5)
                        {
                            createRuby = true;
                        }

                        if (createRuby && allowMove && matchIndex == 0 && i == 2 && !fruit.isBomb()) {
                            if (achievements)
                            {
                                achievements.OnRubyCreate();
                            }
                            SoundManager.current.PlayRubyCreateSound();
                            fruit.powerUp = 3;
                            rubyCreated = true;
                            fruit.DoNotDestroy = true;
                        }
                        else if (matches.Count == 2 && allowMove && (i == 1) && (matchIndex == 0) && !fruit.isBomb() && !createRuby) {
							// Exactly two match groups (for example crossing lines) put a jug
							// bonus on the second fruit of the first match, if no ruby was due.
							if (achievements) {
								achievements.OnJugCreate();
							}
							SoundManager.current.PlayJugCreateSound ();
							fruit.BonusPowerUp = 2;
							rubyCreated = true;
						}
						else if (matches[0].Count == 4 && allowMove && (matchIndex == 0) && (i == 1) && !fruit.isBomb() && !createRuby) {
							// A first match of exactly 4 puts a juice bonus on the second fruit,
							// unless a ruby or jug already took this call's one special.
							if (achievements) {
								achievements.OnJuiceCreate ();
							}
							SoundManager.current.PlayJuiceCreateSound ();
							fruit.BonusPowerUp = 1;
							rubyCreated = true;
						}
					}
                    // The new ruby skips this one hit and the flag is cleared. Fruits with a jug
                    // or juice bonus are still hit like the others.
                    if(fruit.DoNotDestroy)
                    {
                        fruit.DoNotDestroy = false;
                    }
                    else
                    {
                        fruit.HitFruit(fruit, (hits + 1) * 10);
                    }
				}
			}
		}

		if (matches.Count > 0) {
			// A plain pop sound is used for three-fruit matches and for every match during the
			// ending sequence.
			if (matches [0].Count == 3 || !allowMove) {
				SoundManager.current.PlayPopSound ();
			}
			
            // Feedback is tied to exact combo counts, 4, 9, 14, 20, 25 and 30, before the count is
            // raised, so each fires at most once per chain.
            if(level.getComboHits() == 4)
            {
                if (LastFeedBackSound == 1)
                {
                    ShowGuiMessage(0);
                    PlaySound(ComboSounds[0], 0.3f);
                    LastFeedBackSound = 0;
                }
                else
                {
                    ShowGuiMessage(1);
                    PlaySound(ComboSounds[1], 0.3f);
                    LastFeedBackSound = 1;
                }
            }

            if (level.getComboHits() == 9)
            {
                ShowGuiMessage(2);
                PlaySound(ComboSounds[2], 0.3f);
            }

            if (level.getComboHits() == 14)
            {
                ShowGuiMessage(3);
                PlaySound(ComboSounds[3], 0.3f);
            }

            if (level.getComboHits() == 20)
            {
                ShowGuiMessage(4);
                PlaySound(ComboSounds[4], 0.3f);
            }

            if (level.getComboHits() == 25)
            {
                ShowGuiMessage(5);
                PlaySound(ComboSounds[5], 0.3f);
            }

            if (level.getComboHits() == 30)
            {
                ShowGuiMessage(6);
                PlaySound(ComboSounds[6], 0.3f);
            }

            level.setComboHits(level.getComboHits() + 1);

            if(achievements)
            {
                achievements.OnComboCreate(level.getComboHits());
            }
        }
        return matches.Count;
	}

	/// <summary>
	/// Ignored outside active play. It hits whatever sits in the fruit's own cell, then, in each of
	/// the four neighbouring cells, any grid object or ghost that has a BrickHelper.
	/// </summary>
	public void onFruitHit(Fruit fruit, int column, int row){
		if (GameStatus != GameStatusList.Ready || !allowMove)
			return;

        HitBlock(fruit, column, row, false);

        List<Vector2> neighborCells = new List<Vector2>();
        neighborCells.Add(new Vector2(column - 1, row));
        neighborCells.Add(new Vector2(column, row - 1));
        neighborCells.Add(new Vector2(column + 1, row));
        neighborCells.Add(new Vector2(column, row + 1));

        for(int i = 0; i < neighborCells.Count; i++)
        {
            // A neighbour's grid object with a BrickHelper is hit and the ghost check for that
            // cell is skipped, so one hit reaches a cell at most once.
            GameObject brick = level.getGameObjectAtLocation(Mathf.FloorToInt(neighborCells[i].x), Mathf.FloorToInt(neighborCells[i].y));

            if(brick)
            {
                BrickHelper brickHelper = brick.GetComponent<BrickHelper>();
                if(brickHelper)
                {
                    HitBlock(fruit, Mathf.FloorToInt(neighborCells[i].x), Mathf.FloorToInt(neighborCells[i].y), false);
                    continue;
                }
            }

            GameObject ghost = level.getGhostAtLocation(Mathf.FloorToInt(neighborCells[i].x), Mathf.FloorToInt(neighborCells[i].y));
            if (ghost)
            {
                BrickHelper brickHelper = ghost.GetComponent<BrickHelper>();
                if (brickHelper)
                {
                    HitBlock(fruit, Mathf.FloorToInt(neighborCells[i].x), Mathf.FloorToInt(neighborCells[i].y), false);
                }
            }
        }
    }

	/// <summary>
	/// Sends OnHit to every ghost-like component on the object at this cell, so an object with
	/// several of them gets several calls. The active fish is hit when it lies within 0.6 units of
	/// the cell on both axes.
	/// </summary>
	public void HitGhosts(int column, int row){
        GameObject ghost = level.getGhostAtLocation(column, row);
        if (ghost)
        {
            Ghost GhostComponent = ghost.GetComponent<Ghost>();
            if (GhostComponent)
            {
                GhostComponent.OnHit();
            }

            BlackGhost BlackGhostComponent = ghost.GetComponent<BlackGhost>();
            if (BlackGhostComponent)
            {
                BlackGhostComponent.OnHit();
            }

            Tarantula TarantulaComponent = ghost.GetComponent<Tarantula>();
            if (TarantulaComponent)
            {
                TarantulaComponent.OnHit();
            }

            Witch WitchComponent = ghost.GetComponent<Witch>();
            if (WitchComponent)
            {
                WitchComponent.OnHit();
            }

            SeaHorse SeaHorseComponent = ghost.GetComponent<SeaHorse>();
            if (SeaHorseComponent)
            {
                SeaHorseComponent.OnHit();
            }

            Crab CrabComponent = ghost.GetComponent<Crab>();
            if (CrabComponent)
            {
                CrabComponent.OnHit();
            }

            PuffFish PuffFishComponent = ghost.GetComponent<PuffFish>();
            if (PuffFishComponent)
            {
                PuffFishComponent.OnHit();
            }
        }

        if(ActiveFish && ActiveFish.gameObject)
        {
            if(Mathf.Abs(ActiveFish.transform.position.x - column) <= 0.6f)
            {
                if (Mathf.Abs(ActiveFish.transform.position.y - row) <= 0.6f)
                {
                    ActiveFish.OnHit();
                }
            }
        }
    }

	/// <summary>
	/// Sends a hit to the grid object at (column, row), choosing by tag and component. A matching
	/// hit sound is played first, with health read before onHit changes it.
	/// </summary>
	public void HitBlock(Fruit fruit, int column, int row, bool HadFruit = false){
        GameObject block = level.getGameObjectAtLocation(column, row);
        if (block)
        {
            if (block.tag == "brick")
            {
                Brick brick = block.GetComponent<Brick>();
                if (brick)
                {
                    // A coloured brick only takes hits from a fruit whose tag matches its colour.
                    // An uncoloured one takes hits from anything. Health 4, 3, 2 and 1 get unlock,
                    // chain, crack and brick sounds.
                    if (brick.color == string.Empty || brick.color == fruit.tag)
                    {
                        if (brick.health == 4)
                        {
                            PlaySound(UnlockSound, 0.5f);
                        }
                        else if (brick.health == 3)
                        {
                            PlaySound(ChainBreakSound, 0.9f);
                        }
                        else if (brick.health == 2)
                        {
                            PlaySound(WallCrackSound, 0.3f);
                        }
                        else
                        {
                            PlaySound(BrickSound, 0.8f);
                        }

                        brick.onHit();
                    }
                }
                else
                {
                    // Brick-tagged objects without a Brick component are checked for each creature
                    // type. Pumpkins, spiders, tarantulas, clams and starfish only react to a
                    // fruit with powerUp 1 or 2, while angry walls, angry stones, sea shells and
                    // mystery crates react to any hit.
                    Pumpkin pumpkin = block.GetComponent<Pumpkin>();
                    if(pumpkin && fruit)
                    {
                        if(fruit.powerUp == 1 || fruit.powerUp == 2)
                        {
                            pumpkin.Hit();
                            PlaySound(BrickSound, 0.8f);
                        }
                    }

                    AngryWall angryWall = block.GetComponent<AngryWall>();
                    if(angryWall)
                    {
                        if(angryWall.health > 1)
                        {
                            PlaySound(WallCrackSound, 0.4f);
                        }
                        else
                        {
                            PlaySound(BrickSound, 0.8f);
                        }
                        angryWall.OnHit();
                    }

                    AngryStone angryStone = block.GetComponent<AngryStone>();
                    if (angryStone)
                    {
                        if (angryStone.health > 1)
                        {
                            PlaySound(WallCrackSound, 0.4f);
                        }
                        else
                        {
                            PlaySound(BrickSound, 0.8f);
                        }
                        angryStone.OnHit();
                    }

                    Spider spider = block.GetComponent<Spider>();
                    if(spider && fruit)
                    {
                        if(fruit.powerUp == 1 || fruit.powerUp == 2)
                        {
                            spider.OnHit();
                        }
                    }

                    Tarantula tarantula = block.GetComponent<Tarantula>();
                    if (tarantula && fruit)
                    {
                        if (fruit.powerUp == 1 || fruit.powerUp == 2)
                        {
                            tarantula.OnHit();
                        }
                    }

                    Clam clam = block.GetComponent<Clam>();
                    if(clam && fruit)
                    {
                        if(fruit.powerUp == 1 || fruit.powerUp == 2)
                        {
                            clam.OnHit();
                        }
                    }

                    SeaShell seaShell = block.GetComponent<SeaShell>();
                    if(seaShell)
                    {
                        PlaySound(WallCrackSound, 0.4f);
                        seaShell.OnHit();
                    }

                    // Coral reacts to any fruit and is told whether that fruit has powerUp 1.
                    // Starfish is told whether it has powerUp 2.
                    Coral coral = block.GetComponent<Coral>();
                    if(coral && fruit)
                    {
                        if (fruit.powerUp == 1)
                        {
                            coral.onHit(true);
                        }
                        else
                        {
                            coral.onHit(false);
                        }
                        PlaySound(WallCrackSound, 0.4f);
                    }

                    StarFish starFish = block.GetComponent<StarFish>();
                    if (starFish && fruit)
                    {
                        if (fruit.powerUp == 1 || fruit.powerUp == 2)
                        {
                            if (fruit.powerUp == 2)
                            {
                                starFish.onHit(true);
                            }
                            else
                            {
                                starFish.onHit(false);
                            }
                            PlaySound(WallCrackSound, 0.4f);
                        }
                    }

                    MysteryCrate mysteryCrate = block.GetComponent<MysteryCrate>();
                    if(mysteryCrate)
                    {
                        PlaySound(BrickSound, 0.8f);
                        mysteryCrate.OnHit();
                    }
                }
            }

            // Glass and webs share the "glass" tag. Glass at health 3 plays the chain sound, lower
            // health the glass sound.
            if (block.tag == "glass")
            {
                Glass glass = block.GetComponent<Glass>();
                if (glass)
                {
                    if (glass.health == 3)
                    {
                        PlaySound(ChainBreakSound, 0.6f);
                    }
                    else
                    {
                        PlaySound(GlassSound, 0.6f);
                    }

                    glass.onHit();
                }

                Web web = block.GetComponent<Web>();
                if(web)
                {
                    web.OnHit();
                    PlaySound(WebDestroySound, 0.5f);
                }
            }

            if (block.tag == "ice")
            {
                IceCube ice = block.GetComponent<IceCube>();
                PlaySound(IceBreakSound, 1f);
                ice.onHit();
            }

            if (block.tag == "puzzle")
            {
                Puzzle puzzle = block.GetComponent<Puzzle>();
                // Puzzle pieces turn only while the puzzle is unsolved and the piece is not yet
                // fixed in place.
                if (!level.GetPuzzleResolved() && !puzzle.isItemFixed())
                {
                    PlaySound(PuzzleTurnSound, 0.9f);
                    puzzle.OnHit();
                }
            }

            if(block.tag == "fanSwitch")
            {
                FanSwitch fanSwitch = block.GetComponent<FanSwitch>();
                PlaySound(FanSwitchSound, 1f);
                fanSwitch.OnHit();
            }
        }
    }

	/// <summary>
	/// Adds one fruit at the top of the column if the level allows it, then spawns a fish whenever
	/// fish are still required and none is on screen, even if no fruit was added.
	/// </summary>
	public void dropFruit(int column) {
		if (level.AllowDropFruit(column))
        {
            ++dropFruitCounter;
            GameObject fruit = fruits[Random.Range(0, level.getFruitCount())];

            int VegetablesLeft = GameObject.FindGameObjectsWithTag("vegetable").Length;

            bool CustomFruit = false;

            // Every bombsInterval-th drop becomes a bomb with the rolled fruit's tag. As in spawn,
            // the tag is written onto the cached prefab before it is instantiated.
            if (level.getBombsInterval() > 0)
            {
                if (dropFruitCounter % level.getBombsInterval() == 0)
                {
                    string fruitTag = fruit.tag;
                    if (BombPrefab == null)
                    {
                        BombPrefab = Resources.Load("Sprites/Bomb") as GameObject;
                    }
                    fruit = BombPrefab;
                    fruit.tag = fruitTag;

                    CustomFruit = true;
                }
            }

            // A pepper replaces the drop, bomb included, when vegetables are still owed, none is
            // on the board, and this is not the column of the last pepper.
            if (level.GetVegetables() > 0 && VegetablesLeft == 0 && vegetableDropColumn != column)
            {
                fruit = Resources.Load("Sprites/Pepper") as GameObject;
                vegetableDropColumn = column;
                CustomFruit = true;
            }

            Fruit fruitComponent;
            // Bombs and peppers are new instances. Ordinary drops come from the pool by tag.
            if (CustomFruit)
            {
                GameObject newFruit = Instantiate(fruit, transform.position, Quaternion.identity);
                fruitComponent = newFruit.GetComponent<Fruit>();
            }
            else
            {
                fruitComponent = PoolManager.getInstance().getFruit(fruit.tag);
            }

            // Juice and jug intervals use the same counter, and jug is applied second. With juice
            // every 10 and jug every 25, drop 50 gets powerUp 2.
            if (level.getJuiceInterval() > 0 && !CustomFruit && dropFruitCounter % level.getJuiceInterval() == 0)
            {
                fruitComponent.powerUp = 1;
            }
            if (level.getJugInterval() > 0 && !CustomFruit && dropFruitCounter % level.getJugInterval() == 0)
            {
                fruitComponent.powerUp = 2;
            }

            // The fruit's logical cell is the top row, but it appears one cell above the board so
            // it visibly falls in.
            fruitComponent.column = column;
            fruitComponent.row = level.GetRows() - 1;
            fruitComponent.transform.position = new Vector3(column, level.GetRows(), 1);
            fruitComponent.gameObject.SetActive(true);

            // The time bonus checks counter + 1, so with an interval of 12 it lands on drops 11,
            // 23, 35 and so on, and only on timed levels.
            if (level.getTimeBonusInterval() > 0 && level.getMaxTimeLimit() > -1f)
            {
                if ((dropFruitCounter + 1) % level.getTimeBonusInterval() == 0)
                {
                    fruitComponent.AddTimeBonus();
                }
            }

            level.setFruitLocation(column, level.GetRows() - 1, fruitComponent);
        }

        if(level.GetFishCount() > 0 && GameObject.FindGameObjectsWithTag("fish").Length == 0)
        {
            // The integer Random.Range excludes its upper bound, so the prefab is Fish1, Fish2 or
            // Fish3. The fish starts at x = −5 on a row from 0 to rows − 2.
            GameObject fish = Instantiate(Resources.Load("Sprites/Fish" + Random.Range(1, 4)) as GameObject, new Vector3(-5, Random.Range(0, level.GetRows() - 1), 0.35f), Quaternion.identity);
            ActiveFish = fish.GetComponent<Fish>();
        }
    }

	/// <summary>
	/// Clears the highlight on every fruit the level tracks.
	/// </summary>
	void DeselectAll() {
		List<Fruit> fruits = level.GetAllFruits ();
		for (int i = 0; i < fruits.Count; i++) {
			fruits [i].SetSelected (false);
		}
	}

	/// <summary>
	/// Sound effects go through SoundManager.current.
	/// </summary>
	public void PlaySound(AudioClip sound, float volume = 1.0f) {
        SoundManager.current.PlaySound(sound);
	}

	/// <summary>
	/// Plays the clip once at this object's position at the current music volume. It does not use
	/// the music AudioSource that Update controls.
	/// </summary>
	public void PlayMusic(AudioClip music) {
		AudioSource.PlayClipAtPoint (music, transform.position, (LevelFactory.MusicVolume / 100f));
	}

	/// <summary>
	/// Starts the source only if it is not already playing, applying the current music volume then.
	/// Stopping does nothing if it is already silent.
	/// </summary>
	public void PlayAudioSource(AudioSource audioSource, bool playing) {
		if (playing) {
			if (!audioSource.isPlaying) {
				audioSource.volume = (LevelFactory.MusicVolume / 100f);
				audioSource.Play ();
			}
		} else if (audioSource.isPlaying) {
			audioSource.Stop ();
		}
	}

	public void Kill() {
		Destroy (this.gameObject);
	}

	/// <summary>
	/// Returns the instance set in Awake, or finds it by the "GameController" tag. That object must
	/// carry a GameManager or the lookup throws.
	/// </summary>
	public static GameManager getInstance() {
		if (instance == null) {
			instance = GameObject.FindGameObjectWithTag ("GameController").GetComponent<GameManager> ();
		}

		return instance;
	}
}
