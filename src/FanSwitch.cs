using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The switch of the level's fans. While it is on the fan sound plays; a hit turns it and every fan
/// off, and they leave the board.
/// </summary>
public class FanSwitch : MonoBehaviour
{
    private GameManager manager;

    public int column;
    public int row;
    public bool Active;

    void Awake()
    {
        manager = GameManager.getInstance();
    }

    void Update()
    {
        if (Active && manager.GameStatus == GameManager.GameStatusList.Ready)
        {
            manager.PlayFanSound(true);
        }
    }

    public void OnHit()
    {
        Active = false;
        manager.PlayFanSound(false);
        Level level = manager.getLevel();
        for (int c = 0; c < level.GetColumns(); c++)
        {
            for (int r = 0; r < level.GetRows(); r++)
            {
                GameObject item = level.getGameObjectAtLocation(c, r);
                Fan fan = item ? item.GetComponent<Fan>() : null;
                if (fan || item == this.gameObject)
                {
                    if (fan)
                    {
                        fan.Active = false;
                    }
                    level.setLevelMapItemAtLocation(c, r, (int)Tile.TileType.empty);
                    level.setGameObjectLocation(c, r, null);
                    Destroy(item);
                }
            }
        }
    }
}
