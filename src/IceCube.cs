/*
 * Models an ice block that clears its grid cell when hit and periodically freezes neighboring
 * fruit. Start derives the freeze interval from level difficulty and pre-spawns both destroy
 * effects hidden and paused. Update waits for that interval, then tries to freeze once the
 * interval has also passed since the last freeze by any ice cube. An angry cube freezes every
 * eligible neighbor, a normal one only the first.
 */
using UnityEngine;
using System.Collections.Generic;

public class IceCube: MonoBehaviour
{
    public GameObject DestroyEffectPrefab;
    public GameObject AngryIceDestroyEffect;

    public UVAnimation DestroyEffectAnim;
    public UVAnimation AngryIceDestroyEffectAnim;

    public Material AngryIceMaterial;
    
    public bool angry;
    public int column;
    public int row;

    public GameManager manager;
    /// <summary>
    /// Static, so shared by every ice cube: a freeze by any cube delays all the others.
    /// </summary>
    private static float LastFreezeTime = 0;
    /// <summary>
    /// Never reset, so it only holds back this cube's first freeze attempt.
    /// </summary>
    private float counter = 0;
    private float freezeTime = 6.0f;

    void Awake()
    {
        manager = GameManager.getInstance();
    }

    // Use this for initialization
    void Start()
    {
        if (angry)
        {
            // Example: at difficulty 3 an angry cube waits 7 + 2 = 9 seconds and a normal one 6 +
            // 2 = 8; higher difficulty shortens both.
            freezeTime = 7 + (5 - manager.getLevel().getDifficulty());
            GetComponent<Renderer>().material = AngryIceMaterial;
        }
        else
        {
            freezeTime = 6 + (5 - manager.getLevel().getDifficulty());
        }
        Vector3 pos = new Vector3(transform.position.x, transform.position.y, 0.8f);
        GameObject EffectObj = Instantiate(DestroyEffectPrefab, pos, Quaternion.identity);
        EffectObj.SetActive(false);
        DestroyEffectAnim = EffectObj.GetComponent<UVAnimation>();
        DestroyEffectAnim.Paused = true;

        EffectObj = Instantiate(AngryIceDestroyEffect, pos, Quaternion.identity);
        EffectObj.SetActive(false);
        AngryIceDestroyEffectAnim = EffectObj.GetComponent<UVAnimation>();
        AngryIceDestroyEffectAnim.Paused = true;

    }
    void Update()
    {
        counter += Time.deltaTime;

        if(counter > freezeTime)
            if(LastFreezeTime < Time.fixedTime-freezeTime){
                Freeze();
            }
    }
    private void Freeze(){
        // Skipped unless the board is ready and idle; Update keeps retrying every frame.
        if (manager.GameStatus == GameManager.GameStatusList.Ready && manager.allowMove && !manager.isSwapping)
        {
            List<Fruit> fruits = manager.getLevel().getNeighborFruits(column, row, false);
            for (int i = 0; i < fruits.Count; i++)
            {
                var fruit = fruits[i];
                if (!fruit.isBomb() && !fruit.isLocked() && !fruit.isDestroyed() && fruit.isLanded && manager.getLevel().getLevelMapItemAtLocation(fruit.column, fruit.row) >= 1 && manager.getLevel().getLevelMapItemAtLocation(fruit.column, fruit.row) <= 5)
                {
                    // Set only when a fruit is actually frozen, so with no eligible neighbor the
                    // attempt repeats next frame.
                    LastFreezeTime = Time.fixedTime;
                    fruit.Freeze(angry);
                    if (!angry) break;
                    
                }
            }
        }
    }
    public void onHit()
    {
        if (angry)
            AngryIceDestroyEffectAnim.Play();
        else
            DestroyEffectAnim.Play();
        
        // The cell is emptied before the object is destroyed.
        manager.getLevel().setLevelMapItemAtLocation(column, row, (int)Tile.TileType.empty);
        Achievements.getInstance().OnIceCrash(angry);
        Destroy(this.gameObject);
    }
}
