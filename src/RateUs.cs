using UnityEngine;

public class RateUs : MonoBehaviour
{
    public const string RateSaveKey = "rate";
}
