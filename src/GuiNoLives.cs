/*
 * Shows a full-screen no-lives image with one button. Clicking it plays the click sound, waits 0.3
 * s, kills the game manager and loads the level map, and isExitClicked makes this run only once.
 */
using UnityEngine;
using System.Collections;

public class GuiNoLives : MonoBehaviour {
	private GameManager manager;
	public Texture Background;
	private bool isExitClicked;
	
	public AudioClip ClickSound;
	
	void Awake () {
		
		manager=GameManager.getInstance();
	}
	
	void OnGUI () {
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Background,ScaleMode.StretchToFill,true);
		
		if(GUI.Button(new Rect(Screen.width*0.29f, Screen.height *0.78f,Screen.width*0.41f, Screen.height*0.16f),string.Empty)){
			if(!isExitClicked){
				StartCoroutine(onExitClick());
			}
		}
	}
	
	IEnumerator onExitClick(){
		if(isExitClicked){
			yield break;
		}
		isExitClicked=true;
		manager.PlaySound(ClickSound,1f);
		yield return new WaitForSeconds(0.3f);
		manager.Kill();
		UnityEngine.SceneManagement.SceneManager.LoadScene("LevelMap");
	}
}
