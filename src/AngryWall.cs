using UnityEngine;

public class AngryWall : MonoBehaviour
{
    public int column;
    public int row;
    public int health;

    public void OnHit()
    {
    }
}
