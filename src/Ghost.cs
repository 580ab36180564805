/*
 * A grid-bound enemy that wanders between neighbouring fruit cells, keeps the level's ghost map in
 * step with its cell, plays a sprite-sheet animation and needs several hits to die. Start
 * schedules RunAround on a timer. RunAround picks a free neighbour, moves the ghost's entry in the
 * level's ghost map and starts MoveToPosition, which slides the transform there, checks for game
 * over and may chain another RunAround. The isMoving flag stops a second move from starting
 * mid-slide, and health, lowered by OnHit, also picks the animation row that Update plays.
 */
using UnityEngine;
using System.Collections;

public class Ghost : MonoBehaviour
{
    private GameManager manager;
    public GameObject DestroyEffect;
    public AudioClip GhostHitSound;
    public AudioClip GhostKillSound;
    public int column;
    public int row;

    /// <summary>
    /// Update's frame offset (3 - health) * 7 assumes a maximum of 3. Health 3, 2 and 1 play frames
    /// 0-7, 7-14 and 14-21.
    /// </summary>
    public int health = 3;

    /// <summary>
    /// Previous cell, so RunAround avoids stepping straight back. The value -1 means there has been
    /// no move yet.
    /// </summary>
    private int lastPosX = -1;
    private int lastPosY = -1;
    private float moveSpeed = 2f;
    private bool isMoving;
    private int MovingDelay = 6;

    /// <summary>
    /// A 7 by 3 sprite sheet, one row of frames for each health level.
    /// </summary>
    public float uvAnimationTileX = 7f;
    public float uvAnimationTileY = 3f;
    public float framesPerSecond = 20.0f;
    private float index = 0.0f;

    /// <summary>
    /// Seconds the animation holds still before it plays through its frames again.
    /// </summary>
    public float blinkDelay = 4f;

    void Awake()
    {
        manager = GameManager.getInstance();
    }

    // Use this for initialization
    void Start()
    {
        // getDifficulty feeds an int field in Spider, so difficulty / 4 is integer division.
        // Difficulty 0-3 adds nothing and 4-7 adds 1.
        moveSpeed = moveSpeed + (manager.getLevel().getDifficulty() / 4);
        // A speed of zero would keep MoveToPosition from ever reaching its target.
        if(moveSpeed == 0) { moveSpeed = 1.0f; }
        // Integer Random.Range excludes its maximum, so the first call comes after 6 to 15 seconds
        // and later calls every 6 seconds.
        InvokeRepeating("RunAround", Random.Range(MovingDelay, MovingDelay+10), MovingDelay);
        // Registers the starting cell so other ghosts treat it as occupied.
        manager.getLevel().setGhostLocation(column, row, this.gameObject);
    }

    void RunAround()
    {
        // A skipped tick is simply lost; the next one comes MovingDelay seconds later unless
        // MoveToPosition chains a call.
        if(isMoving || manager.GameStatus != GameManager.GameStatusList.Ready)
        {
            return;
        }

        System.Collections.Generic.List<Fruit> moveLocations = new System.Collections.Generic.List<Fruit>();

        // left
        Fruit left = manager.getLevel().getFruitAtLocation(column - 1, row);
        // A neighbour counts only if its fruit exists, holds no ghost and is neither locked nor
        // destroyed. The same test is used for all four directions.
        if (left && !manager.getLevel().getGhostAtLocation(column - 1, row) && !left.isLocked() && !left.isDestroyed())
            moveLocations.Add(left);

        // right
        Fruit right = manager.getLevel().getFruitAtLocation(column + 1, row);
        if (right && !manager.getLevel().getGhostAtLocation(column + 1, row) && !right.isLocked() && !right.isDestroyed())
            moveLocations.Add(right);

        // up
        Fruit up = manager.getLevel().getFruitAtLocation(column, row - 1);
        if (up && !manager.getLevel().getGhostAtLocation(column, row - 1) && !up.isLocked() && !up.isDestroyed())
            moveLocations.Add(up);

        // down
        Fruit down = manager.getLevel().getFruitAtLocation(column, row + 1);
        if (down && !manager.getLevel().getGhostAtLocation(column, row + 1) && !down.isLocked() && !down.isDestroyed())
            moveLocations.Add(down);

        // Fisher-Yates shuffle. Random.Range(i, Count) returns i to Count - 1, so every order of
        // the candidates can come up.
        for (int i = 0; i < moveLocations.Count; i++)
        {
            Fruit temp = moveLocations[i];
            int randomIndex = Random.Range(i, moveLocations.Count);
            moveLocations[i] = moveLocations[randomIndex];
            moveLocations[randomIndex] = temp;
        }

        for(int i = 0; i < moveLocations.Count; i++)
        {
            Fruit temp = moveLocations[i];
            if(temp)
            {
                // The cell just left is refused unless it is the only candidate, so in a dead end
                // the ghost backtracks.
                if (temp.column != lastPosX || temp.row != lastPosY || moveLocations.Count == 1) {
                    if (!temp.isLocked() && !temp.isDestroyed() && !manager.getLevel().getGhostAtLocation(temp.column, temp.row))
                    {
                        isMoving = true;
                        // The old cell is cleared before the new one is claimed. The ghost is
                        // registered at its destination for the whole slide, so no other ghost can
                        // enter it.
                        manager.getLevel().setGhostLocation(column, row, null);
                        lastPosX = column;
                        lastPosY = row;
                        column = temp.column;
                        row = temp.row;
                        manager.getLevel().setGhostLocation(column, row, this.gameObject);

                        // Tilts 20 degrees towards a sideways move; vertical moves stay upright.
                        if (column < lastPosX)
                            transform.eulerAngles = new Vector3(0, 0, 20); // left
                        else if (column > lastPosX)
                            transform.eulerAngles = new Vector3(0, 0, -20); // right
                        else if (row > lastPosY)
                            transform.eulerAngles = new Vector3(0, 0, 0); // up
                        else if (row < lastPosY)
                            transform.eulerAngles = new Vector3(0, 0, 0); // down

                        StartCoroutine(MoveToPosition());
                        // Only the first acceptable candidate is used.
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each frame steps x and y towards column and row by moveSpeed * smoothDeltaTime and clamps so
    /// it never overshoots. At speed 2 and 60 fps that is about 0.033 per frame, roughly 30 frames
    /// per cell.
    /// </summary>
    IEnumerator MoveToPosition()
    {
        bool hasChanged = true;

        while (hasChanged)
        {
            float xPosition = transform.position.x;
            float yPosition = transform.position.y;
            float moveAmount = moveSpeed * Time.smoothDeltaTime;
            hasChanged = false;

            if (yPosition > row)
            {
                yPosition -= moveAmount;
                if (yPosition < row)
                {
                    yPosition = row;
                }
                hasChanged = true;
            }

            if (yPosition < row)
            {
                yPosition += moveAmount;
                if (yPosition > row)
                {
                    yPosition = row;
                }
                hasChanged = true;
            }

            if (xPosition > column)
            {
                xPosition -= moveAmount;
                if (xPosition < column)
                {
                    xPosition = column;
                }
                hasChanged = true;
            }

            if (xPosition < column)
            {
                xPosition += moveAmount;
                if (xPosition > column)
                {
                    xPosition = column;
                }
                hasChanged = true;
            }

            if (hasChanged)
            {
                transform.position = new Vector3(xPosition, yPosition, 0.6f);
            }
            else
            {
                hasChanged = false;
                // On arrival hasChanged stays false, so the loop ends after this frame and
                // CheckGameOver runs once.
                manager.CheckGameOver();
            }
            yield return null;
        }

        isMoving = false;
        transform.eulerAngles = new Vector3(0, 0, 0);
        // Range(0, 3) gives 0, 1 or 2, so two times in three the ghost moves again at once without
        // waiting for the timer.
        if(Random.Range(0, 3) != 0)
        {
            RunAround();
        }
        yield return null;
    }

    void Update()
    {
        if (blinkDelay > 0.0f)
        {
            blinkDelay -= Time.smoothDeltaTime;
        } else {
            index += Time.smoothDeltaTime * framesPerSecond;
        }

        // With health 2, ofst is 7, so frames 7-14 play and an index past 14 resets to 7.
        int ofst = (3 - health) * 7;
        if (index > 7 + ofst)
        {
            index = ofst;
            blinkDelay = 4f;
        }

        Vector2 size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);
        var uIndex = Mathf.FloorToInt(Mathf.FloorToInt(index) % uvAnimationTileX);
        // Index 9 gives uIndex 2 and vIndex 1, and the offset y is 1 - 1/3 - 1/3 = 1/3. Rows count
        // down from the top of the texture.
        var vIndex = Mathf.FloorToInt(Mathf.FloorToInt(index) / uvAnimationTileX);

        Vector2 offset = new Vector2(uIndex * size.x, 1.0f - size.y - vIndex * size.y);
        GetComponent<Renderer>().material.SetTextureOffset("_MainTex", offset);
        GetComponent<Renderer>().material.SetTextureScale("_MainTex", size);
    }

    /// <summary>
    /// A hit above 1 health costs one point, shifts the animation into the next row and adds 0.5 to
    /// speed. The last hit frees the cell, reports to Achievements and destroys the ghost.
    /// </summary>
    public void OnHit()
    {
        if (health > 1)
        {
            manager.PlaySound(GhostHitSound, 0.8f);
            health--;
            // Moves index into the row that matches the new ofst in Update.
            index += 7;
            moveSpeed += 0.5f;
            StartCoroutine(HitEffect());
        }
        else
        {
            manager.PlaySound(GhostKillSound, 0.8f);
            Instantiate(DestroyEffect, this.transform.position, Quaternion.identity);
            manager.getLevel().setGhostLocation(column, row, null);
            Achievements.getInstance().OnGhostBust();
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Grows by 0.05 a frame for ten frames, then shrinks by the same amount, so the net scale
    /// change is zero.
    /// </summary>
    IEnumerator HitEffect()
    {
        for (int i = 0; i < 10; i++)
        {
            Vector3 scale = transform.localScale;
            scale.x = scale.y = scale.x + 0.05f;
            transform.localScale = scale;
            yield return null;
        }
        for (int i = 0; i < 10; i++)
        {
            Vector3 scale = transform.localScale;
            scale.x = scale.y = scale.x - 0.05f;
            transform.localScale = scale;
            yield return null;
        }
        yield return null;
    }
}
