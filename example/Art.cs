using System.Reflection;
using UnityEngine;

/// <summary>
/// Blank placeholders for the game's art and sounds, each named after the field or path it fills.
/// </summary>
public static class Art
{
    public static Texture Texture(string name, int width = 256, int height = 256)
    {
        return new Texture2D { name = name, width = width, height = height };
    }

    public static Material Material(string name) { return new Material { name = name }; }
    public static AudioClip Clip(string name) { return new AudioClip { name = name }; }

    /// <summary>A blank sprite-sheet effect that plays once.</summary>
    public static GameObject Effect(string name)
    {
        GameObject effect = Host.Prefab(name);
        effect.tag = "Effect";
        effect.AddComponent<Renderer>().material = Material(name);
        effect.AddComponent<UVAnimation>();
        return effect;
    }

    /// <summary>
    /// Fills the component's empty texture, material, sound and font fields, and its empty effect
    /// fields, with blank ones.
    /// </summary>
    public static T Fill<T>(T component) where T : Component
    {
        foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (field.GetValue(component) != null) continue;
            System.Type type = field.FieldType;
            if (typeof(Texture).IsAssignableFrom(type)) field.SetValue(component, Texture(field.Name));
            else if (type == typeof(Material)) field.SetValue(component, Material(field.Name));
            else if (type == typeof(AudioClip)) field.SetValue(component, Clip(field.Name));
            else if (type == typeof(Font)) field.SetValue(component, new Font { name = field.Name });
            else if (type == typeof(GameObject) && field.Name.Contains("Effect")) field.SetValue(component, Effect(field.Name));
        }
        return component;
    }
}
