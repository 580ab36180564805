using UnityEngine;

public class MysteryCrate : MonoBehaviour
{
    public int column;
    public int row;

    public void OnHit()
    {
    }
}
