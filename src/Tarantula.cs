using UnityEngine;

public class Tarantula : MonoBehaviour
{
    public int column;
    public int row;
    public bool Running;

    public void OnHit()
    {
    }
}
