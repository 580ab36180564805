/*
 * Pause overlay: while GameManager reports Paused, it draws a full-screen background and three
 * invisible buttons stacked down the screen for resume, retry and exit to the level map. Resume
 * and retry unload the background and destroy this object; Escape on Windows also exits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class GuiPause : MonoBehaviour {

	Texture Background;
	GameManager manager;
	private bool IsExiting;
	
	void Awake()
	{
		manager=GameManager.getInstance();
	}

	void Start()
	{
		// Loaded in Start; OnGUI skips drawing the background while it is null.
		Background=Resources.Load("GamePlay/PauseBackground") as Texture;
	}

	void Update()
	{
		if(Application.platform==RuntimePlatform.WindowsEditor || Application.platform==RuntimePlatform.WindowsPlayer)
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				StartCoroutine(onExitClick());
			}
		}
	}

	void OnGUI()
	{
		// Nothing is drawn or clickable unless the game is paused.
		if(manager.GameStatus==GameManager.GameStatusList.Paused)
		{
			GUI.depth=10;

			float screen_Width=Screen.width;
			float screen_Height=Screen.height;
			if(Background!=null)
				GUI.DrawTexture(new Rect(0,0,screen_Width,screen_Height),Background,ScaleMode.StretchToFill,true);
			
			GUIStyle GuiStyle=new GUIStyle();
			
			
			if(GUI.Button(new Rect(screen_Width*0.28f,screen_Height*0.1f,screen_Width*0.45f,screen_Height*0.14f),string.Empty,GuiStyle))
			{
				SoundManager.current.PlayClickSound();
				manager.GameStatus=GameManager.GameStatusList.Ready;
				CleanUp();
				Destroy(this.gameObject);
			}
			if(GUI.Button(new Rect(screen_Width*0.28f,screen_Height*0.29f,screen_Width*0.45f,screen_Height*0.14f),string.Empty,GuiStyle))
			{
				// Stats are submitted before OnPauseRetry, passing zeros and false alongside the
				// level's number, time limit and moves.
				SocialConnect.getInstance().SubmitStats(manager.getLevel().getLevel(),0,0,false,Mathf.FloorToInt(manager.getLevel().getTimeLimit()),manager.getLevel().getMoves());
				SoundManager.current.PlayClickSound();
				manager.OnPauseRetry();
				CleanUp();
				Destroy(this.gameObject);
			}
			if(GUI.Button(new Rect(screen_Width*0.28f,screen_Height*0.48f,screen_Width*0.45f,screen_Height*0.14f),string.Empty,GuiStyle))
			{
				StartCoroutine(onExitClick());
			}

		}
	}

	void CleanUp()
	{
		Resources.UnloadAsset(Background);
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	IEnumerator onExitClick()
	{
		// Guard so repeated Escape presses or clicks start only one scene load.
		if(!IsExiting)
		{
			IsExiting=true;
			SoundManager.current.PlayClickSound();
			CleanUp();
			yield return new WaitForSeconds(0.5f);
			manager.Kill();
			SceneManager.LoadScene("LevelMap"); 
		}
	}
}
