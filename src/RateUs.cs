using UnityEngine;

/// <summary>
/// Rate window shown over the level-complete board: "rate" opens the store page, "no" keeps it
/// from being offered again; either closes it.
/// </summary>
public class RateUs : MonoBehaviour
{
    public const string RateSaveKey = "rate";
    public Texture GrayBackground;
    public Texture Board;

    void OnGUI()
    {
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), GrayBackground, ScaleMode.StretchToFill, true);

        float boardWidth = Screen.width * 0.8f;
        float boardHeight = boardWidth * Board.height / Board.width;
        Rect boardRect = new Rect((Screen.width - boardWidth) / 2, (Screen.height - boardHeight) / 2, boardWidth, boardHeight);
        GUI.DrawTexture(boardRect, Board, ScaleMode.StretchToFill, true);

        GUIStyle buttonStyle = new GUIStyle();
        // The board's left button is "rate", its right one "no".
        if (GUI.Button(new Rect(boardRect.x + boardRect.width * 0.1f, boardRect.y + boardRect.height * 0.65f, boardRect.width * 0.38f, boardRect.height * 0.25f), string.Empty, buttonStyle))
        {
            SoundManager.current.PlayClickSound();
            Application.OpenURL(Util.GetRateLink());
            Destroy(gameObject);
        }
        if (GUI.Button(new Rect(boardRect.x + boardRect.width * 0.52f, boardRect.y + boardRect.height * 0.65f, boardRect.width * 0.38f, boardRect.height * 0.25f), string.Empty, buttonStyle))
        {
            SoundManager.current.PlayClickSound();
            PlayerPrefs.SetString(RateSaveKey, "no");
            PlayerPrefs.Save();
            Destroy(gameObject);
        }
    }
}
