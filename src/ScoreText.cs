/*
 * Shows one text for a second while it drifts upward, then deactivates its object. Both public
 * calls go through Show, which resets the timer and position; Update counts down and moves the
 * text, and OnGUI draws it there.
 */
using UnityEngine;

/// <summary>
/// Points over a cell, or a feedback word in the middle of the screen, shown for about a second;
/// then the text deactivates itself so the pool can reuse it.
/// </summary>
public class ScoreText : MonoBehaviour
{
    public Font font;

    private static readonly string[] Messages = { "Good!", "Nice!", "Great!", "Excellent!", "Amazing!", "Awesome!", "Incredible!", "Level Cleared!", "No More Moves!" };

    private string text;
    private Vector2 position;
    private float timeLeft;

    public void ShowScore(int score, float col, float row)
    {
        Vector3 point = Camera.main.WorldToScreenPoint(new Vector3(col, row, 0f));
        // GUI coordinates count y from the top, so the screen point's y is flipped.
        Show(score.ToString(), new Vector2(point.x, Screen.height - point.y));
    }

    public void ShowMessage(int messageId)
    {
        // Ids past the table become minute counts: 9 gives "1 Minute", 10 gives "2 Minutes".
        string message = messageId < Messages.Length ? Messages[messageId] : (messageId - 8) + (messageId == 9 ? " Minute" : " Minutes");
        Show(message, new Vector2(Screen.width / 2f, Screen.height / 2f));
    }

    void Show(string message, Vector2 screenPosition)
    {
        text = message;
        position = screenPosition;
        timeLeft = 1f;
    }

    void Update()
    {
        timeLeft -= Time.deltaTime;
        // Rises by 5% of the screen height each second.
        position.y -= Screen.height * 0.05f * Time.deltaTime;
        if (timeLeft <= 0f)
        {
            gameObject.SetActive(false);
        }
    }

    void OnGUI()
    {
        GUI.depth = 11;
        GUIStyle style = new GUIStyle();
        style.font = font;
        style.fontSize = Util.getFontSize(Util.FontSizeMode.Big);
        style.alignment = TextAnchor.MiddleCenter;
        style.normal.textColor = Color.white;
        // A screen-wide box centred on position.x and two font sizes tall keeps the text centred
        // on the point.
        GUI.Label(new Rect(position.x - Screen.width / 2f, position.y - style.fontSize, Screen.width, style.fontSize * 2), text, style);
    }
}
