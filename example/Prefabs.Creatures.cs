using UnityEngine;

public static partial class Prefabs
{
    static partial void RegisterCreatures()
    {
        // The pumpkin is a blocker's prefab; made here only when the blockers have not made it.
        GameObject pumpkin = Resources.Load("Sprites/Pumpkin") as GameObject;
        if (!pumpkin)
        {
            pumpkin = Sprite<Pumpkin>("Sprites/Pumpkin", "brick").gameObject;
        }
        BlackGhost blackGhost = Sprite<BlackGhost>("Sprites/BlackGhost", "Untagged");
        blackGhost.PumpkinPrefab = pumpkin;
        blackGhost.GhostPrefab = Resources.Load("Sprites/Ghost") as GameObject;

        Spider spider = (Resources.Load("Sprites/Spider") as GameObject).GetComponent<Spider>();
        Spider redSpider = Sprite<Spider>("Sprites/RedSpider", "brick");
        redSpider.WebNestPrefab = spider.WebNestPrefab;
        redSpider.WebPrefab = spider.WebPrefab;

        MakeCreature<Tarantula>("Tarantula", "brick");
        MakeCreature<Witch>("Witch", "Untagged");
        MakeCreature<SeaHorse>("SeaHorse", "Untagged");
        MakeCreature<Crab>("Crab", "Untagged");
        MakeCreature<PuffFish>("PuffFish", "Untagged");
    }

    /// <summary>A creature whose sounds carry its name, so the log tells them apart.</summary>
    static void MakeCreature<T>(string name, string tag) where T : Creature, new()
    {
        T creature = Sprite<T>("Sprites/" + name, tag);
        creature.HitSound = Art.Clip(name + "HitSound");
        creature.KillSound = Art.Clip(name + "KillSound");
    }
}
