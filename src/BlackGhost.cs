/*
 * A grid enemy that, on a repeating timer, jumps to a random fruit cell, sometimes leaving a ghost
 * or a pumpkin at the cell it left. It plays a sprite-sheet animation while idle and is destroyed
 * after enough hits. The fields column and row match the cell where it is registered in the
 * level's ghost map. The isMoving flag blocks new moves and pauses the idle animation. Awake must
 * fetch the manager before Start uses it to register the ghost and schedule RunAround.
 */
using System.Collections;
using UnityEngine;

public class BlackGhost : MonoBehaviour
{
	public GameObject DestroyEffect;
	public AudioClip GhostHitSound;
	public AudioClip GhostKillSound;
	public AudioClip MoveSound;
	public AudioClip ItemDropSound;
	public Material LeftSide;
	public Material RightSide;
	public Material MoveLeftMaterial;
	public Material MoveRightMaterial;
	public GameObject PumpkinPrefab;
	public GameObject GhostPrefab;
	public int column;
	public int row;
	public int health = 4;
	private GameManager manager;
	private float moveSpeed = 3f;
	public bool DropGhost;
	public float uvAnimationTileX = 5f;
	public float uvAnimationTileY = 5f;
	public float framesPerSecond = 20f;
	private float index;
	private bool isMoving;
	private int lastPosX = -1;
	private int lastPosY = -1;
	private int MovingDelay = 8;
	private bool RightDirection = true;

	private void Awake()
	{
		manager = GameManager.getInstance();
	}

	private void Start()
	{
		// Adds a quarter of the level difficulty to the base speed. The zero check below sets a
		// floor only when that sum is exactly zero.
		moveSpeed += manager.getLevel().getDifficulty() / 4;
		if (moveSpeed == 0f)
		{
			moveSpeed = 1f;
		}
		// The first move comes after a random delay that starts at MovingDelay and reaches up to
		// 13 more. It then repeats every MovingDelay + (8 - difficulty) seconds, so difficulty 2
		// gives 14 seconds.
		InvokeRepeating("RunAround", Random.Range(MovingDelay, MovingDelay + Random.Range(4, 14)), MovingDelay + (8 - manager.getLevel().getDifficulty()));
		manager.getLevel().setGhostLocation(column, row, gameObject);
	}

	private void RunAround()
	{
		// Skipped while a move is still animating or play is paused, so moves never overlap.
		if (isMoving || manager.GameStatus != GameManager.GameStatusList.Ready || !manager.allowMove)
		{
			return;
		}
		Fruit randomFruit = manager.getLevel().getRandomFruit(true, true);
		if (!randomFruit)
		{
			return;
		}
		// Clears the old cell before registering the new one, so the ghost map lists this ghost at
		// one cell only.
		manager.getLevel().setGhostLocation(column, row, null);
		lastPosX = column;
		lastPosY = row;
		column = randomFruit.column;
		row = randomFruit.row;
		manager.getLevel().setGhostLocation(column, row, gameObject);
		Fruit fruitAtLocation = manager.getLevel().getFruitAtLocation(lastPosX, lastPosY);
		// A 1-in-6 drop, and only when a fruit still sits on the cell just left.
		if (Random.Range(0, 6) == 1 && fruitAtLocation)
		{
			if (DropGhost)
			{
				// The spawned ghost only gets its grid coordinates set here.
				GameObject ghostObject = Instantiate(GhostPrefab, new Vector3(lastPosX, lastPosY, 0.6f), Quaternion.identity);
				Ghost ghost = ghostObject.GetComponent<Ghost>();
				ghost.column = lastPosX;
				ghost.row = lastPosY;
			}
			else
			{
				// The pumpkin replaces the fruit: it is registered at that cell, the map value is
				// set to 50, the fruit goes back to the pool and its slot is cleared.
				GameObject pumpkinObject = Instantiate(PumpkinPrefab, new Vector3(lastPosX, lastPosY, 1f), Quaternion.identity);
				Pumpkin pumpkin = pumpkinObject.GetComponent<Pumpkin>();
				pumpkin.column = lastPosX;
				pumpkin.row = lastPosY;
				manager.getLevel().setGameObjectLocation(lastPosX, lastPosY, pumpkinObject);
				manager.getLevel().setLevelMapItemAtLocation(lastPosX, lastPosY, 50);
				PoolManager.getInstance().cacheFruit(fruitAtLocation);
				manager.getLevel().setFruitLocation(lastPosX, lastPosY, null);
			}
			manager.PlaySound(ItemDropSound, 1f);
		}
		isMoving = true;
		GetComponent<Renderer>().material = MoveRightMaterial;
		RightDirection = true;
		// It faces left only when the target column is lower, so a purely vertical move keeps the
		// right-facing material.
		if (column < lastPosX)
		{
			GetComponent<Renderer>().material = MoveLeftMaterial;
			RightDirection = false;
		}
		StartCoroutine(MoveToPosition());
	}

	private IEnumerator MoveToPosition()
	{
		manager.PlaySound(MoveSound, 1f);
		// Each step scales with the axis distance, so both axes arrive together in about
		// 1/moveSpeed seconds. For example, speed 3 over 3 cells moves 9 units per second.
		// Clamping to the target lets the exact equality test end the loop.
		float xMoveSize = Mathf.Abs(transform.position.x - column);
		float yMoveSize = Mathf.Abs(transform.position.y - row);
		while (transform.position.x != column || transform.position.y != row)
		{
			Vector3 newPosition = new Vector3(transform.position.x, transform.position.y, 0.5f);
			if (transform.position.x < column)
			{
				newPosition.x += moveSpeed * Time.deltaTime * xMoveSize;
				if (newPosition.x > column)
				{
					newPosition.x = column;
				}
			}
			else if (transform.position.x > column)
			{
				newPosition.x -= moveSpeed * Time.deltaTime * xMoveSize;
				if (newPosition.x < column)
				{
					newPosition.x = column;
				}
			}
			if (transform.position.y < row)
			{
				newPosition.y += moveSpeed * Time.deltaTime * yMoveSize;
				if (newPosition.y > row)
				{
					newPosition.y = row;
				}
			}
			else if (transform.position.y > row)
			{
				newPosition.y -= moveSpeed * Time.deltaTime * yMoveSize;
				if (newPosition.y < row)
				{
					newPosition.y = row;
				}
			}
			transform.position = newPosition;
			yield return null;
		}
		if (RightDirection)
		{
			GetComponent<Renderer>().material = RightSide;
		}
		else
		{
			GetComponent<Renderer>().material = LeftSide;
		}
		isMoving = false;
		// A 2-in-3 chance to start the next move at once, without waiting for the timer.
		if (Random.Range(0, 3) != 1)
		{
			RunAround();
		}
		yield return null;
	}

	private void Update()
	{
		if (!isMoving)
		{
			// Steps through the 5x5 tiles at framesPerSecond and wraps to 0 after the last one.
			index += Time.smoothDeltaTime * framesPerSecond;
			if (index > uvAnimationTileX * uvAnimationTileY)
			{
				index = 0f;
			}
			Vector2 tileSize = new Vector2(1f / uvAnimationTileX, 1f / uvAnimationTileY);
			float tileColumn = Mathf.FloorToInt(Mathf.FloorToInt(index) % uvAnimationTileX);
			float tileRow = Mathf.FloorToInt(Mathf.FloorToInt(index) / uvAnimationTileX);
			// Rows are counted from the top of the texture. Index 7 gives column 2 and row 1, so
			// the offset is (0.4, 0.6).
			Vector2 offset = new Vector2(tileColumn * tileSize.x, 1f - tileSize.y - tileRow * tileSize.y);
			GetComponent<Renderer>().material.SetTextureOffset("_MainTex", offset);
			GetComponent<Renderer>().material.SetTextureScale("_MainTex", tileSize);
		}
	}

	public void OnHit()
	{
		// With the default health of 4, the first three hits only pulse the ghost and the fourth
		// destroys it.
		if (health > 1)
		{
			manager.PlaySound(GhostHitSound, 1f);
			health--;
			StartCoroutine(HitEffect());
		}
		else
		{
			manager.PlaySound(GhostKillSound, 1f);
			Instantiate(DestroyEffect, transform.position, Quaternion.identity);
			manager.getLevel().setGhostLocation(column, row, null);
			Destroy(gameObject);
		}
	}

	private IEnumerator HitEffect()
	{
		// It grows by 0.09 per frame for 15 frames, then shrinks by the same amount. Y is copied
		// from x, so the scale stays square.
		for (int i = 0; i < 15; i++)
		{
			Vector3 localScale = transform.localScale;
			localScale.x = localScale.y = localScale.x + 0.09f;
			transform.localScale = localScale;
			yield return null;
		}
		for (int i = 0; i < 15; i++)
		{
			Vector3 localScale = transform.localScale;
			localScale.x = localScale.y = localScale.x - 0.09f;
			transform.localScale = localScale;
			yield return null;
		}
		yield return null;
	}
}
