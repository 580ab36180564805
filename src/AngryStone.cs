using UnityEngine;

/// <summary>
/// A stone that takes one health a hit and leaves at none.
/// </summary>
public class AngryStone : MonoBehaviour
{
    private GameManager manager;

    public int column;
    public int row;
    public int health = 3;

    void Awake()
    {
        manager = GameManager.getInstance();
    }

    public void OnHit()
    {
        health--;
        if (health <= 0)
        {
            manager.getLevel().setLevelMapItemAtLocation(column, row, (int)Tile.TileType.empty);
            manager.getLevel().setGameObjectLocation(column, row, null);
            Destroy(this.gameObject);
        }
    }
}
