using UnityEngine;

public class Coral : MonoBehaviour
{
    public int column;
    public int row;
    public int health;

    public void UpdateTexture()
    {
    }

    public void onHit(bool destroyNow)
    {
    }
}
