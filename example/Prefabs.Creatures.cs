/*
 * Builds the creature prefabs. BlackGhost and the red spider take prefabs by path that Register
 * and RegisterBlockers registered earlier, so this must run after them.
 */
using UnityEngine;

public static partial class Prefabs
{
    static partial void RegisterCreatures()
    {
        BlackGhost blackGhost = Sprite<BlackGhost>("Sprites/BlackGhost", "Untagged");
        blackGhost.PumpkinPrefab = Resources.Load("Sprites/Pumpkin") as GameObject;
        blackGhost.GhostPrefab = Resources.Load("Sprites/Ghost") as GameObject;

        // The red spider reuses the plain spider's web nest and web prefabs instead of getting its
        // own.
        Spider spider = (Resources.Load("Sprites/Spider") as GameObject).GetComponent<Spider>();
        Spider redSpider = Sprite<Spider>("Sprites/RedSpider", "brick");
        redSpider.WebNestPrefab = spider.WebNestPrefab;
        redSpider.WebPrefab = spider.WebPrefab;

        Sprite<Tarantula>("Sprites/Tarantula", "brick");
        Sprite<Witch>("Sprites/Witch", "Untagged");
        Sprite<SeaHorse>("Sprites/SeaHorse", "Untagged");
        Sprite<Crab>("Sprites/Crab", "Untagged");
        Sprite<PuffFish>("Sprites/PuffFish", "Untagged");
    }
}
