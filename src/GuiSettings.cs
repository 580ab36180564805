/*
 * Settings dialog drawn over a gray full-screen layer, with sound and music volume in steps of 20,
 * a Facebook connect or logout button and a close button. Volume changes write to LevelFactory and
 * are saved at once. Logout goes through a confirmation box that replaces the board's buttons
 * while it is shown. Closing re-enables parentMenu when one is assigned and destroys this object.
 */
using UnityEngine;

public class GuiSettings : MonoBehaviour {

	public Texture Background;
	public Texture GrayBackground;

	public Texture FacebookConnect;
	public Texture FacebookLogout;
	public Texture ConfirmLogout;

	/// <summary>
	/// While true, only the confirmation box's two buttons are live, because the board's buttons
	/// are not drawn.
	/// </summary>
	private bool showConfirmLogout = false;

	/// <summary>
	/// Indexed by volume/20, so volumes 0 to 100 use entries 0 to 5 and six entries are needed; a
	/// volume of 60 shows entry 3.
	/// </summary>
	public Texture[] VolumeBars;
	public Texture MuteIcon;

	public MenuGui parentMenu;
	
	void Update()
	{
		if(Application.platform==RuntimePlatform.WindowsEditor || Application.platform==RuntimePlatform.WindowsPlayer)
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				CloseSettings();
			}
		}
	}

	void OnGUI()
	{
		// Depth 0 draws above GUI that has higher depth values.
		GUI.depth=0;
		GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),GrayBackground,ScaleMode.StretchToFill,true);

		float boardWidth=Screen.width*0.9f;
		// The board is 90% of the screen width, takes its height from the texture's aspect and is
		// centred both ways.
		float boardHeight=boardWidth*Background.height/Background.width;
		Rect BoardRect=new Rect((Screen.width-boardWidth)/2,(Screen.height-boardHeight)/2,boardWidth,boardHeight);
		GUI.DrawTexture(BoardRect,Background,ScaleMode.ScaleToFit,true);

		GUIStyle GUIStyle=new GUIStyle();

		//Volume Bar
		GUI.DrawTexture(new Rect(BoardRect.x+BoardRect.width*0.46f,BoardRect.y+BoardRect.height*0.22f,BoardRect.width*0.3f,BoardRect.width*0.1f),VolumeBars[Mathf.FloorToInt(LevelFactory.SoundVolume/20)],ScaleMode.StretchToFill,true);
		GUI.DrawTexture(new Rect(BoardRect.x+BoardRect.width*0.46f,BoardRect.y+BoardRect.height*0.38f,BoardRect.width*0.3f,BoardRect.width*0.1f),VolumeBars[Mathf.FloorToInt(LevelFactory.MusicVolume/20)],ScaleMode.StretchToFill,true);
		
		if(LevelFactory.SoundVolume==0)
		{
			GUI.DrawTexture(new Rect(BoardRect.x+BoardRect.width*0.1f,BoardRect.y+BoardRect.height*0.2f,BoardRect.width*0.14f,BoardRect.width*0.14f),MuteIcon,ScaleMode.ScaleToFit,true);
		}
		if(LevelFactory.MusicVolume==0)
		{
			GUI.DrawTexture(new Rect(BoardRect.x+BoardRect.width*0.1f,BoardRect.y+BoardRect.height*0.36f,BoardRect.width*0.14f,BoardRect.width*0.14f),MuteIcon,ScaleMode.ScaleToFit,true);
		}

		if (showConfirmLogout)
		{
			// A second gray layer dims the board under the confirmation box, which is centred and
			// then shifted down by 5% of the screen height.
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), GrayBackground, ScaleMode.StretchToFill, true);

			float confirmWidth = Screen.width * 0.7f;
			float confirmHeight = confirmWidth * ConfirmLogout.height / ConfirmLogout.width;
			Rect confirmRect = new Rect((Screen.width - confirmWidth) / 2, (Screen.height - confirmHeight) / 2 + (Screen.height * 0.05f), confirmWidth, confirmHeight);
			GUI.DrawTexture(confirmRect, ConfirmLogout, ScaleMode.StretchToFill, true);

			// The left button only dismisses the box.
			if (GUI.Button(new Rect(confirmRect.x + (confirmRect.width * 0.25f), confirmRect.y + (confirmRect.height * 0.65f), confirmRect.width * 0.2f, confirmRect.width * 0.2f), string.Empty, GUIStyle))
			{
				showConfirmLogout = false;
				SoundManager.current.PlayClickSound();
			}

			// The right button logs out through MenuGui.current and then closes the whole settings
			// dialog.
			if (GUI.Button(new Rect(confirmRect.x + (confirmRect.width * 0.54f), confirmRect.y + (confirmRect.height * 0.65f), confirmRect.width * 0.2f, confirmRect.width * 0.2f), string.Empty, GUIStyle))
			{
				SoundManager.current.PlayClickSound();
				MenuGui.current.LogoutFacebook();
				showConfirmLogout = false;
				CloseSettings();
			}
		}
		else
		{
			if(GUI.Button(new Rect(BoardRect.x+BoardRect.width*0.32f,BoardRect.y+BoardRect.height*0.76f,BoardRect.width*0.37f,BoardRect.height*0.17f),string.Empty,GUIStyle))
			{
				CloseSettings();
			}

			//Facebook
			Rect facebookRect=new Rect(BoardRect.x+BoardRect.width*0.25f,BoardRect.y+BoardRect.height*0.55f,BoardRect.width*0.5f,BoardRect.width*0.14f);
			// Both the button's art and its action follow the login state, which is checked every
			// frame.
			if(SocialConnect.getInstance().IsLoggedIn())
			{
				GUI.DrawTexture(facebookRect,FacebookLogout,ScaleMode.StretchToFill,true);
				if(GUI.Button(facebookRect,string.Empty,GUIStyle))
				{
					showConfirmLogout = true;
					SoundManager.current.PlayClickSound();
				}
			}
			else
			{
				GUI.DrawTexture(facebookRect,FacebookConnect,ScaleMode.StretchToFill,true);
				if(GUI.Button(facebookRect,string.Empty,GUIStyle))
				{
					SoundManager.current.PlayClickSound();
					MenuGui.current.ConnectFacebook();
				}

			}



			//sound Adjustment
			if(GUI.Button(new Rect(BoardRect.x+BoardRect.width*0.3f,BoardRect.y+BoardRect.height*0.19f,BoardRect.width*0.16f,BoardRect.width*0.16f),string.Empty,GUIStyle))
			{
				// Each press moves the volume by 20, clamps it to 0..100 and saves at once;
				// pressing minus at 0 leaves it at 0.
				LevelFactory.SoundVolume-=20;
				if(LevelFactory.SoundVolume<0) LevelFactory.SoundVolume=0;
				SoundManager.current.PlayClickSound();
				LevelFactory.SaveData();
			}
			if(GUI.Button(new Rect(BoardRect.x+BoardRect.width*0.78f,BoardRect.y+BoardRect.height*0.19f,BoardRect.width*0.16f,BoardRect.width*0.16f),string.Empty,GUIStyle))
			{
				LevelFactory.SoundVolume+=20;
				if(LevelFactory.SoundVolume>100) LevelFactory.SoundVolume=100;
				SoundManager.current.PlayClickSound();
				LevelFactory.SaveData();
			}
			//music Adjustment
			if(GUI.Button(new Rect(BoardRect.x+BoardRect.width*0.3f,BoardRect.y+BoardRect.height*0.36f,BoardRect.width*0.16f,BoardRect.width*0.16f),string.Empty,GUIStyle))
			{
				LevelFactory.MusicVolume-=20;
				if(LevelFactory.MusicVolume<0) LevelFactory.MusicVolume=0;
				SoundManager.current.PlayClickSound();
				LevelFactory.SaveData();
			}
			if(GUI.Button(new Rect(BoardRect.x+BoardRect.width*0.78f,BoardRect.y+BoardRect.height*0.36f,BoardRect.width*0.16f,BoardRect.width*0.16f),string.Empty,GUIStyle))
			{
				LevelFactory.MusicVolume+=20;
				if(LevelFactory.MusicVolume>100) LevelFactory.MusicVolume=100;
				SoundManager.current.PlayClickSound();
				LevelFactory.SaveData();
			}
		}
	}

	private void CloseSettings()
	{
		SoundManager.current.PlayClickSound();
		// parentMenu may be unassigned, so the menu is re-enabled only when it is set.
		if(parentMenu)
		{
			parentMenu.IsActive=true;
		}
		Destroy(this.gameObject);
	}
}
