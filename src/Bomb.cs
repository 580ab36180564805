using UnityEngine;
using System.Collections;

/// <summary>
/// A fruit that counts down one a move made, with its count drawn over it; at none it explodes and
/// the level is failed. A bomb given no phase takes the level's.
/// </summary>
public class Bomb : MonoBehaviour
{
    private GameManager manager;
    private Fruit fruit;
    private int phase = -1;
    private int moves;

    public bool isExploded;
    public Font font;

    void Awake()
    {
        manager = GameManager.getInstance();
        fruit = GetComponent<Fruit>();
    }

    void Start()
    {
        if (phase < 0)
        {
            SetPhase(manager.getLevel().getBombsPhase());
        }
    }

    public void SetPhase(int newPhase)
    {
        phase = newPhase;
        moves = manager.getLevel().getMoves();
    }

    void Update()
    {
        // Moves fall by one a move made, also on levels without a move limit.
        int movesNow = manager.getLevel().getMoves();
        if (movesNow < moves && !fruit.isDestroyed() && !isExploded)
        {
            phase -= moves - movesNow;
            // The first bomb to go off ends play, so no other one explodes with it.
            if (phase <= 0 && manager.GameStatus == GameManager.GameStatusList.Ready)
            {
                StartCoroutine(Explode());
            }
        }
        moves = movesNow;
    }

    IEnumerator Explode()
    {
        isExploded = true;
        manager.OnBombExplode();
        yield return new WaitForSeconds(1f);
        manager.GameOver();
    }

    void OnGUI()
    {
        if (fruit.isDestroyed() || manager.GameStatus != GameManager.GameStatusList.Ready)
        {
            return;
        }
        GUIStyle style = new GUIStyle();
        style.font = font;
        style.fontSize = Util.getFontSize(Util.FontSizeMode.Medium);
        style.alignment = TextAnchor.MiddleCenter;
        style.normal.textColor = Color.white;
        Vector3 point = Camera.main.WorldToScreenPoint(transform.position);
        GUI.Label(new Rect(point.x - style.fontSize, Screen.height - point.y - style.fontSize, style.fontSize * 2, style.fontSize * 2), phase.ToString(), style);
    }
}
