using UnityEngine;

/// <summary>
/// A web over a fruit: the fruit is locked until one hit removes the web.
/// </summary>
public class Web : MonoBehaviour
{
    private GameManager manager;

    public int column;
    public int row;

    void Awake()
    {
        manager = GameManager.getInstance();
    }

    public void OnHit()
    {
        manager.getLevel().setLevelMapItemAtLocation(column, row, (int)Tile.TileType.empty);
        manager.getLevel().setGameObjectLocation(column, row, null);
        Destroy(this.gameObject);
    }
}
