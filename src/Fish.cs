using UnityEngine;

/// <summary>
/// A fish that swims along its row across the board and leaves past the far side; a juice or jug
/// blast on it catches it.
/// </summary>
public class Fish : MonoBehaviour
{
    private GameManager manager;
    private bool caught;

    private float speed = 1f;

    void Awake()
    {
        manager = GameManager.getInstance();
    }

    void Update()
    {
        if (manager.GameStatus != GameManager.GameStatusList.Ready)
        {
            return;
        }
        transform.position = new Vector3(transform.position.x + speed * Time.deltaTime, transform.position.y, transform.position.z);
        if (transform.position.x > manager.getLevel().GetColumns() + 5)
        {
            Destroy(this.gameObject);
        }
    }

    public void OnHit()
    {
        if (!caught)
        {
            caught = true;
            manager.getLevel().SetFishCount(manager.getLevel().GetFishCount() - 1);
            Destroy(this.gameObject);
        }
    }
}
