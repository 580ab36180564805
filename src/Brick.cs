using UnityEngine;

/// <summary>
/// A crate, a wall or a colour box. Each hit takes one health and the map code follows it (health
/// + 19); at none the cell is free again.
/// </summary>
public class Brick : MonoBehaviour
{
    private GameManager manager;

    public int column;
    public int row;
    public int health;
    public string color = string.Empty;

    void Awake()
    {
        manager = GameManager.getInstance();
    }

    public void onHit()
    {
        health--;
        if (health > 0)
        {
            manager.getLevel().setLevelMapItemAtLocation(column, row, health + 19);
        }
        else
        {
            manager.getLevel().setLevelMapItemAtLocation(column, row, (int)Tile.TileType.empty);
            manager.getLevel().setGameObjectLocation(column, row, null);
            Destroy(this.gameObject);
        }
    }
}
