using UnityEngine;

/// <summary>
/// A star fish: it leaves after two hits, or at once when destroyNow is set.
/// </summary>
public class StarFish : MonoBehaviour
{
    private GameManager manager;
    private int health = 2;

    public int column;
    public int row;

    void Awake()
    {
        manager = GameManager.getInstance();
    }

    public void onHit(bool destroyNow)
    {
        health--;
        if (health <= 0 || destroyNow)
        {
            manager.getLevel().setLevelMapItemAtLocation(column, row, (int)Tile.TileType.empty);
            manager.getLevel().setGameObjectLocation(column, row, null);
            Destroy(this.gameObject);
        }
    }
}
