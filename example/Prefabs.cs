/*
 * Register builds prefabs in a fixed order. It fills Fruits, registers the shop, glass, web,
 * walls, ghost and spider, and then calls the partial registrars. Several of those load earlier
 * prefabs by path through Resources.Load, so they depend on this order. Make, Sprite and Fruit
 * create a host object, tag it, add components and fill blank art through Art.Fill.
 */
using UnityEngine;

/// <summary>
/// The prefabs the game loads or is handed, built as the engine would from the project's assets,
/// with blank art.
/// </summary>
public static partial class Prefabs
{
    /// <summary>
    /// Holds one fruit prefab per kind, in the same order as Scenes.FruitKinds; it is null until
    /// Register runs.
    /// </summary>
    public static GameObject[] Fruits;

    public static T Make<T>(string name, string tag) where T : MonoBehaviour, new()
    {
        GameObject prefab = Host.Prefab(name);
        prefab.tag = tag;
        return Art.Fill(prefab.AddComponent<T>());
    }

    /// <summary>A board object: a sprite with a material of its own name.</summary>
    public static GameObject Sprite(string name, string tag)
    {
        GameObject prefab = Host.Prefab(name);
        prefab.tag = tag;
        prefab.AddComponent<Renderer>().material = Art.Material(name);
        return prefab;
    }

    public static T Sprite<T>(string path, string tag) where T : MonoBehaviour, new()
    {
        // The object is named after the last path segment, e.g. Sprites/RedSpider gives RedSpider,
        // and a path with no slash is kept whole.
        GameObject prefab = Sprite(path.Substring(path.LastIndexOf('/') + 1), tag);
        T component = Art.Fill(prefab.AddComponent<T>());
        Host.Register(path, prefab);
        return component;
    }

    static Fruit Fruit(string name, string tag)
    {
        GameObject prefab = Sprite(name, tag);
        prefab.AddComponent<BoxCollider>();
        Fruit fruit = prefab.AddComponent<Fruit>();
        // Unlike the hit and lightning effects made by Art.Effect, the select effect has no
        // renderer or animation.
        GameObject select = Host.Prefab("SelectEffect");
        select.tag = "Effect";
        fruit.effects = new[] { Art.Effect("HitEffect"), select, Art.Effect("LighteningEffect") };
        fruit.timeBonusPrefab = Sprite("TimeBonus", "Untagged");
        // Fill runs after effects and timeBonusPrefab are set, so it fills only the fields still
        // null. The renderer then takes FruitMaterial in place of the material that Sprite gave
        // it.
        Art.Fill(fruit);
        prefab.GetComponent<Renderer>().material = fruit.FruitMaterial;
        return fruit;
    }

    public static void Register()
    {
        Fruits = new GameObject[Scenes.FruitKinds.Length];
        for (int i = 0; i < Fruits.Length; i++)
        {
            // Each fruit uses its kind's name as both its name and its tag.
            Fruits[i] = Fruit(Scenes.FruitKinds[i], Scenes.FruitKinds[i]).gameObject;
        }

        Host.Register("Prefabs/Shop", Make<Shop>("Shop", "shop").gameObject);

        Sprite<Glass>("Sprites/Glass", "glass");
        Sprite<Web>("Sprites/Web", "glass");
        foreach (string wall in new[] { "Crate", "Wall", "ChainedWall", "LockedWall" })
        {
            // These walls carry Brick with BrickHelper, the same pair that Helped adds.
            Sprite<Brick>("Sprites/" + wall, "brick").gameObject.AddComponent<BrickHelper>();
        }

        Sprite<Ghost>("Sprites/Ghost", "Untagged");
        Spider spider = Sprite<Spider>("Sprites/Spider", "brick");
        spider.WebNestPrefab = Sprite("WebNest", "Untagged");
        // This loads the web registered a few lines above.
        spider.WebPrefab = Resources.Load("Sprites/Web") as GameObject;

        // The registrars depend on earlier registrations by path: blockers need Fruits, creatures
        // need Pumpkin and Spider, and screens need Shop.
        RegisterPowerUps();
        RegisterBlockers();
        RegisterCreatures();
        RegisterScreens();
        RegisterMenu();
    }

    static partial void RegisterPowerUps();
    static partial void RegisterBlockers();
    static partial void RegisterCreatures();
    static partial void RegisterScreens();
    static partial void RegisterMenu();
}
