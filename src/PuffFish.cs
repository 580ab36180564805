using UnityEngine;
using System.Collections;

/// <summary>
/// A puffer fish on a fruit's cell. A small one takes one hit; a big one takes two and, when it
/// dies, splits into small ones on the free neighbouring cells, which grow in.
/// </summary>
public class PuffFish : MonoBehaviour
{
    private GameManager manager;
    public GameObject DestroyEffect;
    public AudioClip HitSound;
    public AudioClip KillSound;
    public int column;
    public int row;
    public int health = 2;
    public bool ChildStart;
    public bool BigFish;

    void Awake()
    {
        manager = GameManager.getInstance();
    }

    void Start()
    {
        if (!BigFish)
        {
            health = 1;
        }
        if (ChildStart)
        {
            StartCoroutine(GrowIn());
        }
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
        manager.getLevel().setGameObjectLocation(column, row, null);
        if (BigFish)
        {
            foreach (Fruit fruit in manager.getLevel().getNeighborFruits(column, row, false))
            {
                if (!fruit.isLocked() && !manager.getLevel().getGhostAtLocation(fruit.column, fruit.row))
                {
                    manager.AddSprite("PuffFish", fruit.column, fruit.row, true);
                }
            }
        }
        Destroy(this.gameObject);
    }

    IEnumerator GrowIn()
    {
        Vector3 scale = transform.localScale;
        for (int i = 1; i <= 20; i++)
        {
            transform.localScale = scale * (i / 20f);
            yield return null;
        }
    }
}
