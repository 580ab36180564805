using UnityEngine;

/// <summary>
/// A crate that a hit opens into a juice, a jug or a ruby.
/// </summary>
public class MysteryCrate : MonoBehaviour
{
    private static readonly string[] Contents = { "Juice", "Jug", "Ruby" };
    private GameManager manager;

    public int column;
    public int row;

    void Awake()
    {
        manager = GameManager.getInstance();
    }

    public void OnHit()
    {
        manager.getLevel().setGameObjectLocation(column, row, null);
        Destroy(this.gameObject);
        manager.AddSprite(Contents[Random.Range(0, Contents.Length)], column, row);
    }
}
