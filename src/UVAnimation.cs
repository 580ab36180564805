using UnityEngine;

/// <summary>
/// Plays a sprite sheet of uvAnimationTileX by uvAnimationTileY frames once. An effect started by
/// Play() hides and pauses itself at the end so it can be played again; one that played by itself
/// destroys its object.
/// </summary>
public class UVAnimation : MonoBehaviour
{
    public int uvAnimationTileX = 4;
    public int uvAnimationTileY = 4;
    public float framesPerSecond = 30f;
    public float xScaleFactor = 1f;
    public bool Paused;

    private float index;
    private bool reusable;

    void Update()
    {
        if (Paused)
        {
            return;
        }

        index += Time.deltaTime * framesPerSecond;
        if (index >= uvAnimationTileX * uvAnimationTileY)
        {
            if (reusable)
            {
                GetComponent<Renderer>().enabled = false;
                Paused = true;
            }
            else
            {
                Destroy(gameObject);
            }
            return;
        }

        Vector2 size = new Vector2(1f / uvAnimationTileX, 1f / uvAnimationTileY);
        int frame = Mathf.FloorToInt(index);
        Vector2 offset = new Vector2((frame % uvAnimationTileX) * size.x, 1f - size.y - (frame / uvAnimationTileX) * size.y);
        GetComponent<Renderer>().material.SetTextureOffset("_MainTex", offset);
        GetComponent<Renderer>().material.SetTextureScale("_MainTex", new Vector2(size.x * xScaleFactor, size.y));
    }

    public void Play()
    {
        gameObject.SetActive(true);
        GetComponent<Renderer>().enabled = true;
        index = 0f;
        Paused = false;
        reusable = true;
    }
}
