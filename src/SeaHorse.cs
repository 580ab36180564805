using UnityEngine;

public class SeaHorse : MonoBehaviour
{
    public int column;
    public int row;

    public void OnHit()
    {
    }
}
