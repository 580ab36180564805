/*
 * Runs the level-complete screen as a chain of coroutines. Start sizes the board and starts
 * dropDown, which slides the board in and then starts countScores. countScores animates the score,
 * turns leftover seconds and moves into bonus points, awards up to three stars, saves and submits
 * the result, may wait on a rate or remove-ads popup, and finally slides in the continue sign.
 * OnGUI only reads the fields these coroutines change each step. The continue and share buttons
 * respond only after the sign has landed, and continuing leads to LoadLevelMap.
 */
using UnityEngine;
using System.Collections;
using Elreno.Adrotator;
using AssemblyCSharp;

public class GuiLevelComplete : MonoBehaviour {
    // Use this for initialization
    private float dropSpeed = 100;
    public Texture Background;
    private Texture Board;
    public GameObject RateUsPrefab, RemoveAdsPrefab;
    public Texture Continue;
    private float yPosition, yPositionContinue;
    private float displayScore;
    private bool displayClock;
    private float displayClockSeconds;
    private bool displayMoves;
    private int displayMovesCount;
    private bool displayStars;
    private int starCount;
    private Rect star1Rect, star2Rect, star3Rect;
    public Texture Clock, Moves, Star, StarGray;
    private float boardWidth, boardHeight, boardLeft;
    public Font font;
    private GameManager manager;
    private bool continueClicked;
    private float continueWidth = 0;
    private float continueHeight = 0;

    void Awake()
    {
        manager = GameManager.getInstance();
    }
    void Start () {
        
        Board = Resources.Load("GamePlay/LevelCompletedBoard") as Texture;

        boardHeight = Board.width * (Screen.height*0.65f) / Board.height;
        // Width is derived from height so the board keeps the texture's aspect ratio; boardLeft
        // then centres it horizontally.
        boardWidth = (Board.width * boardHeight) / Board.height;
        boardLeft = (Screen.width - boardWidth) / 2f;
        // The speed is three board heights per second, and the board starts a full screen height
        // above its resting place.
        dropSpeed = boardHeight * 3;
        yPosition = -Screen.height;
			
        continueWidth = boardWidth*0.6f;
        continueHeight = continueWidth * Continue.height / Continue.width;
        // The sign is drawn at yPosition+boardHeight+yPositionContinue. It starts one sign height
        // up, and the board is drawn after it in OnGUI, so the sign stays hidden behind the board
        // until the offset climbs to 0.
        yPositionContinue = -continueHeight;

        // Completing the furthest unlocked level clears the session failure counter that
        // GuiMissionFailed increments.
        if (manager.getLevel().getLevel() == LevelFactory.lastUnlockedLevel)
        {
            SessionManager.current.LastLevelFails = 0;
        }
        StartCoroutine(dropDown());
	}
	
	// Update is called once per frame
	void Update () {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
        {
            // Escape counts only after the sign has landed and only once, because continueClicked
            // is shared with the continue button.
            if (Input.GetKeyDown(KeyCode.Escape) && yPositionContinue==0f && !continueClicked)
            {
                continueClicked = true;
                StartCoroutine(LoadLevelMap());
            }
        }
	}
	
	void OnGUI () {
        if (Board == null)
        {
            return;
        }

        // The sign's rectangle is tied to yPosition, so it always moves with the board.
        Rect rt = new Rect((boardLeft + ((boardWidth - continueWidth) / 2f)), yPosition + boardHeight + yPositionContinue, continueWidth,continueHeight);
        GUI.DrawTexture(rt, Continue, ScaleMode.ScaleToFit, true);

        if (yPositionContinue == 0f)
        {
            GUIStyle continueStyle = new GUIStyle();
            // The sign carries two invisible buttons. The band from 20% to 60% of its height
            // continues to the map, and the band from 70% to the bottom shares the result. Both
            // are ignored once continue has been clicked.
            if (GUI.Button(new Rect(rt.x, rt.y + (rt.height * 0.2f), rt.width, (rt.height * 0.4f)),"  ", continueStyle))
            {
                if (!continueClicked)
                {
                    continueClicked = true;
                    StartCoroutine(LoadLevelMap());
                }
            }

            if (GUI.Button(new Rect(rt.x, rt.y + (rt.height * 0.7f), rt.width, (rt.height * 0.3f)),"  ", continueStyle))
            {
                if (!continueClicked)
                {
                    SoundManager.current.PlayClickSound();
                    SocialConnect.getInstance().LevelCompleteShare(manager.getLevel().getLevel(), starCount, Mathf.FloorToInt(displayScore));
                }
            }

        }



		GUI.DrawTexture(new Rect(boardLeft, yPosition, boardWidth, boardHeight), Board, ScaleMode.StretchToFill, true);
		GUIStyle labelStyle = new GUIStyle();
		labelStyle.normal.textColor = Color.black;
        labelStyle.font = font;
		labelStyle.alignment = TextAnchor.MiddleLeft;
        // The font size scales with the board, e.g. a 600 px tall board gives size 30.
        labelStyle.fontSize = Mathf.FloorToInt((boardHeight / 20));
		
		Rect lblRt = new Rect(boardLeft + (boardWidth * 0.15f), yPosition + boardHeight * 0.72f, boardWidth * 0.75f, boardHeight * 0.16f);
        GUI.Label(lblRt, "Score: " + Mathf.FloorToInt(displayScore), labelStyle);
		// The clock and moves icons use the same spot. countScores clears displayClock before it
		// sets displayMoves, so only one of them shows at a time.
		if(displayClock){
		
		
        GUI.DrawTexture(new Rect(boardLeft + boardWidth * 0.3f, yPosition + boardHeight * 0.5f, boardWidth * 0.2f, boardHeight * 0.2f), Clock, ScaleMode.ScaleToFit, true);
		
        lblRt = new Rect((boardLeft + (boardWidth * 0.3f) + (boardWidth * 0.3f)), yPosition + boardHeight * 0.5f, boardWidth * 0.2f, boardHeight * 0.2f);
		GUI.Label(lblRt, LevelFactory.FormatTime(displayClockSeconds), labelStyle);
		}
		if(displayMoves){
        GUI.DrawTexture(new Rect(boardLeft + boardWidth * 0.3f, yPosition + boardHeight * 0.5f, boardWidth * 0.2f, boardHeight * 0.2f), Moves, ScaleMode.ScaleToFit, true);
		
        lblRt = new Rect((boardLeft + (boardWidth * 0.3f) + (boardWidth * 0.3f)), yPosition + boardHeight * 0.5f, boardWidth * 0.2f, boardHeight * 0.2f);
		GUI.Label(lblRt, "x " + displayMovesCount, labelStyle);
		}
		// countScores fills in the star rectangles while each star shrinks into place.
		if(displayStars){			
			if(starCount>=1){
                GUI.DrawTexture(star1Rect, Star, ScaleMode.ScaleToFit, true);
			}
			if(starCount>=2){
                GUI.DrawTexture(star2Rect, Star, ScaleMode.ScaleToFit, true);
			}
			if(starCount>=3){
                GUI.DrawTexture(star3Rect, Star, ScaleMode.ScaleToFit, true);
			}
		}
	}
	
	IEnumerator dropDown(){
		// Movement is scaled by Time.deltaTime, so the speed is per second whatever the wait
		// length. The final assignment snaps the board to exactly 0 after any overshoot.
		while(yPosition<0){
			yPosition+=(dropSpeed*Time.deltaTime);
			yield return new WaitForSeconds(0.01f);
		}
		yPosition=0;
		StartCoroutine(countScores());
		yield return null;
	}
	
	IEnumerator countScores(){
		bool ShowRateWindow = false;

        // && binds tighter than ||, so the rate popup is considered on multiples of 15 from 15 up,
        // and on level 115 on its own. It still needs a stored rate answer other than "no" and a
        // non-empty rate link.
        if (manager.getLevel().getLevel() % 15 == 0 && manager.getLevel().getLevel()>=15 || manager.getLevel().getLevel()==115)
        {
            if ((PlayerPrefs.GetString(RateUs.RateSaveKey, string.Empty) != "no") && (Util.GetRateLink() != string.Empty))
            {
                ShowRateWindow = true;
            }
        }

        bool ShowInterstitial = false;
        // From level 5 on an interstitial follows, except on a level that shows the rate popup.
        if (manager.getLevel().getLevel() >= 5 && !ShowRateWindow)
        {
            ShowInterstitial = true;
        }

   
		int totalScore=manager.getLevel().getScore();
		float secondsLeft=manager.getLevel().getTimeLimit();
		int movesLeft=manager.getLevel().getMoves();
		// Each remaining second is worth 0.5% of the score goal, or 1% when max moves is -1; e.g.
		// a goal of 1000 gives 5 or 10.
		float secondScore= Mathf.FloorToInt(manager.getLevel().getScoreGoal()*0.005f);
		if(manager.getLevel().getMaxMoves()==-1)
		secondScore= Mathf.FloorToInt(manager.getLevel().getScoreGoal()*0.01f);
		
		// Each remaining move is worth twice the goal over (max moves + 2), or three times the
		// goal when max time is -1; e.g. a goal of 1000 with 20 max moves gives about 90, or about
		// 136.
		float moveScore=(manager.getLevel().getScoreGoal()*2)/(manager.getLevel().getMaxMoves()+2);
		if(manager.getLevel().getMaxTimeLimit()==-1f)
		moveScore=(manager.getLevel().getScoreGoal()*3)/(manager.getLevel().getMaxMoves()+2);
		int targetScore=manager.getLevel().getScoreGoal();
		SoundManager.current.PlayScoreSound(true);
		// Each step closes a fifth of the remaining gap plus one point, then clamps, so the count
		// eases in and ends exactly on totalScore; e.g. from 0 toward 100 it shows 21, then 37.8,
		// and so on.
		while(displayScore<totalScore){
			float difference=totalScore-displayScore;
			displayScore+=difference/5;
			displayScore++;
			if(displayScore>totalScore)
				displayScore=totalScore;
			
			yield return new WaitForSeconds(0.01f);
		}
		// Each step uses up one remaining second and adds secondScore in eight slices. The bonus
		// goes only into displayScore, not into the level's own score.
		if(secondsLeft>0f && manager.getLevel().getMaxTimeLimit()>0f){
			displayClock=true;
			while(secondsLeft>0f){
				secondsLeft--;
				if(secondsLeft<0f)
				secondsLeft=0f;
				displayClockSeconds=secondsLeft;
				for(int i=0;i<8;i++)
				displayScore+=secondScore/8;
				yield return new WaitForSeconds(0.01f);			
			}	
		}
		displayClock=false;
		// A move count of -1 skips this phase. Otherwise each move adds moveScore across two
		// frames.
		if(movesLeft>=0){
			displayMoves=true;
			while(movesLeft>0){
				movesLeft--;
				displayMovesCount=movesLeft;
				for(int i=0;i<2;i++)
				{
					displayScore+=moveScore/2;
					yield return null;
				}
				yield return new WaitForSeconds(0.01f);			
			}
		}
		SoundManager.current.PlayScoreSound(false);
		displayMoves=false;
        // Stars are judged against the displayed total, bonuses included.
        totalScore = Mathf.FloorToInt(displayScore);
		yield return new WaitForSeconds(0.4f);
		starCount=1;
		displayStars=true;
		SoundManager.current.PlayStarSound();
		// Each star starts at 15 times its final size and shrinks over 15 steps to 20% of board
		// width, centred on a fixed point of the board.
		for(int i=15;i>0;i--){
			float starSize=(i*boardWidth*0.2f);
			star1Rect=new Rect((boardLeft+boardWidth*0.32f)- starSize/2,(yPosition+boardHeight *0.6f)-starSize/2,starSize,starSize);
			yield return new WaitForSeconds(0.03f);
		}
		// The first star is always given. With a goal of 1000, a second star needs more than 1350
		// and a third more than 1880.
		if(totalScore>targetScore*1.35f){
			starCount=2;
			SoundManager.current.PlayStarSound();
			for(int i=15;i>0;i--){
                float starSize = (i * boardWidth * 0.2f);
                star2Rect = new Rect((boardLeft + boardWidth * 0.52f) - starSize / 2, (yPosition + boardHeight * 0.6f) - starSize / 2, starSize, starSize);
				yield return new WaitForSeconds(0.03f);
			}
		}
		if(totalScore>targetScore*1.88f){
			starCount=3;
			SoundManager.current.PlayStarSound();
			for(int i=15;i>0;i--){
                float starSize = (i * boardWidth * 0.2f);
                star3Rect = new Rect((boardLeft + boardWidth * 0.72f) - starSize / 2, (yPosition + boardHeight * 0.6f) - starSize / 2, starSize, starSize);
				yield return new WaitForSeconds(0.03f);
			}
		}
		
		saveResults();
        SocialConnect.getInstance().SubmitStats(manager.getLevel().getLevel(), Mathf.FloorToInt(displayScore), starCount, true, Mathf.FloorToInt(manager.getLevel().getTimeLimit()), manager.getLevel().getMoves());

        if (ShowRateWindow)
        {
            GameObject rateObj = Instantiate(RateUsPrefab, transform.position, Quaternion.identity);
            // Waits until the popup object has been destroyed.
            while (rateObj)
            {
                yield return new WaitForSeconds(0.5f);
            }
        }
        else if (LevelFactory.lastUnlockedLevel % 20 == 0 && manager.getLevel().getLevel() >= 1 && LevelFactory.TotalPurchases == 0 && LevelFactory.AllowRemoveAds)
        {
            GameObject removeAdsObj = Instantiate(RemoveAdsPrefab, transform.position, Quaternion.identity);
            while (removeAdsObj)
            {
                yield return new WaitForSeconds(0.5f);
            }
            yield return new WaitForSeconds(0.5f);
            while (Shop.IsShopActive)
            {
                yield return null;
            }
        }
        SoundManager.current.PlaySignDropSound();
		// The sign falls at a third of the board's speed. Once it reaches 0, the buttons in OnGUI
		// become live.
		while(yPositionContinue<0){
            yPositionContinue += (dropSpeed / 3) * Time.deltaTime;
			yield return new WaitForSeconds(0.01f);
		}
		yPositionContinue=0;

        if (ShowInterstitial && MyAdRotator.current != null)
        {
            MyAdRotator.current.ShowInterstitials(false);
        }
		yield return null;
	}
	
	void saveResults(){
        LevelResult levelResult = new LevelResult();
        
        levelResult.levelNumber=manager.getLevel().getLevel();
        levelResult.score=Mathf.FloorToInt(displayScore);
        levelResult.seconds=Mathf.FloorToInt(manager.getLevel().getTimeLimit());
        levelResult.stars=starCount;

        LevelResult savedResult = LevelFactory.GetLevelResult(manager.getLevel().getLevel());

        // When the completed level equals the level LevelFactory reports as last locked, the next
        // level is recorded in UnlockEffectLevel.
        if (LevelFactory.getLastLockedLevel() == levelResult.levelNumber)
        {
            LevelFactory.UnlockEffectLevel = levelResult.levelNumber + 1;
        }
        // A stored result counts only when its level number matches. It is replaced by a run with
        // more stars, or with the same stars and a higher score. With no stored result, the new
        // one is saved outright.
        if (savedResult.levelNumber == levelResult.levelNumber)
        {
            if (savedResult.stars < levelResult.stars)
            {
                LevelFactory.SaveLevelResult(levelResult, true);
            }
            else if (savedResult.stars == levelResult.stars && savedResult.score < levelResult.score)
            {
                LevelFactory.SaveLevelResult(levelResult,true);
            }
        }
        else
        {
            LevelFactory.SaveLevelResult(levelResult, true);
        }
        Achievements.getInstance().OnLevelCompleted(manager.getLevel().getLevel(), Mathf.FloorToInt(displayScore), starCount, manager.getLevel().getMoves(), Mathf.FloorToInt(manager.getLevel().getTimeLimit()));
        SocialConnect.getInstance().SubmitScore( Mathf.FloorToInt(displayScore),starCount,manager.getLevel().getLevel());
	}

    IEnumerator LoadLevelMap()
    {
        SoundManager.current.PlayClickSound();
        // Releases the board texture and unused assets, then pauses briefly before changing scene.
        Resources.UnloadAsset(Board);
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        yield return new WaitForSeconds(0.5f);

        // Levels 160 and 400 go to the Chapters scene and all others to LevelMap. The manager is
        // killed before either load.
        if (manager.getLevel().getLevel() == 160 || manager.getLevel().getLevel() == 400)
        {
            manager.Kill();
            UnityEngine.SceneManagement.SceneManager.LoadScene("Chapters");
        }
        else
        {
            manager.Kill();
            UnityEngine.SceneManagement.SceneManager.LoadScene("LevelMap");
        }
    }
}
