using UnityEngine;
using System.Collections;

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

    IEnumerator Start()
    {
        Vector3 from = transform.position;
        Vector3 step = (new Vector3(column, row, 0.65f) - from) * (1f / 30f);
        for (int i = 1; i <= 30; i++)
        {
            transform.position = from + step * i;
            yield return null;
        }
    }

    public void OnHit()
    {
        manager.getLevel().setLevelMapItemAtLocation(column, row, (int)Tile.TileType.empty);
        manager.getLevel().setGameObjectLocation(column, row, null);
        Destroy(this.gameObject);
    }
}
