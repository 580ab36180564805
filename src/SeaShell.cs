using UnityEngine;

public class SeaShell : MonoBehaviour
{
    public int column;
    public int row;

    public void OnHit()
    {
    }
}
