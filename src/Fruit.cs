/*
 * A Unity component for one piece on a grid board. While gravity is on, each frame slides its
 * transform toward its integer (column, row) cell, then PushDown asks the Level for a lower cell
 * straight down or diagonally and reports the landing to GameManager. The powerUp levels 0–3 swap
 * materials with a pulse. HitFruit marks the piece destroyed, scores it and runs DestroyEffect,
 * which plays a line blast, a 3x3 splash or a board-wide tag clear. Those effects hit neighbours
 * recursively before the piece returns to PoolManager, or comes back to life with a stored
 * BonusPowerUp. Freeze and SpreadCoral instead replace the piece in the Level map with an ice cube
 * or coral object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AssemblyCSharp;

public class Fruit : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance and incremented in Awake, so each object gets a distinct ID; the
    /// ruby branch of DestroyEffect compares IDs to tell whether a piece was hit by itself.
    /// </summary>
    private static int counter = 0;

    private GameManager manager;

    /// <summary>
    /// The four materials match powerUp levels 0, 1, 2 and 3, as chosen by the powerUp setter and
    /// PowerUpEffect.
    /// </summary>
    public Material FruitMaterial;
    public Material JuiceMaterial;
    public Material JugMaterial;
    public Material RubyMaterial;

    public GameObject timeBonusPrefab;
    /// <summary>
    /// Child created by AddTimeBonus; DestroyEffect grows it, reports OnTimeBonusHit and destroys
    /// it.
    /// </summary>
    public GameObject TimeBonusInstance;
    public GameObject IceCubePrefab;
    public GameObject CoralPrefab;

    /// <summary>
    /// Indexed by addEffect: 0 is the "hit" effect, 1 the selection highlight and 2 the
    /// "lightening" effect.
    /// </summary>
    public GameObject[] effects;
    public GameObject popEffect;

    /// <summary>
    /// The current non-selection effect; DestroyEffect waits while it still exists before the piece
    /// leaves the board.
    /// </summary>
    private GameObject effectObject;

    public bool IsVegetable = false;
    private GameObject selectObject;
    /// <summary>
    /// Target grid cell; world x equals column and world y equals row once the piece has finished
    /// moving (see Align and MoveToPosition).
    /// </summary>
    public int row;
    public int column;
    /// <summary>
    /// Backing field for powerUp; writing it directly bypasses the setter's type checks and
    /// material changes.
    /// </summary>
    public int _powerUp;
    public bool isLanded;
    /// <summary>
    /// Set by HitFruit, Freeze and StartSpreadCoral; it stops Update from moving the piece and
    /// makes later hits return early. Within this component it is cleared only when a BonusPowerUp
    /// brings the piece back.
    /// </summary>
    public bool destroyed;
    /// <summary>
    /// Extra speed added to moveSpeed; it rises by acceleratorDelta on each frame of movement up to
    /// maxAccelerator and drops to 0 on landing.
    /// </summary>
    public float accelerator = 0;
    /// <summary>
    /// When true, MoveToPosition uses the fixed swapSpeed instead of the accelerating fall speed.
    /// </summary>
    public bool SwapMode = false;
    public bool hintActive = false;
    public bool TimeBonus = false;
    public Bomb bombRef;
    /// <summary>
    /// If above 0 when the piece is destroyed and still on the map, DestroyEffect revives the piece
    /// at this level instead of removing it.
    /// </summary>
    public int BonusPowerUp = 0;
    public int ID;
    /// <summary>
    /// Set when a juice blast frees its own cell early, so the end of DestroyEffect does not clear
    /// that cell a second time.
    /// </summary>
    public bool IsRemovedFromMap = false;
    public bool DoNotDestroy = false;

    public Color ScoreColor = Color.white;

    private float moveSpeed = 3;
    private float acceleratorDelta = 0.4f;
    private float maxAccelerator = 8;
    private float swapSpeed = 5;
    /// <summary>
    /// The 1.05 default is replaced in Start by the real x scale and is used to snap back to rest
    /// size after pulses and hints.
    /// </summary>
    private float fruitSize = 1.05f;
    private float powerScaleUpSpeed = 0.1f;
    private float powerScaleDownSpeed = 0.1f;

    // Use this for initialization
    void Awake()
    {
        // Each GameObject runs Awake once, so ID is fixed for the object's lifetime.
        manager = GameManager.getInstance();
        ID = counter++;
    }

    /// <summary>
    /// Resets only the removed-from-map flag; destroyed, isLanded and powerUp are left as they are.
    /// </summary>
    public void Init()
    {
        IsRemovedFromMap = false;
    }

    // Use this for initialization
    void Start()
    {
        // isBomb depends on this cached reference, so it reports false until Start has run.
        bombRef = this.GetComponent<Bomb>();

        // z = 1 is the resting depth. Pulses and explosions move the piece to lower z values, and
        // PowerUpEffect puts it back to 1.
        this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, 1);
        // Only x is read, so the rest size assumes uniform x/y scale.
        fruitSize = this.transform.localScale.x;
    }

    // Update is called once per frame
    void Update()
    {
        if (!destroyed)
        {
            // Movement is paused unless the game is Ready and GravityActive is set; the
            // ruby-and-powered combo in DestroyEffect clears GravityActive to hold the board still
            // during its sequence.
            if (manager.GameStatus == GameManager.GameStatusList.Ready)
            {
                if (manager.GravityActive)
                {
                    MoveToPosition();
                }
            }
        }
    }

    public void AddTimeBonus()
    {
        if (timeBonusPrefab)
        {
            TimeBonus = true;
            // Placed a quarter unit up and left of the piece and slightly lower in z.
            TimeBonusInstance = Instantiate(timeBonusPrefab, new Vector3(this.transform.position.x - 0.25f, this.transform.position.y + 0.25f, this.transform.position.z - 0.2f), this.transform.rotation);
            // Parented so the bonus icon follows the piece as it falls.
            TimeBonusInstance.transform.parent = this.transform;
        }
    }

    /// <summary>
    /// Vegetables, cherries and bombs ignore the setter, so their level stays unchanged. While the
    /// object is active, moves are allowed and the game is Ready, levels 1–3 animate through
    /// PowerUpEffect; otherwise the material switches at once. Level 0 always switches at once.
    /// Values outside 0–3 are stored with no visual change.
    /// </summary>
    public int powerUp
    {
        get { return _powerUp; }
        set
        {
            if (!IsVegetable && !isCherry() && !isBomb())
            {
                _powerUp = value;
                if (_powerUp == 0)
                {
                    GetComponent<Renderer>().material = FruitMaterial;
                }
                else if (_powerUp == 1)
                {
                    if (this.gameObject.activeSelf && manager.allowMove && manager.GameStatus == GameManager.GameStatusList.Ready)
                    {
                        StartCoroutine(PowerUpEffect(1));
                    }
                    else
                    {
                        GetComponent<Renderer>().material = JuiceMaterial;
                    }
                }
                else if (_powerUp == 2)
                {
                    if (this.gameObject.activeSelf && manager.allowMove && manager.GameStatus == GameManager.GameStatusList.Ready)
                    {
                        StartCoroutine(PowerUpEffect(2));
                    }
                    else
                    {
                        GetComponent<Renderer>().material = JugMaterial;
                    }
                }
                else if (_powerUp == 3)
                {
                    if (this.gameObject.activeSelf && manager.allowMove && manager.GameStatus == GameManager.GameStatusList.Ready)
                    {
                        StartCoroutine(PowerUpEffect(3));
                    }
                    else
                    {
                        GetComponent<Renderer>().material = RubyMaterial;
                    }
                    // The "ruby" tag is what DestroyEffect compares against to detect two rubies
                    // meeting.
                    tag = "ruby";
                }
            }
        }
    }

    /// <summary>
    /// Pulse for a power-up change. The piece moves forward to z 0.6 and grows by 0.1 for 8 frames
    /// (1.05 becomes 1.85). It swaps the material at the peak, shrinks for 8 frames, and then snaps
    /// to fruitSize and z 1. That removes any float drift or scale left by other coroutines.
    /// </summary>
    IEnumerator PowerUpEffect(int newPower)
    {
        transform.position = new Vector3(transform.position.x, transform.position.y, 0.6f);

        for (int i = 0; i < 8; i++)
        {
            Vector3 tmpScale = transform.localScale;
            // x is derived from y, so a non-uniform scale becomes uniform after the first step.
            tmpScale.x = tmpScale.y = tmpScale.y + powerScaleUpSpeed;
            transform.localScale = tmpScale;
            yield return null;
        }

        if (newPower == 1)
        {
            GetComponent<Renderer>().material = JuiceMaterial;
        }
        else if (newPower == 2)
        {
            GetComponent<Renderer>().material = JugMaterial;
        }
        else if (newPower == 3)
        {
            GetComponent<Renderer>().material = RubyMaterial;
        }

        yield return null;

        for (int i = 0; i < 8; i++)
        {
            Vector3 tmpScale = transform.localScale;
            tmpScale.x = tmpScale.y = tmpScale.y - powerScaleDownSpeed;
            transform.localScale = tmpScale;
            yield return null;
        }

        transform.position = new Vector3(transform.position.x, transform.position.y, 1);

        Vector3 scale = transform.localScale;
        scale.x = scale.y = fruitSize;
        transform.localScale = scale;
        yield return null;
    }

    /// <summary>
    /// Snaps straight to the cell, skipping the animated slide.
    /// </summary>
    public void Align()
    {
        this.transform.position = new Vector3(column, row, this.transform.position.z);
    }

    public void ShowHint()
    {
        // The flag guard stops a second StartHint coroutine from stacking on a running one.
        if (!hintActive)
        {
            hintActive = true;
            StartCoroutine(StartHint());
        }
    }

    /// <summary>
    /// Only clears the flag; StartHint then skips its remaining steps without yielding and restores
    /// the scale.
    /// </summary>
    public void HideHint()
    {
        hintActive = false;
    }

    /// <summary>
    /// Four breathe cycles, each 5 shrink steps of 0.04 and then 5 grow steps of 0.04, with 0.05 s
    /// between steps: about 2 s in all. After the loops the scale snaps to fruitSize unless the
    /// piece was destroyed, and the flag is cleared so ShowHint can start again.
    /// </summary>
    public IEnumerator StartHint()
    {
        for (int i = 0; i < 4; i++)
        {
            for (int j = 5; j > 0; j--)
            {
                if (!destroyed && hintActive)
                {
                    Vector3 newScale = this.transform.localScale;
                    newScale.x = newScale.y = newScale.x - 0.04f;
                    this.transform.localScale = newScale;
                    yield return new WaitForSeconds(0.05f);
                }
            }

            for (int j = 0; j < 5; j++)
            {
                if (!destroyed && hintActive)
                {
                    Vector3 newScale = this.transform.localScale;
                    newScale.x = newScale.y = newScale.x + 0.04f;
                    this.transform.localScale = newScale;
                    yield return new WaitForSeconds(0.05f);
                }
            }
        }

        // A destroyed piece is left alone so its hint reset cannot fight DestroyEffect's own
        // scaling.
        if (!destroyed)
        {
            Vector3 scale = this.transform.localScale;
            scale.x = scale.y = fruitSize;
            this.transform.localScale = scale;
        }

        hintActive = false;
        yield return null;
    }

    /// <summary>
    /// Moves at most moveNewSpeed per axis per frame and clamps at the target, so the piece never
    /// overshoots and ends exactly on integer coordinates. Example: with accelerator 2 at 60 fps,
    /// (3 + 2) * 0.0167 gives about 0.083 units a frame. Both axes step in the same frame, so
    /// diagonal moves go at a slant. A frame with no movement means the piece sits on its cell, and
    /// PushDown then looks for somewhere lower.
    /// </summary>
    private void MoveToPosition()
    {
        float columnX = this.transform.position.x;
        float rowY = this.transform.position.y;
        bool isMoved = false;

        float moveNewSpeed = (moveSpeed + accelerator) * Time.smoothDeltaTime;
        if (SwapMode)
        {
            moveNewSpeed = swapSpeed * Time.smoothDeltaTime;
        }

        if (rowY > row)
        {
            rowY -= moveNewSpeed;
            if (rowY < row)
            {
                rowY = row;
            }
            isMoved = true;
        }

        // After a downward clamp rowY equals row, so this upward branch cannot undo it in the same
        // frame.
        if (rowY < row)
        {
            rowY += moveNewSpeed;
            if (rowY > row)
            {
                rowY = row;
            }
            isMoved = true;
        }

        if (columnX > column)
        {
            columnX -= moveNewSpeed;
            if (columnX < column)
            {
                columnX = column;
            }
            isMoved = true;
        }

        if (columnX < column)
        {
            columnX += moveNewSpeed;
            if (columnX > column)
            {
                columnX = column;
            }
            isMoved = true;
        }

        if (isMoved)
        {
            // The ramp counts frames, not time: from 0 it reaches the cap of 8 after 20 moving
            // frames whatever the frame rate.
            accelerator += acceleratorDelta;
            if (accelerator > maxAccelerator)
            {
                accelerator = maxAccelerator;
            }

            this.transform.position = new Vector3(columnX, rowY, this.transform.position.z);
        }
        else
        {
            PushDown();
        }
    }

    /// <summary>
    /// Decides the next cell once the piece is at rest. A locked cell lands the piece in place.
    /// Otherwise the scan goes down from row - 1 and takes the first empty cell. It passes over
    /// cells that are not empty but have map item 0, and stops at the first cell with a nonzero map
    /// item. Example: at row 5, with row 4 non-empty and item 0 and row 3 empty, the new row is 3.
    /// If there is no drop, it tries down-left first, then down-right. Only when both fail, or on
    /// row 0, does the piece land.
    /// </summary>
    private void PushDown()
    {
        Level level = manager.getLevel();
        if (manager.getLevel().IsCellLocked(column, row))
        {
            if (!isLanded)
            {
                onLanded(true);
            }
            return;
        }

        // Tells the manager this column is being processed before the piece picks its new cell.
        manager.dropFruit(column);

        int newRow = row;

        for (int i = row - 1; i >= 0; i--)
        {
            if (level.IsCellEmpty(column, i))
            {
                newRow = i;
                break;
            }
            else
            {
                if (level.getLevelMapItemAtLocation(column, i) != 0)
                {
                    break;
                }
            }
        }

        if (newRow != row)
        {
            // Only updates the Level map and the target cell; the visible fall happens over the
            // following frames in MoveToPosition.
            setCoordinates(column, newRow);
        }
        else
        {
            if (row > 0)
            {
                // Left is tried before right, so when both diagonals are open the piece always
                // slides left.
                if (level.IsCellEmpty(column - 1, row - 1) && level.AllowSideMove(column - 1, row - 1))
                {
                    setCoordinates(column - 1, row - 1);
                }
                else
                {
                    if (level.IsCellEmpty(column + 1, row - 1) && level.AllowSideMove(column + 1, row - 1))
                    {
                        setCoordinates(column + 1, row - 1);
                    }
                    else
                    {
                        // The isLanded guard makes onLanded, and so onFruitReady, fire once per
                        // landing rather than every idle frame.
                        if (!isLanded)
                        {
                            onLanded(true);
                        }
                    }
                }
            }
            else
            {
                if (!isLanded)
                {
                    onLanded(true);
                }
            }
        }
    }

    /// <summary>
    /// Clears the old cell before writing the new one, so a call with the same cell still leaves
    /// the piece registered. isLanded is reset, so the next rest reports a fresh landing. Destroyed
    /// pieces are ignored so they cannot re-enter the map.
    /// </summary>
    public void setCoordinates(int newColumn, int newRow)
    {
        if (!destroyed)
        {
            isLanded = false;
            manager.getLevel().setFruitLocation(column, row, null);
            column = newColumn;
            row = newRow;
            manager.getLevel().setFruitLocation(newColumn, newRow, this);
        }
    }

    /// <summary>
    /// Selecting goes through addEffect, which also destroys any running effectObject. Either way
    /// the hint flag is cleared, which stops a running hint.
    /// </summary>
    public void SetSelected(bool isSelected)
    {
        if (isSelected)
        {
            if (!selectObject)
            {
                addEffect("select");
            }
        }
        else
        {
            if (selectObject)
            {
                Destroy(selectObject);
            }
        }
        hintActive = false;
    }

    /// <summary>
    /// Resets the acceleration so the next fall starts slow. A vegetable that lands at or below its
    /// column floor is reported and hit with score 10 straight away, skipping the ready and column
    /// notifications. Other pieces notify onFruitReady only on the change from not landed to
    /// landed. They report onColumnLand whenever the Level says the whole column has settled.
    /// </summary>
    private void onLanded(bool landed)
    {
        accelerator = 0;
        bool wasLanded = isLanded;
        isLanded = landed;

        if (IsVegetable)
        {
            if (row <= manager.getLevel().GetColumnFloor(column))
            {
                manager.OnVegetableLand();
                // HitFruit makes the same floor comparison, so this self-hit passes its vegetable
                // check.
                HitFruit(this, 10);
                return;
            }
        }

        if (!wasLanded && landed)
        {
            manager.onFruitReady();
        }
        if (manager.getLevel().isColumnLanded(column))
        {
            manager.onColumnLand(column);
        }
    }

    /// <summary>
    /// Clears both the current effect and the selection first, so at most one of each exists.
    /// Cherries accept only "select", destroyed pieces get nothing, and vegetables support only
    /// "select". An unknown name simply clears the existing effects.
    /// </summary>
    public void addEffect(string name)
    {
        //removing effect if it exist
        if (effectObject)
        {
            Destroy(effectObject);
        }
        if (selectObject)
        {
            Destroy(selectObject);
        }

        if (isCherry() && name != "select")
        {
            return;
        }

        if (destroyed)
        {
            return;
        }

        Vector3 newPos = new Vector3(transform.position.x, transform.position.y, 0.7f);

        if (IsVegetable)
        {
            switch (name)
            {
                case "select":
                    if (effects[1])
                    {
                        selectObject = Instantiate(effects[1], newPos, Quaternion.identity);
                    }
                    selectObject.transform.parent = this.transform;
                    break;
            }
            return;
        }

        switch (name)
        {
            case "hit":
                if (effects[0])
                {
                    effectObject = Instantiate(effects[0], newPos, Quaternion.identity);
                }
                break;
            case "select":
                if (effects[1])
                {
                    selectObject = Instantiate(effects[1], newPos, Quaternion.identity);
                }
                break;
            case "lightening":
                if (effects[2])
                {
                    effectObject = Instantiate(effects[2], newPos, Quaternion.identity);
                }
                break;
        }

        // Parenting keeps the effect on the piece; DestroyEffect polls it to know when the piece
        // may be removed.
        if (effectObject)
        {
            effectObject.transform.parent = this.transform;
        }
    }

    public bool isDestroyed()
    {
        return destroyed;
    }

    /// <summary>
    /// target is the piece that caused the hit and may be this piece itself. The destroyed check
    /// means a piece caught by several blasts is scored once. Cherries are never destroyed here;
    /// they only report the hit. A vegetable above its column floor ignores the hit. At or below
    /// the floor it lowers the level's vegetable count and is destroyed.
    /// </summary>
    public void HitFruit(Fruit target, int hitScore)
    {
        if (destroyed)
        {
            return;
        }

        if (!this.gameObject)
        {
            return;
        }

        if (isBomb() && bombRef.isExploded)
        {
            return;
        }

        if (!this.gameObject.activeSelf)
        {
            return;
        }

        if (isCherry())
        {
            manager.onFruitHit(this, column, row);
            return;
        }

        if (IsVegetable)
        {
            if (row > manager.getLevel().GetColumnFloor(column))
            {
                return;
            }
            else
            {
                manager.getLevel().SetVegetables(manager.getLevel().GetVegetables() - 1);
                destroyed = true;
            }
        }

        // Set before the coroutine starts, so hits arriving during the animation hit the early
        // return above.
        destroyed = true;
        manager.addScore(hitScore, column, row);

        StartCoroutine(DestroyEffect(target, hitScore));
    }

    /// <summary>
    /// Plays the removal and any power-up effect, then either revives the piece or removes it. The
    /// level checks are separate ifs in order 1, 2, 3. The juice branch sets powerUp to 0 when it
    /// ends, and the ruby branch does the same before its hits, so those hits fall through with no
    /// power. A revive through BonusPowerUp keeps the piece's cell; otherwise the cell is freed and
    /// the piece goes back to PoolManager.
    /// </summary>
    IEnumerator DestroyEffect(Fruit target, int hitScore)
    {
        Level level = manager.getLevel();

        hintActive = false;
        if (selectObject)
        {
            Destroy(selectObject);
        }

        if (!IsVegetable)
        {
            // Vegetables skip this report; their count was already updated in HitFruit.
            manager.onFruitHit(this, column, row);
        }

        if (powerUp == 0)
        {
            if (popEffect)
            {
                // The pop animation is fetched from the pool by this piece's tag, so each kind
                // gets its own pop.
                UVAnimation popAnimation = PoolManager.getInstance().getPopEffect(this.tag);
                if (popAnimation)
                {
                    popAnimation.gameObject.transform.position = this.transform.position;
                    popAnimation.Play();
                }
                GetComponent<Renderer>().enabled = false;
            }
        }
        else
        {
            // Powered pieces and their partner move forward in z so they draw over their
            // neighbours during the blast.
            this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, 0.89f);
            if (target)
            {
                target.transform.position = new Vector3(target.transform.position.x, target.transform.position.y, 0.88f);
            }
        }

        if (powerUp == 1)
        {
            //JUICE EXPLOOOOOSSSION!
            UVAnimation JuiceExpEffect = PoolManager.getInstance().getGlassShatterEffect();
            if (JuiceExpEffect)
            {
                JuiceExpEffect.transform.position = this.transform.position;
                JuiceExpEffect.Play();
            }
            GetComponent<Renderer>().enabled = false;
            // GameManager.VerticalHitDirect alternates the sweep direction between juice blasts.
            // When it is true, this blast sweeps the row and flips it to false; otherwise it
            // sweeps the column and flips it to true. The argument passed here is true exactly
            // when the sweep is vertical.
            manager.OnJuiceExplode(this, !GameManager.VerticalHitDirect);
            manager.HitGhosts(column, row);
            // Chain hits grow by 20 per juice, capped at 100; a 90 becomes 100.
            hitScore += 20;
            if (hitScore > 100)
            {
                hitScore = 100;
            }

            if (GameManager.VerticalHitDirect)
            {
                GameManager.VerticalHitDirect = false;
                // Each step, 0.12 s apart, hits the two cells at distance i on either side. The
                // loop runs to the board width, so the sweep reaches every cell in the row from
                // any start. From column 3 on 8 columns, the left side goes to -4 and the right
                // side to 10. Coordinates with no fruit, including off-board ones, go to HitBlock.
                for (int i = 1; i < level.GetColumns(); i++)
                {
                    yield return new WaitForSeconds(0.12f);
                    Fruit leftFruit = level.getFruitAtLocation(column - i, row);
                    if (leftFruit)
                    {
                        leftFruit.HitFruit(this, hitScore);
                    }
                    else
                    {
                        manager.HitBlock(this, column - i, row, false);
                    }
                    manager.HitGhosts(column - i, row);

                    Fruit rightFruit = level.getFruitAtLocation(column + i, row);
                    if (rightFruit)
                    {
                        rightFruit.HitFruit(this, hitScore);
                    }
                    else
                    {
                        manager.HitBlock(this, column + i, row, false);
                    }
                    manager.HitGhosts(column + i, row);

                    // After two steps the piece frees its own cell while the sweep goes on, and
                    // the flag stops the final cleanup from clearing it again.
                    if (i == 2)
                    {
                        level.setFruitLocation(column, row, null);
                        IsRemovedFromMap = true;
                    }
                }
            }
            else
            {
                GameManager.VerticalHitDirect = true;
                for (int i = 1; i < level.GetRows(); i++)
                {
                    yield return new WaitForSeconds(0.12f);
                    Fruit topFruit = level.getFruitAtLocation(column, row + i);
                    if (topFruit)
                    {
                        topFruit.HitFruit(this, hitScore);
                    }
                    else
                    {
                        manager.HitBlock(this, column, row + i, false);
                    }
                    manager.HitGhosts(column, row + i);

                    Fruit bottomFruit = level.getFruitAtLocation(column, row - i);
                    if (bottomFruit)
                    {
                        bottomFruit.HitFruit(this, hitScore);
                    }
                    else
                    {
                        manager.HitBlock(this, column, row - i, false);
                    }
                    manager.HitGhosts(column, row - i);

                    if (i == 2)
                    {
                        level.setFruitLocation(column, row, null);
                        IsRemovedFromMap = true;
                    }
                }
            }

            // Going through the setter resets the material and keeps the jug and ruby blocks below
            // from running for this piece.
            powerUp = 0;
        }

        if (powerUp == 2)
        {
            //JUG SPLASH!
            bool BothJugs = false;
            // Two jugs meet when the hit came from another level-2 piece, such as when two jugs
            // are swapped together.
            if (target && target.powerUp == 2)
            {
                BothJugs = true;
            }

            if (BothJugs)
            {
                manager.OnJugExplode(this, true);
                // The two jugs grow together by copying this piece's scale onto the target each
                // frame.
                this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, 0.6f);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 newScale = this.transform.localScale;
                    newScale.x = newScale.y = newScale.y + powerScaleUpSpeed;
                    this.transform.localScale = newScale;
                    if (target)
                    {
                        target.transform.localScale = newScale;
                    }
                    yield return null;
                }

                UVAnimation shatterEffect = PoolManager.getInstance().getJugShatterEffect();
                if (shatterEffect)
                {
                    shatterEffect.transform.position = this.transform.position;
                    shatterEffect.Play();
                }
                GetComponent<Renderer>().enabled = false;
                hitScore += 30;
                if (hitScore > 100)
                {
                    hitScore = 100;
                }

                // The 8 neighbours are listed orthogonal first and then diagonal. Vector2 holds
                // floats, so each is floored back to an int, and off-board cells go to the Level
                // and HitBlock as they are.
                List<Vector2> cells = new List<Vector2>();
                cells.Add(new Vector2(column, row - 1));
                cells.Add(new Vector2(column, row + 1));
                cells.Add(new Vector2(column - 1, row));
                cells.Add(new Vector2(column + 1, row));

                cells.Add(new Vector2(column - 1, row - 1));
                cells.Add(new Vector2(column + 1, row - 1));
                cells.Add(new Vector2(column + 1, row + 1));
                cells.Add(new Vector2(column - 1, row + 1));

                for (int i = 0; i < cells.Count; i++)
                {
                    Fruit hitFruit = manager.getLevel().getFruitAtLocation(Mathf.FloorToInt(cells[i].x), Mathf.FloorToInt(cells[i].y));
                    if (hitFruit)
                    {
                        hitFruit.HitFruit(this, hitScore);
                    }
                    else
                    {
                        manager.HitBlock(this, Mathf.FloorToInt(cells[i].x), Mathf.FloorToInt(cells[i].y), false);
                    }
                    manager.HitGhosts(Mathf.FloorToInt(cells[i].x), Mathf.FloorToInt(cells[i].y));
                }
                manager.HitGhosts(column, row);

                target.powerUp = 0;
            }
            else
            {

                for (int i = 0; i < 8; i++)
                {
                    Vector3 newScale = this.transform.localScale;
                    newScale.x = newScale.y = newScale.y + powerScaleUpSpeed;
                    this.transform.localScale = newScale;
                    yield return null;
                }

                // A single jug grows for 8 frames, reports, and then shrinks for 8 frames, clamped
                // at 0 so the scale never turns negative.
                manager.OnJugExplode(this, false);

                for (int i = 0; i < 8; i++)
                {
                    Vector3 newScale = this.transform.localScale;
                    newScale.x = newScale.y = newScale.y - powerScaleDownSpeed;
                    if (newScale.x < 0 || newScale.y < 0)
                    {
                        newScale.x = newScale.y = 0;
                    }
                    this.transform.localScale = newScale;
                    yield return null;
                }

                GetComponent<Renderer>().enabled = false;

                // Jug splashes add 30 to the chain score, capped at 100.
                hitScore += 30;
                if (hitScore > 100)
                {
                    hitScore = 100;
                }

                List<Vector2> cells = new List<Vector2>();
                cells.Add(new Vector2(column, row - 1));
                cells.Add(new Vector2(column, row + 1));
                cells.Add(new Vector2(column - 1, row));
                cells.Add(new Vector2(column + 1, row));

                cells.Add(new Vector2(column - 1, row - 1));
                cells.Add(new Vector2(column + 1, row - 1));
                cells.Add(new Vector2(column + 1, row + 1));
                cells.Add(new Vector2(column - 1, row + 1));

                for (int i = 0; i < cells.Count; i++)
                {
                    Fruit hitFruit = manager.getLevel().getFruitAtLocation(Mathf.FloorToInt(cells[i].x), Mathf.FloorToInt(cells[i].y));
                    if (hitFruit)
                    {
                        hitFruit.HitFruit(this, hitScore);
                    }
                    else
                    {
                        manager.HitBlock(this, Mathf.FloorToInt(cells[i].x), Mathf.FloorToInt(cells[i].y), false);
                    }
                    manager.HitGhosts(Mathf.FloorToInt(cells[i].x), Mathf.FloorToInt(cells[i].y));
                }
                manager.HitGhosts(column, row);
            }
        }

        if (powerUp == 3)
        {
            //ZAAAPPPPP!
            manager.OnRubyExplode(this);
            // The pop prefab is instantiated fresh here rather than taken from the pool.
            if (popEffect)
            {
                Instantiate(popEffect, this.transform.position, Quaternion.identity);
            }

            //scaling up
            for (int i = 0; i < 8; i++)
            {
                Vector3 newScale = this.transform.localScale;
                newScale.x = newScale.y = newScale.y + powerScaleUpSpeed;
                this.transform.localScale = newScale;
                if (target)
                {
                    target.transform.localScale = newScale;
                }
                yield return null;
            }

            //scaling down
            for (int i = 0; i < 8; i++)
            {
                Vector3 newScale = this.transform.localScale;
                newScale.x = newScale.y = newScale.y - powerScaleDownSpeed;
                this.transform.localScale = newScale;
                if (target)
                {
                    target.transform.localScale = newScale;
                }
                yield return null;
            }

            GetComponent<Renderer>().enabled = false;

            // The first item's tag is the fallback when there is no target; a real target's tag
            // and level replace it.
            string targetTag = manager.getLevel().getFirstItem(false).tag;

            int targetPowerUp = 0;
            if (target)
            {
                targetTag = target.tag;
                targetPowerUp = target.powerUp;
            }
            powerUp = 0;

            // Ruby hits add 10, capped at 100.
            hitScore += 10;
            if (hitScore > 100)
            {
                hitScore = 100;
            }

            // A ruby hit by itself picks the tag of a random fruit from the Level instead.
            if (target.ID == ID)
            {
                targetTag = manager.getLevel().getRandomFruit(true, false).tag;
            }

            // Ruby with ruby clears the board. Both rubies hide, the target is hit, and then every
            // column and row is scanned. Each live fruit outside the target's cell gets the
            // lightning effect and has its level cleared, so its own power does not fire. It is
            // then hit, one per frame. Each hit fruit waits for its lightning effect to end before
            // leaving the board.
            if (targetTag == "ruby")
            {
                if (target)
                {
                    target.GetComponent<Renderer>().enabled = false;
                }

                GetComponent<Renderer>().enabled = false;

                if (popEffect)
                {
                    Instantiate(popEffect, new Vector3(column, row, 0.5f), Quaternion.identity);
                }


                if (target)
                {
                    target.powerUp = 0;
                    target.HitFruit(this, hitScore);
                }

                yield return null;

                for (int i = 0; i < level.GetColumns(); i++)
                {
                    for (int j = 0; j < level.GetRows(); j++)
                    {
                        Fruit targetFruit = level.getFruitAtLocation(i, j);
                        if (targetFruit)
                        {
                            if (targetFruit.row != target.row || targetFruit.column != target.column)
                            {
                                if (!targetFruit.isDestroyed())
                                {
                                    targetFruit.addEffect("lightening");
                                    targetFruit.powerUp = 0;
                                    targetFruit.HitFruit(this, hitScore);
                                    yield return null;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Ruby with a powered piece of another tag: gravity is suspended for the whole
                // sequence so converted pieces stay put. Each matching non-bomb piece is converted
                // to the partner's level 1 or 2, with an achievement call, 0.08 s apart. The list
                // is then hit 0.2 s apart, with the first converted piece as every hit's source.
                if (targetPowerUp > 0 && target.ID != ID)
                {

                    manager.GravityActive = false;
                    for (int i = 0; i < 8; i++)
                    {
                        Vector3 newScale = this.transform.localScale;
                        newScale.x = newScale.y = newScale.y - powerScaleDownSpeed;
                        this.transform.localScale = newScale;
                        yield return null;
                    }

                    List<Fruit> hitList = new List<Fruit>();
                    // FindGameObjectsWithTag returns only active objects, so the search covers
                    // live pieces whatever their grid cells.
                    GameObject[] tagMatches = GameObject.FindGameObjectsWithTag(targetTag);
                    foreach (GameObject matchObject in tagMatches)
                    {

                        if (matchObject)
                        {
                            Fruit targetFruit = matchObject.GetComponent<Fruit>();
                            if (targetFruit && targetFruit.tag == targetTag && !targetFruit.isBomb())
                            {
                                if (targetPowerUp == 1)
                                {
                                    // Setting this piece's own level also runs the setter on it,
                                    // so the value copied to each match comes from powerUp.
                                    powerUp = 1;
                                    Achievements.getInstance().OnJuiceCreate();
                                }
                                if (targetPowerUp == 2)
                                {
                                    powerUp = 2;
                                    Achievements.getInstance().OnJugCreate();
                                }
                                targetFruit.powerUp = powerUp;
                                hitList.Add(targetFruit);

                                yield return new WaitForSeconds(0.08f);
                            }
                        }
                    }

                    for (int i = 0; i < hitList.Count; i++)
                    {
                        hitList[i].HitFruit(hitList[0], hitScore);
                        yield return new WaitForSeconds(0.2f);
                    }

                    manager.GravityActive = true;
                }
                else
                {
                    //SEND BEAMS
                    List<Fruit> hitList = new List<Fruit>();
                    for (int i = 0; i < level.GetColumns(); i++)
                    {
                        for (int j = 0; j < level.GetRows(); j++)
                        {
                            Fruit targetFruit = level.getFruitAtLocation(i, j);
                            if (targetFruit && targetFruit.tag == targetTag)
                            {
                                hitList.Add(targetFruit);
                                manager.AddRubyBeam(this, targetFruit);
                            }
                        }
                    }

                    yield return new WaitForSeconds(0.3f);

                    hitList.Reverse();
                    for (int i = 0; i < hitList.Count; i++)
                    {
                        Fruit tempFruit = hitList[i];
                        // Unity's null check skips any piece destroyed during the 0.3 s wait.
                        if (tempFruit)
                        {
                            tempFruit.HitFruit(this, hitScore);
                        }
                    }
                }
            }
        }

        // Every path hides the piece here, including a plain pop with no popEffect.
        GetComponent<Renderer>().enabled = false;

        if (TimeBonusInstance)
        {
            // The time-bonus icon grows by 0.05 for 10 frames before the bonus is reported and the
            // icon removed.
            for (int i = 0; i < 10; i++)
            {
                Vector3 tempScale = TimeBonusInstance.transform.localScale;
                tempScale.x = tempScale.y = tempScale.x + 0.05f;
                TimeBonusInstance.transform.localScale = tempScale;
                yield return null;
            }

            manager.OnTimeBonusHit(this);
            Destroy(TimeBonusInstance);
        }

        // A revive keeps the piece in its cell. The bonus level is applied through the setter and
        // the piece reappears. After 0.25 s, destroyed and isLanded are cleared so Update moves it
        // again and PushDown reports a new landing. BonusPowerUp is zeroed so this happens only
        // once.
        if (BonusPowerUp > 0 && !IsRemovedFromMap)
        {
            powerUp = BonusPowerUp;
            BonusPowerUp = 0;
            GetComponent<Renderer>().enabled = true;
            yield return new WaitForSeconds(0.25f);
            destroyed = false;
            isLanded = false;
        }
        else
        {
            //wait while last effect plays, before removing fruit from game
            while (effectObject)
            {
                yield return null;
            }

            yield return new WaitForSeconds(0.15f);
            if (!IsRemovedFromMap)
            {
                // The cell is cleared before dropFruits so the manager sees the gap and can refill
                // it, and the piece is pooled last.
                level.setFruitLocation(column, row, null);
            }
            manager.onFruitReady();
            manager.dropFruits();
            PoolManager.getInstance().cacheFruit(this);
        }

        yield return null;
    }

    /// <summary>
    /// Only a live non-bomb, non-cherry piece that is active during Ready play can turn into coral;
    /// the manager is told before the animation starts.
    /// </summary>
    public void SpreadCoral()
    {
        if (!destroyed && !isBomb() && manager.GameStatus == GameManager.GameStatusList.Ready && this.gameObject.activeSelf)
        {
            if (!isCherry())
            {
                manager.OnCoralSpread();
                StartCoroutine(StartSpreadCoral());
            }
        }
    }

    /// <summary>
    /// Marks the piece destroyed at once so hits and movement stop. A coral with health 1 is built
    /// on this cell and its map item written as 65. It grows from 0.1 by 0.05 per frame until 1.5,
    /// about 28 frames. The fruit is then swapped out of the fruit map for the coral object and
    /// pooled, and the manager checks game over and readiness.
    /// </summary>
    IEnumerator StartSpreadCoral()
    {
        destroyed = true;
        Level level = manager.getLevel();

        hintActive = false;
        if (selectObject)
        {
            Destroy(selectObject);
        }

        GetComponent<Renderer>().enabled = false;

        GameObject newGameObject = Instantiate(CoralPrefab, transform.position, Quaternion.identity);
        Coral newCoral = newGameObject.GetComponent<Coral>();
        newCoral.column = column;
        newCoral.row = row;
        newCoral.health = 1;
        newCoral.UpdateTexture();

        //growing
        if (newGameObject)
        {
            level.setLevelMapItemAtLocation(column, row, 65);
            Vector3 scale = newGameObject.transform.localScale;
            scale.x = scale.y = 0.1f;
            newGameObject.transform.localScale = scale;

            bool isScaledUp = false;
            while (!isScaledUp)
            {
                if (newGameObject)
                {
                    Vector3 newScale = newGameObject.transform.localScale;
                    newScale.x += 0.05f;
                    newScale.y += 0.05f;
                    newGameObject.transform.localScale = newScale;

                    if (newGameObject.transform.localScale.y >= 1.5f)
                    {
                        isScaledUp = true;
                    }
                }
                else
                {
                    isScaledUp = true;
                }
                yield return null;
            }
        }

        //adding new Object to the map
        level.setFruitLocation(column, row, null);
        level.setGameObjectLocation(column, row, newGameObject);
        PoolManager.getInstance().cacheFruit(this);
        manager.CheckGameOver();
        manager.onFruitReady();

        yield return null;
    }

    /// <summary>
    /// destroyed is set before the coroutine starts, so repeat calls and hits during the animation
    /// are refused. angry is passed through to the ice cube.
    /// </summary>
    public void Freeze(bool angry)
    {
        if (!destroyed && !isBomb() && manager.GameStatus == GameManager.GameStatusList.Ready && this.gameObject.activeSelf)
        {
            destroyed = true;
            manager.OnIceCreate();
            StartCoroutine(StartFreeze(angry));
        }
    }

    /// <summary>
    /// A cherry first grows to 2.5 at z 0.75. Every frozen piece then shrinks by 0.1 per frame
    /// until its scale is 0.1 or less, and 1.05 takes 10 frames. An ice cube appears at 0.1 and
    /// grows by 0.1 per frame to 1, about 9 frames. It then replaces the fruit in the Level and the
    /// fruit is pooled.
    /// </summary>
    IEnumerator StartFreeze(bool angry)
    {
        Level level = manager.getLevel();

        hintActive = false;
        if (selectObject)
        {
            Destroy(selectObject);
        }

        if (isCherry())
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, 0.75f);
            while (transform.localScale.y < 2.5f)
            {
                Vector3 newScale = transform.localScale;
                newScale.x = newScale.y = newScale.y + 0.1f;
                transform.localScale = newScale;
                yield return null;
            }
        }

        while (transform.localScale.y > 0.1f)
        {
            Vector3 newScale = transform.localScale;
            newScale.x = newScale.y = newScale.y - 0.1f;
            transform.localScale = newScale;
            yield return null;
        }

        //show Ice
        GameObject newGameObject = Instantiate(IceCubePrefab, transform.position, Quaternion.identity);

        Vector3 scale = newGameObject.transform.localScale;
        scale.x = scale.y = 0.1f;
        newGameObject.transform.localScale = scale;
        IceCube newIceCube = newGameObject.GetComponent<IceCube>();
        newIceCube.column = column;
        newIceCube.row = row;
        newIceCube.angry = angry;

        if (newGameObject)
        {
            level.setLevelMapItemAtLocation(column, row, 26); //IceCube
            bool isScaledUp = false;
            while (!isScaledUp)
            {
                if (newGameObject)
                {
                    Vector3 newScale = newGameObject.transform.localScale;
                    newScale.x += 0.1f;
                    newScale.y += 0.1f;
                    newGameObject.transform.localScale = newScale;

                    if (newGameObject.transform.localScale.y >= 1f)
                    {
                        isScaledUp = true;
                    }
                }
                else
                {
                    isScaledUp = true;
                }
                yield return null;
            }
        }

        //adding new Object to the map
        level.setFruitLocation(column, row, null);
        level.setGameObjectLocation(column, row, newGameObject);
        PoolManager.getInstance().cacheFruit(this);
        manager.CheckGameOver();
        manager.onFruitReady();
        // Freezing a cherry ends the game after the usual map and readiness updates.
        if (isCherry())
        {
            manager.GameOver();
        }

        yield return null;
    }

    public bool isLocked()
    {
        return manager.getLevel().IsCellLocked(column, row);
    }

    public bool isCherry()
    {
        // Cherries are recognised by the "Cherries" tag alone.
        if (this.tag == "Cherries")
        {
            return true;
        }
        return false;
    }

    public bool isBomb()
    {
        // True whenever a Bomb component was cached in Start.
        if (bombRef)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// False while destroyed, or while the transform is not exactly on its cell; exact float
    /// equality works because MoveToPosition clamps to integers. On an unlocked cell it is also
    /// false if the cell below or either lower diagonal is empty, since the piece may still fall.
    /// Otherwise it returns the isLanded flag.
    /// </summary>
    public bool isFruitLanded()
    {
        if (destroyed)
        {
            return false;
        }
        if (row != transform.position.y || column != transform.position.x)
        {
            return false;
        }

        if (!manager.getLevel().IsCellLocked(column, row))
        {
            if (manager.getLevel().IsCellEmpty(column, row - 1))
            {
                return false;
            }
            if (manager.getLevel().IsCellEmpty(column - 1, row - 1))
            {
                return false;
            }
            if (manager.getLevel().IsCellEmpty(column + 1, row - 1))
            {
                return false;
            }
        }
        return isLanded;
    }
}
