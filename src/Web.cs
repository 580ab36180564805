using UnityEngine;

public class Web : MonoBehaviour
{
    public int column;
    public int row;

    public void OnHit()
    {
    }
}
