using UnityEngine;

/// <summary>
/// A clam: only juice and jug blasts hit it, and it leaves after two hits.
/// </summary>
public class Clam : MonoBehaviour
{
    private GameManager manager;
    private int health = 2;

    public int column;
    public int row;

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
