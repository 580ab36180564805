using UnityEngine;

/// <summary>
/// A wall that heals one stage, with its sound, when it has not been hit for a while.
/// </summary>
public class AngryWall : MonoBehaviour
{
    private GameManager manager;
    private int maxHealth;
    private float counter = 0;
    private float healTime = 8.0f;

    public int column;
    public int row;
    public int health = 3;

    void Awake()
    {
        manager = GameManager.getInstance();
    }

    void Start()
    {
        maxHealth = health;
        // Harder levels heal sooner, e.g. difficulty 3 gives 5 + 2 = 7 seconds.
        healTime = 5 + (5 - manager.getLevel().getDifficulty());
    }

    void Update()
    {
        if (health < maxHealth && manager.GameStatus == GameManager.GameStatusList.Ready)
        {
            counter += Time.deltaTime;
            if (counter > healTime)
            {
                counter = 0;
                health++;
                manager.OnWallHeal();
            }
        }
    }

    public void OnHit()
    {
        counter = 0;
        health--;
        if (health <= 0)
        {
            manager.getLevel().setLevelMapItemAtLocation(column, row, (int)Tile.TileType.empty);
            manager.getLevel().setGameObjectLocation(column, row, null);
            Destroy(this.gameObject);
        }
    }
}
