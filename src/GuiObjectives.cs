/*
 * Shows a level's objective board. Awake builds up to three objective lines from the current
 * level, picks the board texture that matches their count and starts a drop-in coroutine. OnGUI
 * draws the board at yPosition with the level title, the objective text and invisible buttons.
 * showObjectives slides the board down and then grows the objective font, while SlideUp slides it
 * back up, unloads the texture and destroys the object. When a video ad is loaded, an extra button
 * appears; its reward path sets GameManager's AddVideoAdRuby and closes the board.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class GuiObjectives : MonoBehaviour {

	/// <summary>
	/// Loaded in Awake and set to null once unloaded; OnGUI draws nothing while it is null.
	/// </summary>
	Texture Board;
	public Texture Ruby;
	private float boardWidth;
	private float boardHeight;
	private float boardLeft;

	public Texture VideoAdPlay;
	
	/// <summary>
	/// Top edge of the board in screen pixels, and every OnGUI rectangle is offset from it. It
	/// starts at -Screen.height, off screen, and only the drop and slide coroutines move it.
	/// </summary>
	private float yPosition;
	public bool IsActive=true;
	public Font font;

	private GameManager manager;
	private bool ShowTasks;
	/// <summary>
	/// Number of frames the board takes to move one boardHeight, so each frame steps
	/// boardHeight/30.
	/// </summary>
	private float dropFrames=30;
	/// <summary>
	/// Is 1, 2 or 3 and picks both the board texture and the OnGUI layout. It stays 1 even when no
	/// objective applies.
	/// </summary>
	private int taskCount=1;
	/// <summary>
	/// Kept as a float so it can grow by fractional amounts each frame; it is floored when applied
	/// to the style.
	/// </summary>
	private float taskFontSize=1;
	private string task1=string.Empty,task2=string.Empty,task3=string.Empty;

	private bool IsExiting;
	private bool isClosing;

	/// <summary>
	/// Cleared while a video ad coroutine runs, so the board's buttons ignore clicks until it
	/// finishes.
	/// </summary>
	private bool allowClick=true;
	
	void Update()
	{
		// Escape handling exists only in the Windows editor and Windows player builds.
		if(Application.platform==RuntimePlatform.WindowsEditor || Application.platform==RuntimePlatform.WindowsPlayer)
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				StartCoroutine(onExitClick());
			}
		}
	}

	void Awake()
	{
		manager=GameManager.getInstance();
		// Reset so the video button can appear for this board; a rewarded ad sets it back to true.
		manager.AddVideoAdRuby=false;

		// Objectives fill task1, then task2, then task3 in this fixed order, and any that come
		// after all three are set are dropped. For example, a score level that also has blocks and
		// vegetables shows score, blocks and vegetables, and no later objective.
		if(manager.getLevel().IsScoreObjective())
		{
			task1="Target Score: "+manager.getLevel().getScoreGoal();
		}
		
		if(manager.getLevel().GetCherriesCount()>0)
		{
			// task2 is set without a check because only the score objective can come before this
			// one.
			if(task1==string.Empty) task1="Save cherries";
			else task2="Save cherries";
		}
		if(manager.getLevel().GetPuzzleIndex()>-1)
		{
			if(task1==string.Empty) task1="Resolve The Puzzle";
			else if(task2==string.Empty) task2="Resolve The Puzzle";
			else if(task3==string.Empty) task3="Resolve The Puzzle";
		}

		if(manager.getLevel().getTotalBlocks()>0 || manager.getLevel().GetFanCount()>0)
		{
			if(task1==string.Empty) task1="Clear All Blocks";
			else if(task2==string.Empty) task2="Clear All Blocks";
			else if(task3==string.Empty) task3="Clear All Blocks";
		}
		
		if(manager.getLevel().GetMaxVegetables()>0)
		{
			string textValue="Collect 1 Vegetable";
			// Exactly one gives the singular text; more puts the count in the text, so 4 gives
			// "Collect 4 Vegetables".
			if(manager.getLevel().GetMaxVegetables()>1) textValue="Collect "+manager.getLevel().GetMaxVegetables()+" Vegetables";
			if(task1==string.Empty) task1=textValue;
			else if(task2==string.Empty) task2=textValue;
			else if(task3==string.Empty) task3=textValue;
		}

		// Counts for several map item codes are summed; the total only chooses between the
		// singular and the plural label.
		int spiderCount=manager.getLevel().getItemCountInMap(52)+manager.getLevel().getItemCountInMap(55)+
			manager.getLevel().getItemCountInMap(56)+manager.getLevel().getItemCountInMap(57);
		if(spiderCount>0)
		{
			string spiderText="Zap The Spider";
			if(spiderCount>1) spiderText="Zap Spiders";
			if(task1==string.Empty) task1=spiderText;
			else if(task2==string.Empty) task2=spiderText;
			else if(task3==string.Empty) task3=spiderText;
		}
		int witchCount=manager.getLevel().getItemCountInMap(59)+manager.getLevel().getItemCountInMap(60);
		if(witchCount>0)
		{
			string witchText="Defeat The Witch";
			if(witchCount>1) witchText="Defeat Witches";
			if(task1==string.Empty) task1=witchText;
			else if(task2==string.Empty) task2=witchText;
			else if(task3==string.Empty) task3=witchText;
		}

		int ghostCount=manager.getLevel().getItemCountInMap(58)+manager.getLevel().getItemCountInMap(61)+manager.getLevel().getItemCountInMap(62);
		if(ghostCount>0)
		{
			string ghostText="Banish The Ghost";
			if(ghostCount>1) ghostText="Banish Ghosts";
			if(task1==string.Empty) task1=ghostText;
			else if(task2==string.Empty) task2=ghostText;
			else if(task3==string.Empty) task3=ghostText;
		}

		if(manager.getLevel().GetLevelTargetFish()>0)
		{
			string fishText="Catch "+manager.getLevel().GetLevelTargetFish()+" Fish";
			if(task1==string.Empty) task1=fishText;
			else if(task2==string.Empty) task2=fishText;
			else if(task3==string.Empty) task3=fishText;
		}

		int seahorseCount=manager.getLevel().getItemCountInMap(67);
		if(seahorseCount>0)
		{
			string seahorseText="Stop the Seahorse";
			if(seahorseCount>1) seahorseText="Stop Seahorses";
			if(task1==string.Empty) task1=seahorseText;
			else if(task2==string.Empty) task2=seahorseText;
			else if(task3==string.Empty) task3=seahorseText;
		}

		int crabCount=manager.getLevel().getItemCountInMap(69);
		if(crabCount>0)
		{
			string crabText="Hunt the Crab";
			if(crabCount>1) crabText="Hunt Crabs";
			if(task1==string.Empty) task1=crabText;
			else if(task2==string.Empty) task2=crabText;
			else if(task3==string.Empty) task3=crabText;
		}

		int pufferfishCount=manager.getLevel().getItemCountInMap(70)+manager.getLevel().getItemCountInMap(71);
		if(pufferfishCount>0)
		{
			string pufferfishText="Hunt the Pufferfish";
			if(pufferfishCount>1) pufferfishText="Hunt Pufferfish";
			if(task1==string.Empty) task1=pufferfishText;
			else if(task2==string.Empty) task2=pufferfishText;
			else if(task3==string.Empty) task3=pufferfishText;
		}
		
		// taskCount is derived from which slots are filled and relies on the in-order fill: task1
		// and task2 give 2, all three give 3.
		if(task1!=string.Empty && task2!=string.Empty) 
		{
			taskCount=2;
		}
		if(task1!=string.Empty && task2!=string.Empty && task3!=string.Empty)
		{
			taskCount=3;
		}
		switch(taskCount)
		{
		case 2: 
			Board=Resources.Load("GamePlay/objectives") as Texture;
			break;
		case 3:
			Board=Resources.Load("GamePlay/objectives3") as Texture;
			break;
		default:
			Board=Resources.Load("GamePlay/Objective") as Texture;
			break;
		}

		// The board spans 80% of the screen width, keeps the texture's aspect and is centred. A
		// 1000-pixel-wide screen with a 500x400 texture gives width 800, height 640 and left 100.
		boardWidth=Screen.width*0.8f;
		boardHeight=Board.height*boardWidth/Board.width;
		boardLeft=(Screen.width-boardWidth)/2;

		// Starts fully above the screen so showObjectives can drop it in.
		yPosition=-Screen.height;

		StartCoroutine(showObjectives());
	}
	
	void OnGUI()
	{
		// Board is null once SlideUp or onExitClick has unloaded it, so drawing stops from then
		// on.
		if(Board==null) return;

		// Unity draws lower depth values on top, so the pause screen at depth 10 covers this
		// board.
		GUI.depth=11;
		GUI.DrawTexture(new Rect(boardLeft,yPosition,boardWidth,boardHeight),Board,ScaleMode.StretchToFill,true);

		string levelText="Level: "+manager.getLevel().getLevel();
		// Level 0 is treated as challenge mode: task1 is overwritten every frame with the
		// challenge text, replacing what Awake chose.
		if(manager.getLevel().getLevel()==0)
		{
			levelText="Challenge Mode";
			task1="Aim for higher score!";
		}
		
		GUIStyle GuiStyle=new GUIStyle();

		// Shared text area for the level title, whose y each layout adjusts. In the one-task
		// layout the task text sits 0.18 board heights below it.
		Rect TaskRect=new Rect(boardLeft+boardWidth*0.13f,yPosition+boardHeight*0.22f,boardWidth*0.77f,boardHeight*0.2f);
		if(taskCount==1)
		{
			if(ShowTasks)
			{
				GuiStyle.normal.textColor=Color.black;
				GuiStyle.fontSize=Mathf.FloorToInt(taskFontSize);
				GuiStyle.alignment=TextAnchor.MiddleCenter;
				GuiStyle.font=font;
				GUI.Label(new Rect(TaskRect.x,TaskRect.y+boardHeight*0.18f,TaskRect.width,TaskRect.height),task1,GuiStyle);
			}
			// The title is drawn in white at four diagonal offsets of one and two pixels, then in
			// black on top, which gives an outlined look.
			GuiStyle.fontSize=Util.getFontSize(Util.FontSizeMode.Bigger);
			GuiStyle.normal.textColor=Color.white;
			GuiStyle.alignment=TextAnchor.MiddleCenter;
			GuiStyle.font=font;
			GUI.Label(new Rect(TaskRect.x+1,TaskRect.y+1,TaskRect.width,TaskRect.height),levelText,GuiStyle);
			GUI.Label(new Rect(TaskRect.x+2,TaskRect.y+2,TaskRect.width,TaskRect.height),levelText,GuiStyle);

			GUI.Label(new Rect(TaskRect.x-1,TaskRect.y-1,TaskRect.width,TaskRect.height),levelText,GuiStyle);
			GUI.Label(new Rect(TaskRect.x-2,TaskRect.y-2,TaskRect.width,TaskRect.height),levelText,GuiStyle);

			GuiStyle.normal.textColor=Color.black;
			GUI.Label(TaskRect,levelText,GuiStyle);

			// Buttons with empty text and a plain style are invisible hit areas over the board
			// art. A click slides the board away unless a video ad is in progress.
			if(GUI.Button(new Rect(boardLeft+boardWidth*0.24f,yPosition+boardHeight*0.8f,boardWidth*0.56f,boardHeight*0.18f),string.Empty,GuiStyle))
			{
				if(allowClick)
				StartCoroutine(SlideUp(0));
			}
		}
		if(taskCount==2)
		{
			if(ShowTasks)
			{
				GuiStyle.normal.textColor=Color.black;
				GuiStyle.fontSize=Mathf.FloorToInt(taskFontSize);
				GuiStyle.alignment=TextAnchor.MiddleCenter;
				GuiStyle.font=font;
				GUI.Label(new Rect(boardLeft+boardWidth*0.13f,yPosition+boardHeight*0.29f,boardWidth*0.77f,boardHeight*0.2f),task1,GuiStyle);
				GUI.Label(new Rect(boardLeft+boardWidth*0.13f,yPosition+boardHeight*0.46f,boardWidth*0.77f,boardHeight*0.2f),task2,GuiStyle);
			}
			// The two- and three-task boards move the title up to leave room for the extra lines.
			TaskRect.y=yPosition+boardHeight*0.15f;
			GuiStyle.fontSize=Util.getFontSize(Util.FontSizeMode.Bigger);
			GuiStyle.normal.textColor=Color.white;
			GuiStyle.alignment=TextAnchor.MiddleCenter;
			GuiStyle.font=font;
			GUI.Label(new Rect(TaskRect.x+1,TaskRect.y+1,TaskRect.width,TaskRect.height),levelText,GuiStyle);
			GUI.Label(new Rect(TaskRect.x+2,TaskRect.y+2,TaskRect.width,TaskRect.height),levelText,GuiStyle);
			
			GUI.Label(new Rect(TaskRect.x-1,TaskRect.y-1,TaskRect.width,TaskRect.height),levelText,GuiStyle);
			GUI.Label(new Rect(TaskRect.x-2,TaskRect.y-2,TaskRect.width,TaskRect.height),levelText,GuiStyle);
			
			GuiStyle.normal.textColor=Color.black;
			GUI.Label(TaskRect,levelText,GuiStyle);

			if(GUI.Button(new Rect(boardLeft+boardWidth*0.25f,yPosition+boardHeight*0.82f,boardWidth*0.55f,boardHeight*0.17f),string.Empty,GuiStyle))
			{
				if(allowClick)
				StartCoroutine(SlideUp(0));
			}
		}
		if(taskCount==3)
		{
			if(ShowTasks)
			{
				GuiStyle.normal.textColor=Color.black;
				GuiStyle.fontSize=Mathf.FloorToInt(taskFontSize);
				GuiStyle.alignment=TextAnchor.MiddleCenter;
				GuiStyle.font=font;
				GUI.Label(new Rect(boardLeft+boardWidth*0.13f,yPosition+boardHeight*0.27f,boardWidth*0.77f,boardHeight*0.2f),task1,GuiStyle);
				GUI.Label(new Rect(boardLeft+boardWidth*0.13f,yPosition+boardHeight*0.42f,boardWidth*0.77f,boardHeight*0.2f),task2,GuiStyle);
				GUI.Label(new Rect(boardLeft+boardWidth*0.13f,yPosition+boardHeight*0.56f,boardWidth*0.77f,boardHeight*0.2f),task3,GuiStyle);
			}

			TaskRect.y=yPosition+boardHeight*0.2f;
			GuiStyle.fontSize=Util.getFontSize(Util.FontSizeMode.Bigger);
			// The net title offset is 0.2 - 0.05 = 0.15 board heights, the same as in the two-task
			// layout.
			TaskRect.y-=boardHeight*0.05f;
			GuiStyle.normal.textColor=Color.white;
			GuiStyle.alignment=TextAnchor.MiddleCenter;
			GuiStyle.font=font;
			
			GUI.Label(new Rect(TaskRect.x+1,TaskRect.y+1,TaskRect.width,TaskRect.height),levelText,GuiStyle);
			GUI.Label(new Rect(TaskRect.x+2,TaskRect.y+2,TaskRect.width,TaskRect.height),levelText,GuiStyle);
			
			GUI.Label(new Rect(TaskRect.x-1,TaskRect.y-1,TaskRect.width,TaskRect.height),levelText,GuiStyle);
			GUI.Label(new Rect(TaskRect.x-2,TaskRect.y-2,TaskRect.width,TaskRect.height),levelText,GuiStyle);

			GuiStyle.normal.textColor=Color.black;
			GUI.Label(TaskRect,levelText,GuiStyle);

			if(GUI.Button(new Rect(boardLeft+boardWidth*0.24f,yPosition+boardHeight*0.82f,boardWidth*0.54f,boardHeight*0.17f),string.Empty,GuiStyle))
			{
				if(allowClick)
				StartCoroutine(SlideUp(0));
			}
		}

		// The cast keeps the ratio fractional; integer division would give 0 for a texture wider
		// than it is tall.
		float videoBoxRatio = VideoAdPlay.height / (float)VideoAdPlay.width;
		bool videoAdAvailable = false;
		// The ad button shows only when an ad rotator exists, no reward has been given for this
		// board yet and a video is loaded.
		if (Elreno.Adrotator.MyAdRotator.current != null)
		{
			if (GameManager.getInstance().AddVideoAdRuby)
			{
				videoAdAvailable = false;
			}
			else
			{
				if (Elreno.Adrotator.MyAdRotator.current.IsVideoLoaded())
				{
					videoAdAvailable = true;
				}
			}
		}

		if (videoAdAvailable)
		{
			// Placed at 0.98 board heights, just below the board, with its height taken from the
			// button texture's aspect.
			Rect videoBox = new Rect(boardLeft + boardWidth * 0.22f, yPosition + boardHeight * 0.98f, boardWidth * 0.65f, boardWidth * 0.65f * videoBoxRatio); 
			GUI.DrawTexture(videoBox, VideoAdPlay, ScaleMode.StretchToFill, true);

			if (GUI.Button(videoBox, string.Empty, GuiStyle))
			{
				if (allowClick)
				{
					// Cleared before the coroutine starts so clicks in later frames cannot start
					// another ad; WatchVideoAd sets it back.
					allowClick = false;
					StartCoroutine(WatchVideoAd());
				}
			}
		}
	}

	/// <summary>
	/// Shows the video, and half a second later withholds the reward only if the rotator reports it
	/// neither playing nor watched. On reward it sets AddVideoAdRuby, which also hides the ad
	/// button in OnGUI, and closes the board after 0.2 s. allowClick is restored on every path,
	/// including when no video is loaded.
	/// </summary>
	IEnumerator WatchVideoAd()
	{
		if (Elreno.Adrotator.MyAdRotator.current != null)
		{
			if (Elreno.Adrotator.MyAdRotator.current.IsVideoLoaded())
			{
				SoundManager.current.PlayClickSound();
				yield return new WaitForSeconds(0.1f);

				// Cleared before showing so that a flag left over from an earlier ad cannot count
				// as watched.
				Elreno.Adrotator.MyAdRotator.current.VideoAdWatched = false;
				float startTime = Time.realtimeSinceStartup;

				Elreno.Adrotator.MyAdRotator.current.ShowVideo();
				yield return new WaitForSeconds(0.5f);

				bool giveReward = true;
				if (!Elreno.Adrotator.MyAdRotator.current.IsVideoPlaying && !Elreno.Adrotator.MyAdRotator.current.VideoAdWatched)
				{
					giveReward = false;
				}

				yield return new WaitForSeconds(0.5f);

				if (giveReward)
				{
					GameManager.getInstance().AddVideoAdRuby = true;
					StartCoroutine(SlideUp(0.2f));
				}
			} 
		}

		allowClick = true;
		yield return null;
	}
	
	/// <summary>
	/// Drops the board by boardHeight/30 per frame from -Screen.height until its top reaches 0,
	/// snapping to 0 to remove any overshoot. It then reveals the tasks and grows their font from 1
	/// up to the medium size.
	/// </summary>
	IEnumerator showObjectives()
	{
		SoundManager.current.PlayBoardDropSound();
		while(yPosition<0)
		{
			yPosition+=boardHeight/dropFrames;
			yield return 0;
		}
		yPosition=0;

		taskFontSize=1;
		ShowTasks=true;
		yield return new WaitForSeconds(0.01f);
		int maxFontSize=Util.getFontSize(Util.FontSizeMode.Medium);
		while(taskFontSize<maxFontSize)
		{
			// The growth rate is Screen.width/5 (integer division) per second. On a
			// 1000-pixel-wide screen the font grows by 200 per second, clamped at the maximum.
			float newValue=taskFontSize+Screen.width/5*Time.deltaTime;
			if(newValue>maxFontSize) newValue=maxFontSize;
			taskFontSize=newValue;
			yield return 0;
		}
		yield return 0;
		
	}	

	/// <summary>
	/// isClosing lets only the first call act, and IsActive set to false blocks closing entirely.
	/// The board rises by the same per-frame step as the drop until it is fully above the screen;
	/// then its texture is unloaded and the object destroyed.
	/// </summary>
	IEnumerator SlideUp(float delay)
	{
		if(!isClosing && IsActive)
		{
			isClosing=true;
			SoundManager.current.PlayClickSound();
			if(delay>0)
			{
				yield return new WaitForSeconds(delay);
			}
			while (yPosition>-Screen.height)
			{
				yPosition-=boardHeight/dropFrames;
				yield return 0;
			}
			Resources.UnloadAsset(Board);
			Board=null;
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
			Destroy(this.gameObject); 
		}
		yield return 0;
	}

	/// <summary>
	/// IsExiting guards against repeated Escape presses starting several scene loads.
	/// </summary>
	IEnumerator onExitClick()
	{
		if(!IsExiting)
		{
			IsExiting=true;
			SoundManager.current.PlayClickSound();
			// Unloading first makes OnGUI stop drawing during the half-second wait before the
			// scene changes.
			Resources.UnloadAsset(Board);
			Board=null;
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
			yield return new WaitForSeconds(0.5f);
			manager.Kill();
			SceneManager.LoadScene("LevelMap"); 
		}
	}
}
