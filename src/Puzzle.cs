using UnityEngine;

public class Puzzle : MonoBehaviour
{
    public int index;
    public int column;
    public int row;

    public bool isItemFixed()
    {
        return false;
    }

    public void OnHit()
    {
    }
}
