using UnityEngine;

public class Clam : MonoBehaviour
{
    public int column;
    public int row;

    public void OnHit()
    {
    }
}
