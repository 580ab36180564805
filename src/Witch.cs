using UnityEngine;

public class Witch : MonoBehaviour
{
    public int column;
    public int row;
    public bool IsAngry;

    public void OnHit()
    {
    }
}
