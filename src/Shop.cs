using UnityEngine;

public class Shop : MonoBehaviour
{
    public static bool IsShopActive;
}
