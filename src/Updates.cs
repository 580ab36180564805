/*
 * Asks a per-platform server for the latest version number and, if it is newer than the running
 * build, slides a tappable board in from the left and keeps it bobbing. Tapping the board opens
 * the platform's store page. Start sizes the board off-screen and may launch CheckUpdates, which
 * sets the static flag that OnGUI reads before it draws. Because the flag is static, a later
 * instance skips the network request and only replays the slide-in.
 */
using UnityEngine;
using System.Collections;

public class Updates : MonoBehaviour
{
	public Texture UpdateBoard;
	private float xPosition;
	/// <summary>
	/// Static, so the value carries over to later instances.
	/// </summary>
	private static float LastUpdateCheck;
	private float direction = 1;

	private Rect boardRect = new Rect(0, 0, 0, 0);
	/// <summary>
	/// Counted in frames, because it is compared against Time.frameCount.
	/// </summary>
	private float checkInterval = 100000;
	private static bool UpdateAvailable = false;

	void Start()
	{
		const float widthPct = 0.4f;
		float width = Screen.width * widthPct;
		// Keeps the texture's aspect ratio: a 512x256 texture on an 800-wide screen gives width
		// 320 and height 160.
		float height = UpdateBoard.height * width / UpdateBoard.width;
		// Setting x to minus the width starts the board just off the left edge.
		boardRect = new Rect(-width, Screen.height * 0.35f, width, height);

		if (UpdateAvailable || LastUpdateCheck == 0 || LastUpdateCheck < (Time.frameCount - checkInterval))
		{
			LastUpdateCheck = Time.frameCount;
			StartCoroutine(CheckUpdates());
		}
	}

	IEnumerator CheckUpdates()
	{
		LastUpdateCheck = Time.frameCount;
		if (UpdateAvailable)
		{
			// Moves 5 units per frame until x is no longer negative.
			while (boardRect.x < 0)
			{
				boardRect.x += 5f;
				yield return null;
			}
		}
		else
		{
			string url = string.Empty;

			if (Application.platform == RuntimePlatform.Android)
			{
				if (LevelFactory.IsForSamsung)
				{
					url = "http://www.updates.example/fruitbump/updates/samsung.php";
				}
				else if (LevelFactory.IsForAmazon)
				{
					url = "http://www.updates.example/fruitbump/updates/amazon.php";
				}
				else
					url = "http://www.updates.example/fruitbump/updates/android.php";
			}

			if (Application.platform == RuntimePlatform.IPhonePlayer)
				url = "http://www.updates.example/fruitbump/updates/iphone.php";

			// On any other platform url stays empty and nothing is requested.
			if (url != string.Empty)
			{
				WWW www = new WWW(url);

				yield return www;

				if (string.IsNullOrEmpty(www.error))
				{
					int version = -1;
					// The response must be a plain integer; any other text is ignored.
					if (int.TryParse(www.text, out version))
					{
						if (version > LevelFactory.version)
						{
							UpdateAvailable = true;
							while (boardRect.x < 0)
							{
								boardRect.x += 5f;
								yield return null;
							}
						}
					}
				}

				www.Dispose();
			}
		}
	}

	void OnGUI()
	{
		if (UpdateAvailable)
		{
			// xPosition swings between about 1 and 10, and boardRect.x moves with it, so the board
			// drifts back and forth by roughly nine units.
			xPosition += 0.1f * direction;
			boardRect.x += 0.1f * direction;

			if (xPosition > 10)
			{
				direction = -1;
			}
			else if (xPosition < 1)
			{
				direction = 1;
			}

			GUI.DrawTexture(boardRect, UpdateBoard, ScaleMode.ScaleToFit, true);
			// A default style draws nothing, so the whole board acts as an invisible tap target.
			GUIStyle buttonStyle = new GUIStyle();
			if (GUI.Button(boardRect, string.Empty, buttonStyle))
			{
				if (Application.platform == RuntimePlatform.Android)
				{
					if (LevelFactory.IsForAmazon)
					{
						Application.OpenURL("amzn://apps/android?asin=B00DWZ3S90");
					}
					else if (LevelFactory.IsForSamsung)
					{
						Application.OpenURL("samsungapps://ProductDetail/com.FruitBump");
					}
					else
					{
						Application.OpenURL("market://details?id=com.FruitBump");
					}
				}
				if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
					Application.OpenURL("https://itunes.apple.com/us/app/fruit-bump/id674542013?ls=1&mt=8");
				}
			}
		}
	}
}
