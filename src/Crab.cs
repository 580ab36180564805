using UnityEngine;

public class Crab : MonoBehaviour
{
    public int column;
    public int row;

    public void OnHit()
    {
    }
}
