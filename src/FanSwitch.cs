using UnityEngine;

public class FanSwitch : MonoBehaviour
{
    public int column;
    public int row;
    public bool Active;

    public void OnHit()
    {
    }
}
