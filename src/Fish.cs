using UnityEngine;

public class Fish : MonoBehaviour
{
    public void OnHit()
    {
    }
}
