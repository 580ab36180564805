using UnityEngine;

public class AngryStone : MonoBehaviour
{
    public int column;
    public int row;
    public int health;

    public void OnHit()
    {
    }
}
