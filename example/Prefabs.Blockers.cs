/*
 * Builds each blocker prefab through Sprite<T>, which registers it under its Sprites path, and
 * adds BrickHelper to those made with Helped. It then builds the bomb, cherries and pepper fruits,
 * and finally gives every fruit prefab the ice cube and coral prefabs. This must run after
 * Register has filled Fruits.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The blockers' prefabs, and the fruits that are not a fruit kind (bomb, cherries, pepper). The
/// blockers that a match beside them hits carry BrickHelper; a colour box carries the tag of the
/// fruit kind of its index.
/// </summary>
public static partial class Prefabs
{
    /// <summary>
    /// Box i is paired with Scenes.FruitKinds[i], so this array's order and length follow that
    /// array.
    /// </summary>
    static readonly string[] Boxes = { "BlueBox", "GreenBox", "RedBox", "OrangeBox", "WhiteBox", "YellowBox" };

    /// <summary>
    /// Sprite&lt;T&gt; both registers the object and fills its blank art; BrickHelper is added
    /// after that step.
    /// </summary>
    static T Helped<T>(string path, string tag) where T : MonoBehaviour, new()
    {
        T blocker = Sprite<T>(path, tag);
        blocker.gameObject.AddComponent<BrickHelper>();
        return blocker;
    }

    static partial void RegisterBlockers()
    {
        for (int i = 0; i < Boxes.Length; i++)
        {
            // The colour field gets the kind's name, e.g. BlueBox at index 0 gets Blueberry, while
            // the tag stays brick.
            Helped<Brick>("Sprites/" + Boxes[i], "brick").color = Scenes.FruitKinds[i];
        }
        Helped<Pumpkin>("Sprites/Pumpkin", "brick");
        Helped<AngryWall>("Sprites/AngryWall", "brick");
        Helped<AngryStone>("Sprites/AngryStone", "brick");
        Helped<Clam>("Sprites/Clam", "brick");
        Helped<SeaShell>("Sprites/SeaShell", "brick");
        Coral coral = Helped<Coral>("Sprites/Coral", "brick");
        Helped<StarFish>("Sprites/StarFish", "brick");
        Helped<MysteryCrate>("Sprites/MysteryCrate", "brick");
        // Ice and coral are kept for the closing loop, which hands them to every fruit.
        IceCube ice = Helped<IceCube>("Sprites/IceCube", "ice");
        Helped<Puzzle>("Sprites/Puzzle", "puzzle");
        Helped<FanSwitch>("Sprites/FanSwitch", "fanSwitch");
        // The fan gets neither a tag nor a BrickHelper.
        Sprite<Fan>("Sprites/Fan", "Untagged");
        for (int i = 1; i <= 3; i++)
        {
            Sprite<Fish>("Sprites/Fish" + i, "fish");
        }

        // The bomb carries the first fruit kind's tag, and Fill gives the added Bomb a blank font.
        Fruit bomb = Fruit("Bomb", Scenes.FruitKinds[0]);
        Art.Fill(bomb.gameObject.AddComponent<Bomb>());
        Host.Register("Sprites/Bomb", bomb.gameObject);
        Fruit cherries = Fruit("Cherries", "Cherries");
        Host.Register("Sprites/Cherries", cherries.gameObject);
        Fruit pepper = Fruit("Pepper", "vegetable");
        pepper.IsVegetable = true;
        Host.Register("Sprites/Pepper", pepper.gameObject);

        // The list copies Fruits before adding the three extra fruits, so the shared array itself
        // is left unchanged.
        foreach (GameObject fruit in new List<GameObject>(Fruits) { bomb.gameObject, cherries.gameObject, pepper.gameObject })
        {
            fruit.GetComponent<Fruit>().IceCubePrefab = ice.gameObject;
            fruit.GetComponent<Fruit>().CoralPrefab = coral.gameObject;
        }
    }
}
