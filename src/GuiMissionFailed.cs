/*
 * Shows the failure board for time-up, out-of-moves or any other failure, chosen by the game
 * manager's status. It records the failure in stats, achievements and the session fail counter,
 * and offers retry, exit and, at the progress frontier, a paid skip. Start sizes the board and
 * starts dropDown, which drops the board, then slides the button panel out below it. OnGUI reads
 * BoardRect and ButtonsPositionY and switches to a skip confirmation while isSkipActive is set.
 * onExitClick slides the board back up before returning to the level map.
 */
using UnityEngine;
using Elreno.Adrotator;
using System.Collections;

public class GuiMissionFailed : MonoBehaviour {
	public Texture GrayBackground;
	public Texture TimeUpTexture,OutOfMovesTexture,MissionFailedTexture;

    public Texture SkipButtonsTexture, RetryButtonsTexture;

    public Texture SkipLevelConfirm;
	private Texture Board;
    private Rect BoardRect = new Rect(0, 0, 0, 0);
	private GameManager manager;
	private float dropSpeed=20;

    private float ButtonsPositionY;

	private bool isExitClicked;

    private bool isSkipActive;
    private bool isSkipClicked;
    // Use this for initialization
    
    void Awake () {
		
		manager=GameManager.getInstance();
	}

	// Use this for initialization
	void Start () {

        if (manager.GameStatus == GameManager.GameStatusList.TimeUp)
        {
            SoundManager.current.PlayHumanTimeUpSound();
            SoundManager.current.PlayTimeUpMusic();
            Board = TimeUpTexture;
        }
        else if (manager.GameStatus == GameManager.GameStatusList.OutOfMoves)
        {
            SoundManager.current.PlayHumanOutOfMovesSound();
            SoundManager.current.PlayOutOfMovesMusic();
            Board = OutOfMovesTexture;
        }
        else
        {
            SoundManager.current.PlayHumanMissionFailedSound();
            SoundManager.current.PlayOutOfMovesMusic();
            Board = MissionFailedTexture;
        }

        // The exit slide moves the board 10% of screen height per step.
        dropSpeed = Screen.height*0.1f;

        float boardWidth = Screen.width * 0.9f;
        float boardHeight = boardWidth * Board.height / Board.width;

        // The board fills 90% of screen width at the texture's aspect, capped at 45% of screen
        // height; e.g. a 1000x1000 screen and an 800x600 texture give 900x675, which exceeds the
        // 450 cap and becomes 600x450.
        if (boardHeight > Screen.height * 0.45f)
        {
            boardHeight = Screen.height * 0.45f;
            boardWidth = boardHeight * Board.width / Board.height;
        }


        BoardRect = new Rect((Screen.width - boardWidth) / 2f, 0, boardWidth, boardHeight);
        // The board starts just above the screen, and the button panel begins 30% of the way down
        // the board, still hidden behind it.
        BoardRect.y = -BoardRect.height;
        ButtonsPositionY = BoardRect.height * 0.3f;
        StartCoroutine(dropDown());

        // The failure is reported with zero score and zero stars.
        SocialConnect.getInstance().SubmitStats(manager.getLevel().getLevel(), 0, 0, false, Mathf.FloorToInt(manager.getLevel().getTimeLimit()), manager.getLevel().getMoves());
        Achievements.getInstance().OnLevelFailed(manager.getLevel().getLevel());

        // Only a failure on the furthest unlocked level counts; GuiLevelComplete resets this
        // counter.
        if (manager.getLevel().getLevel() == LevelFactory.lastUnlockedLevel)
        {
            SessionManager.current.LastLevelFails++;
        }

    }
	
	// Update is called once per frame
	void Update () {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape can start the exit at any time; the flag inside onExitClick stops
                // repeats.
                StartCoroutine(onExitClick());
            }
        }
    }
	
	 void OnGUI () {
        
        bool ShowSkipBtn = false;
        // Skip is offered only while more levels remain and the current level is at or beyond the
        // last unlocked one; e.g. with 12 unlocked it shows on level 12 but not on level 11.
        if (LevelFactory.lastUnlockedLevel < LevelFactory.MaxLevels && LevelFactory.lastUnlockedLevel < manager.getLevel().getLevel() + 1)
        {
            ShowSkipBtn = true;
        }

        // While any object tagged shop exists, nothing here is drawn or clickable.
        if (GameObject.FindGameObjectsWithTag("shop").Length > 0)
        {
            return;
        }


        if (Board != null)
        {
            // The panel is drawn before the board so the board covers it as it slides out. The
            // panel is taller when it holds the skip row.
            if (BoardRect.y == 0)
            {
                if (ShowSkipBtn)
                {
                    GUI.DrawTexture(new Rect(BoardRect.x + (BoardRect.width * 0.25f), BoardRect.y + ButtonsPositionY, BoardRect.width * 0.5f, BoardRect.height * 0.8f), SkipButtonsTexture, ScaleMode.StretchToFill, true);
                }
                else
                {
                    GUI.DrawTexture(new Rect(BoardRect.x + (BoardRect.width * 0.25f), BoardRect.y + ButtonsPositionY, BoardRect.width * 0.5f, BoardRect.height * 0.55f), RetryButtonsTexture, ScaleMode.StretchToFill, true);
                }
            }
            GUI.DrawTexture(BoardRect, Board, ScaleMode.StretchToFill, true, (Board.width / Board.height));
        }


		GUIStyle buttonStyle=new GUIStyle();

        if (!isSkipActive)
        {
            // Buttons respond only while the board rests at 0, so none work during the drop or the
            // exit slide.
            if (BoardRect.y == 0)
            {
                if (GUI.Button(new Rect(BoardRect.x + BoardRect.width * 0.27f, BoardRect.y + BoardRect.height * 0.09f+ButtonsPositionY, BoardRect.width * 0.48f, BoardRect.height * 0.2f), " ", buttonStyle))
                {
                    SoundManager.current.PlayClickSound();
                    manager.Retry();
                    Destroy(gameObject);
                }


                // With skip shown the rows are retry, skip and exit. Without it, the second row
                // exits.
                if (ShowSkipBtn)
                {
                    if (GUI.Button(new Rect(BoardRect.x + BoardRect.width * 0.27f, BoardRect.y + BoardRect.height * 0.35f + ButtonsPositionY, BoardRect.width * 0.44f, BoardRect.height * 0.2f), string.Empty, buttonStyle))
                    {
                        SoundManager.current.PlayClickSound();
                        if (LevelFactory.lastUnlockedLevel < LevelFactory.MaxLevels && !isSkipActive)
                        {
                            isSkipActive = true;
                        }
                    }

                    if (GUI.Button(new Rect(BoardRect.x + BoardRect.width * 0.27f, BoardRect.y + BoardRect.height * 0.6f + ButtonsPositionY, BoardRect.width * 0.44f, BoardRect.height * 0.2f), string.Empty, buttonStyle))
                    {
                        if (!isExitClicked)
                        {
                            StartCoroutine(onExitClick());
                        }
                    }
                }
                else if (GUI.Button(new Rect(BoardRect.x + BoardRect.width * 0.27f, BoardRect.y + BoardRect.height * 0.35f + ButtonsPositionY, BoardRect.width * 0.44f, BoardRect.height * 0.2f), string.Empty, buttonStyle))
                {
                    if (!isExitClicked)
                    {
                        StartCoroutine(onExitClick());
                    }
                }
            }
        }
        else
        {
            //Show skip Confirm

            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height),GrayBackground,ScaleMode.StretchToFill,true);
            // The confirmation is 80% of screen width, with height set by the texture's aspect,
            // and centred vertically.
            Rect confirmRect = new Rect(Screen.width * 0.1f, Screen.height * 0.2f, Screen.width * 0.8f, Screen.height * 0.5f);
            confirmRect.height = (confirmRect.width * SkipLevelConfirm.height) / SkipLevelConfirm.width;
            confirmRect.y = (Screen.height-confirmRect.height)/2;

            GUI.DrawTexture(confirmRect, SkipLevelConfirm, ScaleMode.StretchToFill,true);

            // The top-right corner of the confirmation closes it and returns to the normal
            // buttons.
            if(GUI.Button(new Rect(confirmRect.x+(confirmRect.width*0.85f), confirmRect.y, confirmRect.width * 0.15f, confirmRect.height * 0.15f), string.Empty, buttonStyle))
            {
                //move back message box
                SoundManager.current.PlayClickSound();
                isSkipActive = false;
            }

            if (GUI.Button(new Rect(confirmRect.x+(confirmRect.width*0.24f), confirmRect.y+confirmRect.height*0.52f, confirmRect.width * 0.55f, confirmRect.height * 0.38f), string.Empty, buttonStyle))
            {
                // Skipping costs 10 rubies, and isSkipClicked makes sure they are charged once.
                // The new last unlocked level and ruby count are stored under "levels" and "ruby"
                // before leaving. With fewer than 10 rubies the Shop prefab is opened instead.
                if (LevelFactory.RubyCount >= 10)
                {
                    if (!isSkipClicked)
                    {
                        isSkipClicked = true;
                        LevelFactory.RubyCount -= 10;
                        LevelFactory.lastUnlockedLevel++;
                        PlayerPrefs.SetInt("levels", LevelFactory.lastUnlockedLevel);
                        PlayerPrefs.SetInt("ruby", LevelFactory.RubyCount);
                        PlayerPrefs.Save();
                        StartCoroutine(onExitClick());
                    }
                }
                else
                {
                    SoundManager.current.PlayClickSound();
                    Instantiate(Resources.Load("Prefabs/Shop") as GameObject, transform.position, Quaternion.identity);
                }
            }
        }
	}
	
	IEnumerator dropDown(){
  // The board falls at 1500 px per second and a sound plays on landing. The panel then slides from
  // 30% to 95% of board height at the same rate, and an interstitial may follow after level 5.
  while(BoardRect.y<0){
			BoardRect.y+=(Time.deltaTime*1500);
			yield return new WaitForSeconds(0.01f);
		}
		BoardRect.y=0;
		SoundManager.current.PlayBoardDropSound();
		
		while(ButtonsPositionY<BoardRect.height*0.95f){
			ButtonsPositionY+=(Time.deltaTime*1500);
			yield return new WaitForSeconds(0.01f);
		}
		ButtonsPositionY=BoardRect.height*0.95f;
        if (manager.getLevel().getLevel() > 5 && MyAdRotator.current != null)
        {
            MyAdRotator.current.ShowInterstitials(false);
        }
		
		yield return null;
	}

	IEnumerator onExitClick(){
		if(isExitClicked){
			yield break;
		}
		isExitClicked=true;
		SoundManager.current.PlayClickSound();
		// Releases the board texture, then raises the board until its bottom edge clears the top
		// before killing the manager and loading LevelMap.
		Resources.UnloadAsset(Board);
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		while(BoardRect.y>-BoardRect.height){
			BoardRect.y-=dropSpeed;
			yield return new WaitForSeconds(0.01f);
		}
        manager.Kill();
        UnityEngine.SceneManagement.SceneManager.LoadScene("LevelMap");
	}
}
