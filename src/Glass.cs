/*
 * Models a breakable glass tile with up to three tiers of strength. Start applies the starting
 * health and pre-spawns one hidden, paused animation object for each assigned effect prefab. Each
 * onHit plays the effect for the current tier, lowers health by one and, through SetHealth, swaps
 * the material and rewrites this cell in the level map. When health reaches zero the cell is
 * cleared and the object destroyed.
 */
using UnityEngine;

public class Glass: MonoBehaviour
{
    /// <summary>
    /// Fetched in Awake so it is ready when Start calls SetHealth, which writes to the level map.
    /// </summary>
    private GameManager manager;

    /// <summary>
    /// Only 3, 2 and 1 select a material and tile type; a hit that brings it to exactly 0 removes
    /// the glass.
    /// </summary>
    public int health;
    public int column;
    public int row;

    public GameObject effect;

    public Material ChainedGlassMaterial;
    public Material HardGlassMaterial;
    public Material SoftGlassMaterial;

    public GameObject ChainBreakEffectPrefab;
    public GameObject HardGlassHitEffectPrefab;
    public GameObject GlassDestroyEffectPrefab;
    private UVAnimation ChainBreakAnimation;
    private UVAnimation HardGlassAnimation;
    private UVAnimation DestroyAnimation;

    void Awake()
    {
        manager = GameManager.getInstance();
    }

    // Use this for initialization
    void Start ()
    {
        SetHealth (health);

        // Effects share the glass's x and y but sit at a fixed z of 0.8, hidden and paused until a
        // hit plays one.
        Vector3 pos = new Vector3 (transform.position.x, transform.position.y, 0.8f);
        if (ChainBreakEffectPrefab)
        {
            GameObject EffectObj = Instantiate (ChainBreakEffectPrefab, pos, Quaternion.identity);
            EffectObj.GetComponent<Renderer> ().enabled = false;
            ChainBreakAnimation = EffectObj.GetComponent<UVAnimation> ();
            ChainBreakAnimation.Paused = true;
        }
        if (HardGlassHitEffectPrefab)
        {
            GameObject EffectObj = Instantiate (HardGlassHitEffectPrefab, pos, Quaternion.identity);
            EffectObj.GetComponent<Renderer> ().enabled = false;
            HardGlassAnimation = EffectObj.GetComponent<UVAnimation> ();
            HardGlassAnimation.Paused = true;
        }
        if (GlassDestroyEffectPrefab)
        {
            GameObject EffectObj = Instantiate (GlassDestroyEffectPrefab, pos, Quaternion.identity);
            EffectObj.GetComponent<Renderer> ().enabled = false;
            DestroyAnimation = EffectObj.GetComponent<UVAnimation> ();
            DestroyAnimation.Paused = true;
        }
    }

    public void onHit()
    {
        // The effect is chosen by health before the hit: 3 plays the chain break, 2 the hard glass
        // hit and 1 the destroy effect.
        if (health == 3)
        {
            ChainBreakAnimation.Play ();
        }
        else if (health == 2)
        {
            HardGlassAnimation.Play ();
        }
        else if (health == 1)
        {
            DestroyAnimation.Play ();
        }
        // Example: at health 2 the hard glass effect plays, then SetHealth(1) switches to
        // SoftGlassMaterial and marks the cell SoftGlass.
        SetHealth (health - 1);

        if (health == 0)
        {
            manager.getLevel().setLevelMapItemAtLocation(column, row, (int)Tile.TileType.empty); // empty space comes underneath

            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Keeps the material and the level map entry in step with health; values outside 1 to 3 only
    /// store the number.
    /// </summary>
    void SetHealth(int newHealth)
    {
        health = newHealth;

        if (health == 3)
        {
            this.gameObject.GetComponent<Renderer>().material = ChainedGlassMaterial;
            manager.getLevel().setLevelMapItemAtLocation(column, row, (int)Tile.TileType.ChainedGlass);
        }
        else if (health == 2)
        {
            this.gameObject.GetComponent<Renderer>().material = HardGlassMaterial;
            manager.getLevel().setLevelMapItemAtLocation(column, row, (int)Tile.TileType.HardGlass);
        }
        else if (health == 1)
        {
            this.gameObject.GetComponent<Renderer>().material = SoftGlassMaterial;
            manager.getLevel().setLevelMapItemAtLocation(column, row, (int)Tile.TileType.SoftGlass);
        }
    }
}
