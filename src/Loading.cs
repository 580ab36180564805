using UnityEngine;

/// <summary>
/// The loading screen shown while a scene loads; the scene that has finished loading hides it.
/// </summary>
public class Loading : MonoBehaviour
{
    private static Loading instance;

    void Awake()
    {
        instance = this;
    }

    public static Loading getInstance()
    {
        return instance;
    }

    public void Hide()
    {
        Destroy(gameObject);
    }
}
