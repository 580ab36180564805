using UnityEngine;

public class PuffFish : MonoBehaviour
{
    public int column;
    public int row;
    public bool ChildStart;
    public bool BigFish;

    public void OnHit()
    {
    }
}
