/*
 * A stationary enemy that periodically webs random fruit. It may have a nest that absorbs the
 * first hit, and a red-back spider with no nest may leap onto a fruit instead of webbing it. Start
 * spawns the nest and schedules ThrowWeb. ThrowWeb either creates a Web and records it in the
 * level's object and map grids, or calls Jump, which updates both grids and runs MoveToPosition to
 * hop across. While isMoving is set, OnHit is ignored. Otherwise the first OnHit destroys the nest
 * and a later one kills the spider.
 */
using UnityEngine;
using System.Collections;

public class Spider : MonoBehaviour {

    public GameObject DestroyEffect;
    public GameObject NestDestroyEffect;
    public AudioClip WebSound;
    public AudioClip SpiderKillSound;

    public GameObject WebNestPrefab;
    public GameObject WebPrefab;
    private GameObject NestObject;

    public int column;
    public int row;

    public bool RedBackSpider = false;
    public bool HasNest = true;

    private int throwWebDelay = 8;
    private GameManager manager;
    private float index = 0.0f;

    public float uvAnimationTileX = 6f;
    public float uvAnimationTileY = 5f;
    public float framesPerSecond = 20.0f;
    /// <summary>
    /// Together with xMoveSize, which is the distance / 50, each frame covers 2 * distance *
    /// deltaTime. Any jump therefore lasts about half a second.
    /// </summary>
    private float moveSpeed = 100f;

    private float distance;
    private float xMoveSize;
    private float yMoveSize;

    private bool isMoving = false;

    void Awake()
    {
        manager = GameManager.getInstance();
    }

    // Use this for initialization
    void Start()
    {
        if(HasNest)
        {
            // The nest is created at the spider's position at z 1.01 and is tracked in NestObject
            // for OnHit.
            NestObject = Instantiate(WebNestPrefab, new Vector3(this.transform.position.x, this.transform.position.y, 1.01f), Quaternion.identity);
        }

        // The delay works out to 15 - difficulty. For example, difficulty 3 gives 12 seconds.
        throwWebDelay = 7 - manager.getLevel().getDifficulty() + throwWebDelay;
        // With difficulty 3 the first throw comes after 12 to 18 seconds, because the integer
        // maximum is excluded, and then every 12 seconds.
        InvokeRepeating("ThrowWeb", Random.Range(throwWebDelay, throwWebDelay+7), throwWebDelay);
    }

    /*
     * Jumps onto the given fruit
     */
    public void Jump(Fruit randomFruit)
    {
        if (randomFruit)
        {
            manager.PlaySound(WebSound, 0.8f);
            isMoving = true;
            int oldColumn = column;
            int oldRow = row;

            column = randomFruit.column;
            row = randomFruit.row;
            // Per-axis step sizes proportional to each axis's gap make both axes arrive together.
            xMoveSize = Mathf.Abs(transform.position.x - column) / 50.0f;
            yMoveSize = Mathf.Abs(transform.position.y - row) / 50.0f;

            // The starting distance is kept for the hop-scale arc in MoveToPosition.
            distance = Mathf.Abs(Vector3.Distance(transform.position, new Vector3(column, row, 0.64f)));
            // Writes map code 55 at the target, empties the old cell and moves the spider's object
            // reference across.
            manager.getLevel().setLevelMapItemAtLocation(column, row, 55);
            manager.getLevel().setLevelMapItemAtLocation(oldColumn, oldRow, (int)Tile.TileType.empty);
            manager.getLevel().setGameObjectLocation(oldColumn, oldRow, null);
            manager.getLevel().setGameObjectLocation(column, row, this.gameObject);

            StartCoroutine(MoveToPosition(randomFruit));
        }
    }

    /*
     * Generate random webs
     */
    void ThrowWeb() {

        if (manager.GameStatus != GameManager.GameStatusList.Ready || !manager.allowMove)
        {
            return;
        }

        Fruit randomFruit = manager.getLevel().getRandomFruit(true, true);
        bool jump = false;

        // Only a red-back spider whose nest is gone can jump, with a 50% chance because Range(0,
        // 2) gives 0 or 1.
        if(!NestObject && Random.Range(0, 2) == 1 && RedBackSpider)
        {
            jump = true;
        }

        if (randomFruit)
        {
            if (jump)
            {
                Jump(randomFruit);
            } else
            {
                GameObject NewWeb = Instantiate(WebPrefab, new Vector3(this.transform.position.x, this.transform.position.y, 1.01f), Quaternion.identity);
                Web web = NewWeb.GetComponent<Web>();
                web.column = randomFruit.column;
                web.row = randomFruit.row;
                // The web takes the fruit's cell in both the object grid and the map grid (code
                // 53). The game-over check follows this board change.
                manager.getLevel().setGameObjectLocation(randomFruit.column, randomFruit.row, NewWeb);
                manager.getLevel().setLevelMapItemAtLocation(randomFruit.column, randomFruit.row, 53);

                manager.CheckGameOver();
                manager.PlaySound(WebSound, 0.8f);
            }
        }
    }

    /// <summary>
    /// Clamping makes the exact equality in the loop test reachable.
    /// </summary>
    IEnumerator MoveToPosition(Fruit fruit)
    {
        while (transform.position.x != column || transform.position.y != row)
        {
            Vector3 newPosition = new Vector3(transform.position.x, transform.position.y, 0.64f);

            if (transform.position.x < column)
            {
                newPosition.x += (moveSpeed * Time.deltaTime) * xMoveSize;
                if (newPosition.x > column)
                {
                    newPosition.x = column;
                }
            } else if (transform.position.x > column) {
                newPosition.x -= (moveSpeed * Time.deltaTime) * xMoveSize;
                if (newPosition.x < column)
                {
                    newPosition.x = column;
                }
            }

            if (transform.position.y < row)
            {
                newPosition.y += (moveSpeed * Time.deltaTime) * yMoveSize;
                if (newPosition.y > row)
                {
                    newPosition.y = row;
                }
            } else if (transform.position.y > row) {
                newPosition.y -= (moveSpeed * Time.deltaTime) * yMoveSize;
                if (newPosition.y < row)
                {
                    newPosition.y = row;
                }
            }
            transform.position = newPosition;

            float newDistance = Vector3.Distance(transform.position, new Vector3(column, row, 0.64f));
            Vector3 scale = transform.localScale;
            // Scale is 1 at the start and the end and peaks at 1 + distance / 2 halfway. With
            // distance 4, a newDistance of 2 gives a scale of 3.
            scale.x = scale.y = distance / 2.0f - Mathf.Abs(distance / 2.0f - newDistance) + 1f;
            transform.localScale = scale;

            // Calls HitFruit on the landing fruit every frame of the jump while it still exists
            // and is active.
            if (fruit && fruit.gameObject && fruit.gameObject.activeSelf)
            {
                fruit.HitFruit(fruit, 0);
            }
            yield return null;
        }
        isMoving = false;
        // onFruitReady is called once, after landing.
        manager.onFruitReady();
        yield return null;
    }

    // Update is called once per frame
    void Update () {

        index += Time.smoothDeltaTime * framesPerSecond;

        // Cycles through the 30 cells of the 6 by 5 sheet, then starts again at 0.
        if (index > 30)
        {
            index = 0;
        }

        Vector2 size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);

        var uIndex = Mathf.FloorToInt(Mathf.FloorToInt(index) % uvAnimationTileX);
        var vIndex = Mathf.FloorToInt(Mathf.FloorToInt(index) / uvAnimationTileX);

        Vector2 offset = new Vector2(uIndex * size.x, 1.0f - size.y - vIndex * size.y);
        GetComponent<Renderer>().material.SetTextureOffset("_MainTex", offset);
        GetComponent<Renderer>().material.SetTextureScale("_MainTex", size);

    }

    /// <summary>
    /// Hits during a jump are ignored. With a nest only the nest is destroyed; without one the
    /// spider dies and its map cell is emptied.
    /// </summary>
    public void OnHit()
    {
        if (isMoving) { return; }
        manager.PlaySound(SpiderKillSound, 0.8f);
        if (NestObject)
        {
            Instantiate(NestDestroyEffect, this.transform.position, Quaternion.identity);
            Destroy(NestObject);
        } else
        {
            Instantiate(DestroyEffect, this.transform.position, Quaternion.identity);
            manager.getLevel().setLevelMapItemAtLocation(column, row, (int)Tile.TileType.empty);
            Destroy(this.gameObject);
        }
    }
}
