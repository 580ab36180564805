/*
 * Keeps one instance that survives scene loads; Awake stores it, and getInstance creates one when
 * none exists. Each On method adds one to a PlayerPrefs counter through Count, except the combo,
 * which stores only a new maximum.
 */
using UnityEngine;

/// <summary>
/// Counts the player's feats in PlayerPrefs under "achievement-" and the feat's name, and keeps
/// the best combo.
/// </summary>
public class Achievements : MonoBehaviour
{
    private static Achievements instance;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public static Achievements getInstance()
    {
        if (!instance)
        {
            // AddComponent runs Awake at once on an active object, which sets instance, so the
            // return below gives the new component.
            new GameObject("Achievements").AddComponent<Achievements>();
        }
        return instance;
    }

    void Count(string feat)
    {
        // A missing key reads as 0, so the first call stores 1.
        PlayerPrefs.SetInt("achievement-" + feat, PlayerPrefs.GetInt("achievement-" + feat, 0) + 1);
    }

    public void OnLevelLoad() { Count("level-load"); }
    public void OnBoostUse() { Count("boost"); }
    public void OnJuiceCreate() { Count("juice"); }
    public void OnJugCreate() { Count("jug"); }
    public void OnRubyCreate() { Count("ruby"); }
    public void OnGhostBust() { Count("ghost"); }
    public void OnIceCrash(bool angry) { Count(angry ? "angry-ice" : "ice"); }
    /// <summary>
    /// The level number is not used, so every failure adds to one shared counter.
    /// </summary>
    public void OnLevelFailed(int level) { Count("level-failed"); }

    public void OnLevelCompleted(int level, int score, int stars, int moves, int seconds)
    {
        Count("level-completed");
        if (stars == 3)
        {
            Count("three-stars");
        }
    }

    /// <summary>
    /// Only a new best is stored, e.g. with 5 stored, a combo of 4 keeps 5 and a combo of 6 stores
    /// 6.
    /// </summary>
    public void OnComboCreate(int combo)
    {
        if (combo > PlayerPrefs.GetInt("achievement-combo", 0))
        {
            PlayerPrefs.SetInt("achievement-combo", combo);
        }
    }
}
