/*
 * Shows this level's hint image over a full-screen background, and removes itself when no hint
 * texture exists for the level, when Escape is pressed on Android or in the Windows editor, or
 * when the invisible button over the lower part of the image is tapped.
 */
using UnityEngine;

public class GuiHints : MonoBehaviour {
	
	public Texture background;
	private Texture Board;
	private float boardWidth,boardHeight,boardLeft;
	private GameManager manager;
	
	
	// Use this for initialization
	void Awake () {
		manager=GameManager.getInstance();
		Board = Resources.Load("hints/hint"+(manager.getLevel().getLevel()))as Texture2D;
		
	
		if(Board)
		{
	    // The image is 60% of screen width, its height keeps the texture's aspect ratio, and it is
	    // centred horizontally; e.g. a 1000 px wide screen and a 500x400 texture give 600x480 at
	    // left 200.
	    boardWidth=Screen.width*0.6f;
		boardHeight=Board.height*boardWidth/Board.width;
		boardLeft=(Screen.width-boardWidth)/2;
		}
		else
		{
		Resources.UnloadAsset(Board);
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		Destroy(gameObject);
			
		}
	
	}
	
	// Update is called once per frame
	void Update () {
	   if(Application.platform==RuntimePlatform.Android||Application.platform==RuntimePlatform.WindowsEditor)
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
			SoundManager.current.PlayClickSound();
		    Destroy(gameObject);
			}
		}
	}
	
	void OnGUI(){
		GUI.depth=11;
		GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),background);
		Rect rt=new Rect(boardLeft,(Screen.height-50-boardHeight)/2f,boardWidth,boardHeight);
		GUI.DrawTexture(rt,Board,ScaleMode.ScaleToFit, true);
		
		GUIStyle buttonStyle=new GUIStyle();
		
		if(GUI.Button(new Rect(boardLeft+boardWidth*0.29f,rt.y+boardHeight*0.8f,boardWidth*0.38f,Screen.height*0.14f),string.Empty,buttonStyle)){
            
			SoundManager.current.PlayClickSound();
			Destroy (gameObject);
		}
		
	}

}
