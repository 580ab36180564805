/*
 * Coral sits on one board cell and, once its timer and the cooldown shared by all coral allow,
 * calls SpreadCoral on one eligible neighbouring fruit. It only spreads while the game is Ready,
 * moves are allowed and no swap is running. Each hit lowers its health and switches it to the
 * small material at one health. At zero health, or when destroyNow is set, it clears its map and
 * object cells and destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Coral that now and then spreads onto a neighbouring fruit. It leaves when its health runs out,
/// or at once when destroyNow is set.
/// </summary>
public class Coral : MonoBehaviour
{
    private GameManager manager;
    /// <summary>
    /// Static, so all coral shares one cooldown, as ice cubes do.
    /// </summary>
    private static float LastSpreadTime = 0;
    private float counter = 0;
    private float spreadTime = 6.0f;

    public Material CoralMaterial;
    public Material SmallCoralMaterial;

    public int column;
    public int row;
    public int health = 2;

    void Awake()
    {
        manager = GameManager.getInstance();
    }

    void Start()
    {
        // Higher difficulty spreads faster: difficulty 5 gives 6 seconds and difficulty 0 gives
        // 11.
        spreadTime = 6 + (5 - manager.getLevel().getDifficulty());
        UpdateTexture();
    }

    void Update()
    {
        counter += Time.deltaTime;
        // counter is never reset, so after the first spreadTime seconds this coral tries every
        // frame, held back only by the shared LastSpreadTime, which Spread moves only when it
        // succeeds.
        if (counter > spreadTime && LastSpreadTime < Time.fixedTime - spreadTime)
        {
            Spread();
        }
    }

    private void Spread()
    {
        if (manager.GameStatus == GameManager.GameStatusList.Ready && manager.allowMove && !manager.isSwapping)
        {
            List<Fruit> fruits = manager.getLevel().getNeighborFruits(column, row, false);
            for (int i = 0; i < fruits.Count; i++)
            {
                Fruit fruit = fruits[i];
                int code = manager.getLevel().getLevelMapItemAtLocation(fruit.column, fruit.row);
                // Only a landed plain fruit on map codes 1 to 5 can take coral; the first such
                // neighbour wins and the shared cooldown restarts.
                if (!fruit.isBomb() && !fruit.isCherry() && !fruit.isLocked() && !fruit.isDestroyed() && fruit.isLanded && code >= 1 && code <= 5)
                {
                    LastSpreadTime = Time.fixedTime;
                    fruit.SpreadCoral();
                    break;
                }
            }
        }
    }

    public void UpdateTexture()
    {
        GetComponent<Renderer>().material = health > 1 ? CoralMaterial : SmallCoralMaterial;
    }

    public void onHit(bool destroyNow)
    {
        health--;
        if (health <= 0 || destroyNow)
        {
            // Both the code map and the object grid are cleared, so the cell reads as empty to the
            // level again.
            manager.getLevel().setLevelMapItemAtLocation(column, row, (int)Tile.TileType.empty);
            manager.getLevel().setGameObjectLocation(column, row, null);
            Destroy(this.gameObject);
        }
        else
        {
            UpdateTexture();
        }
    }
}
