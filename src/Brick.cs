using UnityEngine;

public class Brick : MonoBehaviour
{
    public int column;
    public int row;
    public int health;
    public string color = string.Empty;

    public void onHit()
    {
    }
}
