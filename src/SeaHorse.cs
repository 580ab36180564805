using UnityEngine;

/// <summary>
/// A sea horse on a fruit's cell: each juice or jug blast on it takes one health, and with
/// none left it leaves the board.
/// </summary>
public class SeaHorse : MonoBehaviour
{
    private GameManager manager;
    public GameObject DestroyEffect;
    public AudioClip HitSound;
    public AudioClip KillSound;
    public int column;
    public int row;
    public int health = 2;

    void Awake()
    {
        manager = GameManager.getInstance();
    }

    void Start()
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
        manager.getLevel().setGhostLocation(column, row, null);
        Destroy(this.gameObject);
    }
}
