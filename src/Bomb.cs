using UnityEngine;

public class Bomb : MonoBehaviour
{
    public bool isExploded;

    public void SetPhase(int phase)
    {
    }
}
