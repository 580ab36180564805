using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses fruits, score texts and effects. The effect arrays hold one prefab per fruit kind, in the
/// order of GameManager.fruits.
/// </summary>
public class PoolManager : MonoBehaviour
{
    private static PoolManager instance;

    public GameObject ScoreTextPrefab;
    public GameObject[] PopEffects;
    public GameObject[] GlassExplosionEffects;
    public GameObject[] JugExplosionEffects;
    public GameObject GlassShatterEffect;
    public GameObject JugShatterEffect;

    private List<Fruit> fruits = new List<Fruit>();
    private List<ScoreText> scoreTexts = new List<ScoreText>();
    private Dictionary<GameObject, List<UVAnimation>> effects = new Dictionary<GameObject, List<UVAnimation>>();

    void Awake()
    {
        instance = this;
    }

    public static PoolManager getInstance()
    {
        return instance;
    }

    GameObject FruitPrefab(string tag)
    {
        return System.Array.Find(GameManager.getInstance().fruits, prefab => prefab.tag == tag);
    }

    /// <summary>
    /// A cached fruit of that tag, reset for play, else a new one.
    /// </summary>
    public Fruit getFruit(string tag)
    {
        fruits.RemoveAll(cached => !cached);
        Fruit fruit = fruits.Find(cached => cached.tag == tag);
        if (!fruit)
        {
            return Instantiate(FruitPrefab(tag), new Vector3(0f, 0f, 1f), Quaternion.identity).GetComponent<Fruit>();
        }

        fruits.Remove(fruit);
        fruit.destroyed = false;
        fruit.isLanded = false;
        fruit.powerUp = 0;
        fruit.BonusPowerUp = 0;
        fruit.TimeBonus = false;
        if (fruit.TimeBonusInstance)
        {
            Destroy(fruit.TimeBonusInstance);
        }
        fruit.hintActive = false;
        fruit.SwapMode = false;
        fruit.DoNotDestroy = false;
        fruit.accelerator = 0;
        fruit.GetComponent<Renderer>().enabled = true;
        fruit.transform.localScale = FruitPrefab(tag).transform.localScale;
        fruit.Init();
        return fruit;
    }

    /// <summary>
    /// Deactivates the fruit for reuse. Bombs, cherries, vegetables and rubies are destroyed
    /// instead: their tags are not those of a fruit kind.
    /// </summary>
    public void cacheFruit(Fruit fruit)
    {
        if (fruit.isBomb() || fruit.isCherry() || fruit.IsVegetable || fruit.tag == "ruby")
        {
            Destroy(fruit.gameObject);
            return;
        }
        fruit.gameObject.SetActive(false);
        if (!fruits.Contains(fruit))
        {
            fruits.Add(fruit);
        }
    }

    public ScoreText getScoreText()
    {
        scoreTexts.RemoveAll(text => !text);
        ScoreText scoreText = scoreTexts.Find(text => !text.gameObject.activeSelf);
        if (!scoreText)
        {
            scoreText = Instantiate(ScoreTextPrefab, transform.position, Quaternion.identity).GetComponent<ScoreText>();
            scoreTexts.Add(scoreText);
        }
        return scoreText;
    }

    GameObject KindEffect(GameObject[] prefabs, string tag)
    {
        int kind = System.Array.IndexOf(GameManager.getInstance().fruits, FruitPrefab(tag));
        return kind >= 0 && kind < prefabs.Length ? prefabs[kind] : null;
    }

    public UVAnimation getPopEffect(string tag) { return getEffect(KindEffect(PopEffects, tag)); }
    public UVAnimation getGlassExplosionEffect(string tag) { return getEffect(KindEffect(GlassExplosionEffects, tag)); }
    public UVAnimation getJugExplosionEffect(string tag) { return getEffect(KindEffect(JugExplosionEffects, tag)); }
    public UVAnimation getGlassShatterEffect() { return getEffect(GlassShatterEffect); }
    public UVAnimation getJugShatterEffect() { return getEffect(JugShatterEffect); }

    /// <summary>
    /// A paused effect of that prefab that is free, else a new one, hidden and paused until the
    /// caller plays it.
    /// </summary>
    UVAnimation getEffect(GameObject prefab)
    {
        if (!prefab)
        {
            return null;
        }
        List<UVAnimation> pool;
        if (!effects.TryGetValue(prefab, out pool))
        {
            pool = effects[prefab] = new List<UVAnimation>();
        }
        pool.RemoveAll(effect => !effect);
        UVAnimation free = pool.Find(effect => effect.Paused);
        if (!free)
        {
            free = Instantiate(prefab, transform.position, Quaternion.identity).GetComponent<UVAnimation>();
            free.Paused = true;
            free.GetComponent<Renderer>().enabled = false;
            pool.Add(free);
        }
        return free;
    }
}
