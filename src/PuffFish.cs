using UnityEngine;
using System.Collections;

/// <summary>
/// A small puffer fish takes one hit. A big one splits, when it dies, into small ones on the free
/// neighbouring cells, and they grow in.
/// </summary>
public class PuffFish : Creature
{
    public bool ChildStart;
    public bool BigFish;

    protected override void Start()
    {
        if (!BigFish)
        {
            health = 1;
        }
        if (ChildStart)
        {
            StartCoroutine(GrowIn());
        }
        base.Start();
    }

    protected override void Leave()
    {
        base.Leave();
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
