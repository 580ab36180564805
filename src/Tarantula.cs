using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AssemblyCSharp;

/// <summary>
/// A bigger spider with two health. A sitting one holds its cell in the object grid and is hit
/// there; a running one stands in the ghost grid and moves now and then onto a free neighbouring
/// fruit, as a ghost does.
/// </summary>
public class Tarantula : MonoBehaviour
{
    private GameManager manager;
    public GameObject DestroyEffect;
    public AudioClip HitSound;
    public AudioClip KillSound;
    public int column;
    public int row;
    public int health = 2;
    public bool Running;

    private int lastPosX = -1;
    private int lastPosY = -1;
    private int MovingDelay = 6;
    private bool isMoving;

    void Awake()
    {
        manager = GameManager.getInstance();
    }

    void Start()
    {
        // A sitting one is not in the ghost grid too, or each blast would hit it twice.
        if (Running)
        {
            manager.getLevel().setGhostLocation(column, row, this.gameObject);
            InvokeRepeating("RunAround", Random.Range(MovingDelay, MovingDelay + 10), MovingDelay);
        }
    }

    void RunAround()
    {
        Level level = manager.getLevel();
        if (isMoving || manager.GameStatus != GameManager.GameStatusList.Ready)
        {
            return;
        }

        List<Fruit> moves = level.getNeighborFruits(column, row, false).FindAll(fruit => !fruit.isLocked() && !fruit.isDestroyed() && !level.getGhostAtLocation(fruit.column, fruit.row));
        // Never straight back to the cell just left, unless there is no other.
        if (moves.Count > 1)
        {
            moves.RemoveAll(fruit => fruit.column == lastPosX && fruit.row == lastPosY);
        }
        if (moves.Count > 0)
        {
            Fruit target = moves[Random.Range(0, moves.Count)];
            level.setGhostLocation(column, row, null);
            lastPosX = column;
            lastPosY = row;
            column = target.column;
            row = target.row;
            level.setGhostLocation(column, row, this.gameObject);
            StartCoroutine(MoveToPosition());
        }
    }

    IEnumerator MoveToPosition()
    {
        isMoving = true;
        Vector3 from = transform.position;
        Vector3 step = (new Vector3(column, row, from.z) - from) * (1f / 30f);
        for (int i = 1; i <= 30; i++)
        {
            transform.position = from + step * i;
            yield return null;
        }
        isMoving = false;
    }

    public void OnHit()
    {
        health--;
        if (health > 0)
        {
            manager.PlaySound(HitSound, 0.8f);
            return;
        }
        manager.PlaySound(KillSound, 0.8f);
        Instantiate(DestroyEffect, this.transform.position, Quaternion.identity);
        if (Running)
        {
            manager.getLevel().setGhostLocation(column, row, null);
        }
        else
        {
            manager.getLevel().setGameObjectLocation(column, row, null);
            manager.getLevel().setLevelMapItemAtLocation(column, row, (int)Tile.TileType.empty);
        }
        Destroy(this.gameObject);
    }
}
