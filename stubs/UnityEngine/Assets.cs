// Stand-in for the Unity engine (UnityEngine), which cannot be had here: assets and the built-in
// components. They hold their values and draw or play nothing; sounds played are logged.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        /// <summary>
        /// Every texture reports 256 by 256 here, whereas Unity gives the image's real pixel size.
        /// </summary>
        public int width = 256, height = 256;
    }

    public class Texture2D : Texture { }

    public class Material : Object
    {
        /// <summary>
        /// Both setters do nothing in this stub, unlike Unity, where they change the named
        /// texture's offset or scale on the material.
        /// </summary>
        public void SetTextureOffset(string property, Vector2 offset) { }
        public void SetTextureScale(string property, Vector2 scale) { }
    }

    public class AudioClip : Object { }

    public class Font : Object { }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class BoxCollider : Component { }

    public class GUITexture : Behaviour
    {
        public Texture texture;
        public Rect pixelInset;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true here until Stop is called; in Unity it turns false when a clip
            // that does not loop reaches its end.
            isPlaying = true;
            Host.Log("sound " + (clip ? clip.name : "(none)"));
        }

        public void Stop() { isPlaying = false; }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            Host.Log("sound " + (clip ? clip.name : "(none)"));
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            Host.Log("sound " + (clip ? clip.name : "(none)"));
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        float UnitsPerPixel => 2f * orthographicSize / Screen.height;

        /// <summary>Maps a pixel (origin bottom-left) to the world point under it.</summary>
        public Ray ScreenPointToRay(Vector3 pixel)
        {
            Vector3 c = transform.position;
            return new Ray
            {
                origin = new Vector3(c.x + (pixel.x - Screen.width / 2f) * UnitsPerPixel, c.y + (pixel.y - Screen.height / 2f) * UnitsPerPixel, c.z),
                direction = new Vector3(0f, 0f, 1f)
            };
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 c = transform.position;
            return new Vector3(Screen.width / 2f + (world.x - c.x) / UnitsPerPixel, Screen.height / 2f + (world.y - c.y) / UnitsPerPixel, world.z - c.z);
        }
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> registered = new Dictionary<string, Object>();

        /// <summary>An object the host registered under that path, else the text file Resources/path.txt beside the program, else null.</summary>
        public static Object Load(string path)
        {
            if (registered.TryGetValue(path, out Object found)) return found;
            string file = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources", path + ".txt");
            if (System.IO.File.Exists(file)) return new TextAsset { name = path, text = System.IO.File.ReadAllText(file) };
            return null;
        }

        public static void UnloadAsset(Object asset) { }
        public static void UnloadUnusedAssets() { }
    }
}
