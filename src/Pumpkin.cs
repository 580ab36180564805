/*
 * An obstacle that, when Hit is called, grows over ten frames, spawns an explosion, marks its
 * level cell empty and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class Pumpkin : MonoBehaviour
{
    private GameManager manager;
    public int column;
    public int row;
    public GameObject DustEffect;
    public GameObject ExplosionEffect;

    void Awake()
    {
        manager = GameManager.getInstance();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /* Action when pumpkin is clicked (removes pumpkin and replaces with veg on the same channel
     */
    public void Hit()
    {
        // Destruction runs in a coroutine so the grow animation plays first.
        StartCoroutine(HitEffect());
    }

    IEnumerator HitEffect()
    {
        for (int i = 0; i < 10; i++)
        {
            Vector3 scale = transform.localScale;
            scale.x += 0.1f;
            scale.y += 0.1f;
            scale.z = 0.8f;
            transform.localScale = scale;
            yield return null;
        }
        // Hides the pumpkin while its explosion spawns, just in front at z 0.7.
        this.GetComponent<Renderer>().enabled = false;
        Instantiate(ExplosionEffect, new Vector3(this.transform.position.x, this.transform.position.y, 0.7f), Quaternion.identity);
        // Clears the map cell before Destroy, so the level stops listing this tile.
        manager.getLevel().setLevelMapItemAtLocation(column, row, (int)Tile.TileType.empty);
        Destroy(this.gameObject);
        yield return null;
    }

}
