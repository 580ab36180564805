using UnityEngine;

public class StarFish : MonoBehaviour
{
    public int column;
    public int row;

    public void onHit(bool destroyNow)
    {
    }
}
