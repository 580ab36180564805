using UnityEngine;

/// <summary>
/// A creature of the ghost grid: each juice or jug blast on its cell takes one health, and with
/// none left it leaves the board.
/// </summary>
public class Creature : MonoBehaviour
{
    public GameObject DestroyEffect;
    public AudioClip HitSound;
    public AudioClip KillSound;
    public int column;
    public int row;
    public int health = 2;
    protected GameManager manager;

    void Awake()
    {
        manager = GameManager.getInstance();
    }

    protected virtual void Start()
    {
        manager.getLevel().setGhostLocation(column, row, this.gameObject);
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
        Leave();
        Destroy(this.gameObject);
    }

    /// <summary>Frees the cell in the ghost grid and, where it stands there too, in the object grid.</summary>
    protected virtual void Leave()
    {
        manager.getLevel().setGhostLocation(column, row, null);
        if (manager.getLevel().getGameObjectAtLocation(column, row) == this.gameObject)
        {
            manager.getLevel().setGameObjectLocation(column, row, null);
        }
    }
}
