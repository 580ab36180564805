using UnityEngine;

/// <summary>
/// The shop board, opened over the game. It offers no purchases here: billing is not in this code.
/// Closing it resumes play when the game had stopped for it.
/// </summary>
public class Shop : MonoBehaviour
{
    public static bool IsShopActive;

    public Texture GrayBackground;
    public Texture Board;

    private GameManager manager;
    private bool resumePlay;

    void Awake()
    {
        IsShopActive = true;
        manager = GameManager.getInstance();
        // The header's buttons set Init to stop play before they open the shop.
        resumePlay = manager.GameStatus == GameManager.GameStatusList.Init;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseShop();
        }
    }

    void OnGUI()
    {
        GUI.depth = 0;
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), GrayBackground, ScaleMode.StretchToFill, true);
        float boardWidth = Screen.width * 0.9f;
        float boardHeight = boardWidth * Board.height / Board.width;
        Rect boardRect = new Rect((Screen.width - boardWidth) / 2, (Screen.height - boardHeight) / 2, boardWidth, boardHeight);
        GUI.DrawTexture(boardRect, Board, ScaleMode.StretchToFill, true);

        if (GUI.Button(new Rect(boardRect.x + boardRect.width * 0.85f, boardRect.y, boardRect.width * 0.15f, boardRect.width * 0.15f), string.Empty, new GUIStyle()))
        {
            CloseShop();
        }
    }

    void CloseShop()
    {
        SoundManager.current.PlayClickSound();
        if (resumePlay)
        {
            manager.GameStatus = GameManager.GameStatusList.Ready;
        }
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        IsShopActive = false;
    }
}
