using UnityEngine;

/// <summary>
/// A piece of the level's puzzle. It starts turned and each hit turns it a quarter; when every piece
/// stands upright the puzzle is resolved and the pieces leave.
/// </summary>
public class Puzzle : MonoBehaviour
{
    private GameManager manager;
    private int turns;

    public int index;
    public int column;
    public int row;

    void Awake()
    {
        manager = GameManager.getInstance();
    }

    void Start()
    {
        turns = Random.Range(1, 4);
        transform.rotation = Quaternion.Euler(0f, 0f, turns * 90f);
    }

    public bool isItemFixed()
    {
        return turns == 0;
    }

    public void OnHit()
    {
        turns = (turns + 1) % 4;
        transform.rotation = Quaternion.Euler(0f, 0f, turns * 90f);
        if (isItemFixed())
        {
            foreach (GameObject piece in GameObject.FindGameObjectsWithTag("puzzle"))
            {
                if (!piece.GetComponent<Puzzle>().isItemFixed())
                {
                    return;
                }
            }
            manager.OnPuzzleResolve(true);
        }
    }
}
