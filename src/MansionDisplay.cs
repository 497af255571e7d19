/*
 * Lets the player edit a mansion's tile design and prices the edits. The grid is made of 2-pixel
 * cells, 16 columns per bought part by 40 rows, across five stacked layers. Each layer keeps a
 * committed snapshot, a working copy that maps anchor-cell keys (x*40+y) to tile image ids, and an
 * occupancy grid that Refresh(true) rebuilds from that copy. StartDesign or StartRemoval enables
 * Update, which turns mouse or gamepad input into a drag rectangle; releasing the drag adds tiles
 * to or removes them from the active layer's working copy, and CalculateCosts then fills
 * mansionCosts. CanAfford and Purchase spend those costs, and ApproveRedesign or CancelRedesign
 * commits or discards every layer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Rewired;


public class MansionDisplay : MonoBehaviour, ObserverEngine.ObserverListener
{
	public const string MANSION_CHANNEL = "mansion_updates";
	public const string MANSION_EXPAND_MSG = "mansion_expanded";

	/// <summary>
	/// Total price of the pending edits, keyed by resource id. CalculateCosts rebuilds it, and
	/// FinalizeDesign empties it.
	/// </summary>
	[NonSerialized]public Dictionary<string,ResourceCostHint.ResourceCostRecord> mansionCosts = new Dictionary<string, ResourceCostHint.ResourceCostRecord>();
	
	public GameObject[] mansionPartPrefabs;
	public GameObject interactionButton;
	public GameObject rightPart, leftPart, partContainer;
	public Sprite deletionSprite;
	public GameObject structureContainer, structureDecorContainer, facadeContainer, columnContainter, groundDecorContainer;
	public GameObject emptyTileUIContainer;
	public GameObject pixelPrefab;
	/// <summary>
	/// Pooled preview objects for the current drag: green or red placement ghosts, or red overlays
	/// on tiles marked for deletion. CancelPendingSprites returns them to the pool.
	/// </summary>
	private List<GameObject> potentialSprites = new List<GameObject>();
	/// <summary>
	/// The two cursor colours tint the single cursor sprite, while the approved and denied colours
	/// tint the preview ghosts drawn across a dragged area.
	/// </summary>
	private Color placementColor = new Color(0.2f, 1f, 0.2f, 0.75f);
	private Color forbiddenPlacementColor = new Color(1f, 0.2f, 0.2f, 0.75f);
	private Color placementApprovedColor = new Color(0.1f, 0.7f, 0.1f, 0.5f);
	private Color placementDeniedColor = new Color(0.7f, 0.1f, 0.1f, 0.5f);
	public SpriteRenderer spriteCursor;
	public GameObject drawnSpritePrefab;
	/// <summary>
	/// The four red outline lines around the deletion rectangle, kept so that ClearDeletionLines
	/// can return them to the pool.
	/// </summary>
	private List<GameObject> deleteTiles = new List<GameObject>();


	/// <summary>
	/// One editor per layer, indexed by the integer value of MansionTileStruct.MansionLayer, so the
	/// array order must match that enum.
	/// </summary>
	private MansionLayerEditingStruct[] editingLayers = new MansionLayerEditingStruct[5];
	private MansionLayerEditingStruct activeEditingLayer;
	public bool madeChanges = false;

	private Rewired.Player inputHandler;

	/// <summary>
	/// Marks an unoccupied cell in tileFill. Real keys are x*40+y with non-negative coordinates, so
	/// they can never equal -1.
	/// </summary>
	private const int EMPTY_TILE_KEY = -1;

	/// <summary>
	/// Edit state for one layer. preEditTileCoordinates is the committed map, currentTiles the
	/// working copy that edits change, and tileFill records, for each cell, the key of the tile
	/// that covers it.
	/// </summary>
	private class MansionLayerEditingStruct
	{
		public Dictionary<int,int> preEditTileCoordinates;
		public Dictionary<int,int> currentTiles;
		public int[][] tileFill;
		public Dictionary<int, MansionTileImage> spriteDictionary;
		private MansionTileStruct mansion;
		public Transform container;
		public int sortingOrder;
		private int layerIndex;

		public MansionLayerEditingStruct(int _layerIndex, Dictionary<int,MansionTileImage> _activeSpriteLookupDictionary,
		                                 MansionTileStruct _mansion, Transform _targetContainer, int _sortingOrder)
		{
			layerIndex = _layerIndex;
			mansion = _mansion;
			// The committed map is held by reference, and the working copy is a separate
			// dictionary, so edits leave the mansion's stored data untouched until ApplyChanges.
			preEditTileCoordinates = mansion.layerTiles[layerIndex];
			currentTiles = new Dictionary<int, int>(preEditTileCoordinates);
			spriteDictionary = _activeSpriteLookupDictionary;
			container = _targetContainer;
			sortingOrder = _sortingOrder;
			ClearFill();

		}

		/// <summary>
		/// Allocates a fresh grid of 16 columns per bought part, each column 40 cells tall, all
		/// empty. It is rebuilt instead of reused so the grid width follows a change in
		/// partsBought.
		/// </summary>
		public void ClearFill()
		{
			tileFill = new int[16*mansion.partsBought][];


			for(int i = 0; i < tileFill.Length; i++)
			{
				tileFill[i] = new int[VERTICAL_TILE_AMOUNT];
				for(int j = 0; j < tileFill[i].Length; j++)
				{
					tileFill[i][j] = EMPTY_TILE_KEY;
				}
			}
		}


		/// <summary>
		/// Stores a copy of the working map into the mansion, makes that stored map the new
		/// snapshot, and starts a new working copy from it, so later edits again stay separate from
		/// the stored data.
		/// </summary>
		public void ApplyChanges()
		{
			mansion.layerTiles[layerIndex] = new Dictionary<int,int>(currentTiles);
			preEditTileCoordinates = mansion.layerTiles[layerIndex];
			currentTiles = new Dictionary<int,int>(preEditTileCoordinates);
		}

		/// <summary>
		/// Discards every working edit by copying the snapshot back. The occupancy grid is left
		/// alone, so callers follow this with Refresh(true).
		/// </summary>
		public void RevertChanges()
		{
			currentTiles = new Dictionary<int,int>(preEditTileCoordinates);
		}
	}

	public MansionTileStruct mansion;

	/// <summary>
	/// xStart/yStart is the cell where a drag began and xCurrent/yCurrent the cell it last reached.
	/// xGamepad/yGamepad is the cell the gamepad cursor points at, which is seeded from
	/// xCurrent/yCurrent when a mode starts.
	/// </summary>
	public int xStart, yStart, xCurrent, yCurrent, xGamepad, yGamepad;
	/// <summary>
	/// Image id written into the working map for each tile placed in addition mode.
	/// </summary>
	private int tileIndex;

	private Sprite tileSprite;
	private Vector3 targetPos;
	/// <summary>
	/// Invoked by GoBackToTileChoice when the player cancels out of a mode.
	/// </summary>
	private Util.VoidCallback stopCallback;

	private bool uiInitialized = false;
	public const int TILE_SIZE_PX = 2;

	/// <summary>
	/// One part is 32 pixels wide, which is 16 cells of TILE_SIZE_PX, the factor behind
	/// GetWidthInTiles.
	/// </summary>
	public const int PART_LENGTH_PX = 32;
	public const float MID_PART_Y = -8.5f;

	private Util.VoidCallback calculateCb;

	/// <summary>
	/// These two offsets place the grid origin relative to emptyTileUIContainer. Recalc and
	/// FillStructureUI both use them, so they must stay in step.
	/// </summary>
	public float GetTileZeroX()
	{
		return 6;
	}
	public float GetTileZeroY()
	{
		return 17.5f;
	}

	private void Start()
	{
		Recalc();
	}

	/// <summary>
	/// Works out the grid's world bounds. The left edge is topLeft.x and the bottom edge is
	/// bottomRight.y, which is row 0. The area spans 32 pixels per part and 32*2+16 = 80 pixels of
	/// height, matching 40 rows of 2 pixels. Every cell lookup depends on these values, so
	/// Refresh(true) runs only after they are set.
	/// </summary>
	public void Recalc()
	{
		topLeft = new Vector2(GetTileZeroX()+emptyTileUIContainer.transform.position.x, GetTileZeroY()+emptyTileUIContainer.transform.position.y+ PART_LENGTH_PX*2 + 16);
		bottomRight = new Vector2(GetTileZeroX()+emptyTileUIContainer.transform.position.x+PART_LENGTH_PX*mansion.partsBought, GetTileZeroY()+emptyTileUIContainer.transform.position.y);
		Refresh(true);
	}

	void Awake()
	{
		// The mansion is the first tile of the session's current island, cast to
		// MansionTileStruct.
		GameSession session = Profile.getInstance().activeSession;
		inputHandler = ReInput.players.GetPlayer(0);

		mansion = session.currentMap.islands[session.islandId].tiles[0] as MansionTileStruct;
		editingLayers[0] = new MansionLayerEditingStruct(0, SingletonTemplate<MansionTileLoader>.instance.structTileImages, mansion, structureContainer.transform, STRUCTURE_SORTER_ORDER);
		editingLayers[1] = new MansionLayerEditingStruct(1, SingletonTemplate<MansionTileLoader>.instance.structureDecorTileImages, mansion, structureDecorContainer.transform, STRUCTURE_DECOR_SORTER_ORDER);
		editingLayers[2] = new MansionLayerEditingStruct(2, SingletonTemplate<MansionTileLoader>.instance.facadeTileImages, mansion, facadeContainer.transform, FACADE_SORTER_ORDER);
		editingLayers[3] = new MansionLayerEditingStruct(3, SingletonTemplate<MansionTileLoader>.instance.columnTileImages, mansion, columnContainter.transform, STAIR_SORTER_ORDER);
		editingLayers[4] = new MansionLayerEditingStruct(4, SingletonTemplate<MansionTileLoader>.instance.groundDecorImages, mansion, groundDecorContainer.transform, GROUND_DECOR_ORDER);
		// Lays out the parts only. Drawing tiles needs topLeft and bottomRight, which Start sets
		// through Recalc.
		Refresh(false);

		// From here on, any message on the mansion channel rebuilds the view through Receive.
		SingletonTemplate<ObserverEngine>.instance.AddListener(MANSION_CHANNEL, this);

	}


	/// <summary>
	/// Rebuilds the row of mansion parts from pooled prefabs. When refreshStructure is true it also
	/// redraws every layer from its working map. It always re-points activeEditingLayer, so callers
	/// may rely on it after changing stages.
	/// </summary>
	private void Refresh(bool refreshStructure)
	{

		Util.ReturnAllChildren(partContainer.transform);
		for (int i = 0; i < mansion.partsBought; i++)
		{
			int idx = 0;
			// Picks a prefab by cycles of three parts. Parts 0-2 use 0,1,2, parts 3-5 use 2,1,0,
			// and parts 6-8 use 3,1,2. For example, i=4 gives 4/3%3=1 and then 2-1=1. From part 9
			// the first case uses i itself, so the modulo on the prefab array wraps it.
			switch (i / 3 % 3)
			{
				case 0:
					idx = i;
					break;
				case 1:
					idx = 2 - (i % 3);
					break;
				case 2:
					if (i % 3 == 0)
					{
						idx = 3;
					}
					else if (i % 3 == 1)
					{
						idx = 1;
					}
					else
					{
						idx = 2;
					}
					break;
			}

			GameObject g = ColdwildPoolManager.Create(mansionPartPrefabs[idx%mansionPartPrefabs.Length], new Vector2(leftPart.transform.position.x - 6 + 28 + (i * PART_LENGTH_PX), MID_PART_Y));
			g.transform.SetParent(partContainer.transform);
			// The spawn position is overwritten here with one relative to this object. Each part
			// sits 32 pixels further right, 28 pixels past leftPart.
			g.transform.position = new Vector3(leftPart.transform.position.x+28 + (i * PART_LENGTH_PX), transform.position.y+MID_PART_Y, transform.position.z);
			// Raising the sorting order per part lets each part draw over the one to its left.
			// rightPart gets partsBought+2 so it draws above every part.
			g.GetComponent<SpriteRenderer>().sortingOrder = i+1;
		}
		rightPart.transform.position = new Vector3(leftPart.transform.position.x+28 + (mansion.partsBought * PART_LENGTH_PX), rightPart.transform.position.y, rightPart.transform.position.z);

		rightPart.GetComponent<SpriteRenderer>().sortingOrder = mansion.partsBought +2;

		if (refreshStructure)
		{
			for(int i = 0; i < editingLayers.Length; i++)
			{
				editingLayers[i].ClearFill();

				FillTiles(editingLayers[i]);
			}
		}

		// This runs even without a structure refresh, so the active layer always matches
		// currentStage.
		ResetActiveArrays(currentStage);

	}

	/// <summary>
	/// Turns a tile key back into a column and row, the inverse of getArrayIdx. For example, 85
	/// gives column 85/40=2 and row 85%40=5.
	/// </summary>
	public int getXFromIdx(int index)
	{
		return index / VERTICAL_TILE_AMOUNT;
	}
	public int getYFromIdx(int index)
	{
		return index % VERTICAL_TILE_AMOUNT;
	}

	/// <summary>
	/// Recreates one layer's sprites from its working map and fills tileFill with each tile's
	/// footprint. A sprite of w by h pixels covers w/2 by h/2 cells from its anchor cell. An entry
	/// whose anchor is already covered by an earlier entry is skipped, so dictionary order decides
	/// which overlapping tile is drawn.
	/// </summary>
	private void FillTiles(MansionLayerEditingStruct mansionLayer)
	{
		Util.ReturnAllChildren(mansionLayer.container);
		foreach(KeyValuePair<int,int> tileInfo in mansionLayer.currentTiles)
		{
			int xStart = getXFromIdx(tileInfo.Key);
			int yStart = getYFromIdx(tileInfo.Key);
			if (mansionLayer.tileFill[xStart][yStart] == EMPTY_TILE_KEY)
			{

				Sprite tileSprite = mansionLayer.spriteDictionary[tileInfo.Value].tileSprite;

				GameObject g;

				// Tile images can supply their own prefab. The rest use the plain drawn-sprite
				// prefab.
				if (mansionLayer.spriteDictionary[tileInfo.Value].hasPrefab)
				{
					g = ColdwildPoolManager.Create(mansionLayer.spriteDictionary[tileInfo.Value].alternativePrefab, Vector3.zero);
				}
				else
				{
					g = ColdwildPoolManager.Create(drawnSpritePrefab, Vector3.zero);
				}

				g.transform.localScale = Vector3.one;
				g.transform.SetParent(mansionLayer.container);
				SpriteRenderer sr = g.GetComponent<SpriteRenderer>();
				sr.sprite = tileSprite;
				sr.sortingLayerName = "Buildings";
				sr.sortingOrder = mansionLayer.sortingOrder;
				sr.color = Color.white;
				// The position is the sprite's centre, worked out from its pixel size so that its
				// lower-left corner lands on the anchor cell.
				g.transform.position = getTilePos(xStart, yStart, Mathf.RoundToInt(sr.sprite.rect.width), Mathf.RoundToInt(sr.sprite.rect.height));
				int width = Mathf.RoundToInt(sr.sprite.rect.width / 2f);
				int height = Mathf.RoundToInt(sr.sprite.rect.height / 2f);
				for(int i = 0; i < width; i++)
				{
					for(int j = 0; j < height; j++)
					{
						mansionLayer.tileFill[xStart + i][yStart + j] = tileInfo.Key;
					}
				}
			}
		}
	}
	/// <summary>
	/// Enters deletion mode on the given layer. The gamepad cursor starts where the last drag
	/// ended, and setting targetPos to the camera keeps the camera from panning at once. The done
	/// callback is used for backing out, and the calculate callback runs after costs change.
	/// </summary>
	public void StartRemoval(MansionTileStruct.MansionLayer newDesignStage, Util.VoidCallback _doneCallback,Util.VoidCallback calculateCallback)
	{
		xGamepad = xCurrent;
		yGamepad = yCurrent;

		calculateCb = calculateCallback;



		currentCursorMode = CURSOR_MODE.REMOVAL;
		interactionButton.gameObject.SetActive(false);
		designEnabled = true;

		targetPos = Camera.main.transform.position;
		spriteCursor.color = new Color(1f, 0.2f, 0.2f, 0.75f);
		spriteCursor.sortingOrder = DELETION_ORDER;
		stopCallback = _doneCallback;
		SwitchToStage(newDesignStage);
	}

	/// <summary>
	/// Enters placement mode for one tile image. The cursor shows that sprite, whose pixel size
	/// later sets the cell step of a drag. The rest of the setup mirrors StartRemoval.
	/// </summary>
	public void StartDesign(int _tileIdx, Sprite _tileSprite, MansionTileStruct.MansionLayer newDesignStage,  Util.VoidCallback _doneCallback, Util.VoidCallback calculateCallback)
	{
		targetPos = Camera.main.transform.position;
		xGamepad = xCurrent;
		yGamepad = yCurrent;
		calculateCb = calculateCallback;
		currentCursorMode = CURSOR_MODE.ADDITION;
		interactionButton.gameObject.SetActive(false);
		designEnabled = true;
		spriteCursor.sprite =_tileSprite;
		spriteCursor.color = placementColor;
		spriteCursor.sortingOrder = DELETION_ORDER;

		tileIndex = _tileIdx;
		tileSprite = _tileSprite;
		stopCallback = _doneCallback;
		SwitchToStage(newDesignStage);
	}

	public void ApproveRedesign()
	{
		foreach(KeyValuePair<string,ResourceCostHint.ResourceCostRecord> costPair in mansionCosts)
		{
			
		}

		// Commits every layer, not just the active one, and then redraws from the new snapshots.
		for(int i = 0; i < editingLayers.Length; i++)
		{
			editingLayers[i].ApplyChanges();
		}
		Refresh(true);
	}

	public void CancelRedesign()
	{

		for(int i = 0; i < editingLayers.Length; i++)
		{
			editingLayers[i].RevertChanges();
		}

		Refresh(true);
	}


	public bool HasMadeChanges()
	{
		return madeChanges;
	}

	/// <summary>
	/// Leaves design mode and hands control back through stopCallback. The cursor and pending costs
	/// are left as they are.
	/// </summary>
	public void GoBackToTileChoice()
	{
		designEnabled = false;
		if (stopCallback != null)
		{
			stopCallback();
		}
	}

	/// <summary>
	/// Ends the whole edit session. It clears every child of emptyTileUIContainer, borders
	/// included, and resets uiInitialized so the next SwitchToStage draws the border again. It also
	/// drops costs and the changed flag.
	/// </summary>
	public void FinalizeDesign()
	{
		interactionButton.gameObject.SetActive(true);
		designEnabled = false;
		spriteCursor.gameObject.SetActive(false);

		Util.ReturnAllChildren(emptyTileUIContainer.transform);
		uiInitialized = false;
		mansionCosts.Clear();
		madeChanges = false;
	}

	public void ResetActiveArrays(MansionTileStruct.MansionLayer stage)
	{
		activeEditingLayer = editingLayers[(int)stage];
	}

	/// <summary>
	/// The stage value doubles as the index into editingLayers.
	/// </summary>
	public void SwitchToStage(MansionTileStruct.MansionLayer newStage)
	{
		currentStage = newStage;

		if (!uiInitialized)
		{
			FillStructureUI();
		}

		ResetActiveArrays(newStage);
	}

	/// <summary>
	/// Packs a cell into the key used by the working maps and tileFill. For example, column 2, row
	/// 5 gives 2*40+5 = 85.
	/// </summary>
	private int getArrayIdx(int tx, int ty)
	{
		return(tx * VERTICAL_TILE_AMOUNT) + ty;
	}

	/// <summary>
	/// Draws the grid frame from four pooled 1-pixel sprites, scaled into lines. The bottom and top
	/// lines are centred at half the grid width (16 per part) and stretched to 32 pixels per part.
	/// The left and right lines are centred 40 pixels up and stretched to 80, matching the bounds
	/// set in Recalc.
	/// </summary>
	private void FillStructureUI()
	{
		GameObject border = ColdwildPoolManager.Create(pixelPrefab, Vector3.zero);
		border.transform.SetParent(emptyTileUIContainer.transform);
		border.transform.localPosition = new Vector3(GetTileZeroX() + 16*mansion.partsBought, GetTileZeroY());
		border.transform.localScale = new Vector3((PART_LENGTH_PX * mansion.partsBought), 1);
		border.GetComponent<SpriteRenderer>().color = Color.white;
		border.GetComponent<SpriteRenderer>().sortingOrder = 0;

		GameObject border2 = ColdwildPoolManager.Create(pixelPrefab, Vector3.zero);
		border2.transform.SetParent(emptyTileUIContainer.transform);
		border2.transform.localPosition = new Vector3(GetTileZeroX() + 16 * mansion.partsBought, GetTileZeroY() + PART_LENGTH_PX*2 + 16);
		border2.transform.localScale = new Vector3((PART_LENGTH_PX * mansion.partsBought), 1);
		border2.GetComponent<SpriteRenderer>().color = Color.white;
		border2.GetComponent<SpriteRenderer>().sortingOrder = 0;

		GameObject border3 = ColdwildPoolManager.Create(pixelPrefab, Vector3.zero);
		border3.transform.SetParent(emptyTileUIContainer.transform);
		border3.transform.localPosition = new Vector3(GetTileZeroX(), GetTileZeroY() + PART_LENGTH_PX + 8);
		border3.transform.localScale = new Vector3(1, PART_LENGTH_PX*2 + 16);
		border3.GetComponent<SpriteRenderer>().color = Color.white;
		border3.GetComponent<SpriteRenderer>().sortingOrder = 0;

		GameObject border4 = ColdwildPoolManager.Create(pixelPrefab, Vector3.zero);
		border4.transform.SetParent(emptyTileUIContainer.transform);
		border4.transform.localPosition = new Vector3(GetTileZeroX() + PART_LENGTH_PX * mansion.partsBought, GetTileZeroY() + PART_LENGTH_PX + 8);
		border4.transform.localScale = new Vector3(1, PART_LENGTH_PX*2 +16);
		border4.GetComponent<SpriteRenderer>().color = Color.white;
		border4.GetComponent<SpriteRenderer>().sortingOrder = 0;

		uiInitialized = true;
	}



	private void ClearDeletionLines()
	{
		for(int i = 0; i < deleteTiles.Count; i++)
		{
			ColdwildPoolManager.Return(deleteTiles[i]);
		}

		deleteTiles.Clear();
	}

	/// <summary>
	/// Outlines a deletion rectangle in red above everything else. Each corner is the centre of a
	/// single cell (getTilePos with 2,2), so the lines pass through cell centres. From (2,3) to
	/// (5,3) the outline is 6 wide and 0 tall.
	/// </summary>
	private void FillDeleteSelectorUI(int xFrom, int yFrom, int xTo, int yTo)
	{
		Util.SortTwo(ref xFrom, ref xTo);
		Util.SortTwo(ref yFrom, ref yTo);

		ClearDeletionLines();


		GameObject border = ColdwildPoolManager.Create(pixelPrefab, Vector3.zero);
		border.transform.SetParent(emptyTileUIContainer.transform);

		Vector2 bottomLeft = getTilePos(xFrom, yFrom, 2, 2);
		Vector2 topRight = getTilePos(xTo, yTo, 2, 2);

		float width = Mathf.Abs(bottomLeft.x - topRight.x);
		float height = Mathf.Abs(bottomLeft.y - topRight.y);

		border.transform.position = new Vector3((bottomLeft.x + width/2), bottomLeft.y);
		border.transform.localScale = new Vector3(width, 1);
		border.GetComponent<SpriteRenderer>().color = Color.red;
		border.GetComponent<SpriteRenderer>().sortingOrder = DELETION_ORDER;
		deleteTiles.Add(border);

		border = ColdwildPoolManager.Create(pixelPrefab, Vector3.zero);
		border.transform.SetParent(emptyTileUIContainer.transform);
		border.transform.position = new Vector3((bottomLeft.x + width/2), (topRight.y));
		border.transform.localScale = new Vector3(width, 1);
		border.GetComponent<SpriteRenderer>().color = Color.red;
		border.GetComponent<SpriteRenderer>().sortingOrder = DELETION_ORDER;
		deleteTiles.Add(border);

		border = ColdwildPoolManager.Create(pixelPrefab, Vector3.zero);
		border.transform.SetParent(emptyTileUIContainer.transform);
		border.transform.position = new Vector3((bottomLeft.x), (bottomLeft.y + height/2));
		border.transform.localScale = new Vector3(1, height);
		border.GetComponent<SpriteRenderer>().color = Color.red;
		border.GetComponent<SpriteRenderer>().sortingOrder = DELETION_ORDER;
		deleteTiles.Add(border);

		border = ColdwildPoolManager.Create(pixelPrefab, Vector3.zero);
		border.transform.SetParent(emptyTileUIContainer.transform);
		border.transform.position = new Vector3((topRight.x), (bottomLeft.y + height/2));
		border.transform.localScale = new Vector3(1, height);
		border.GetComponent<SpriteRenderer>().color = Color.red;
		border.GetComponent<SpriteRenderer>().sortingOrder = DELETION_ORDER;
		deleteTiles.Add(border);

		uiInitialized = true;
	}

	/// <summary>
	/// topLeft.x and bottomRight.y are the origin of cell (0,0). topLeft.y and bottomRight.x are
	/// used only for the hit test in tileSelected.
	/// </summary>
	private Vector2 topLeft;
	private Vector2 bottomRight;

	/// <summary>
	/// The layers draw in this order: structure, decorations, facade, columns, ground decor.
	/// Deletion visuals draw above all of them.
	/// </summary>
	public const int STRUCTURE_SORTER_ORDER = 100;
	public const int STRUCTURE_DECOR_SORTER_ORDER = 500;
	public const int FACADE_SORTER_ORDER = 1000;
	public const int STAIR_SORTER_ORDER = 1500;
	public const int GROUND_DECOR_ORDER = 2000;
	public const int DELETION_ORDER = 9999;

	public enum CURSOR_MODE
	{
		ADDITION, REMOVAL
	}

	private CURSOR_MODE currentCursorMode = CURSOR_MODE.ADDITION;
	public CURSOR_MODE getCurrentCursorMode()
	{
		return currentCursorMode;
	}

	public bool designEnabled = false;
	private const int VERTICAL_TILE_AMOUNT = 40;

	/// <summary>
	/// Turns a world x into a column, then snaps it down to a multiple of the sprite's width in
	/// cells. With x 13.5 past the left edge and an 8-pixel sprite, floor(6.75)=6 snaps to 6-6%4 =
	/// 4. tileWidth must be at least 2, because tileWidth/2 is the divisor.
	/// </summary>
	private int getTileX(float x, int tileWidth)
	{
		int tileX = Mathf.FloorToInt((x - topLeft.x)/2);
		return tileX - tileX%(tileWidth/2);
	}
	private int getTileY(float y, int tileHeight)
	{
		int tileY = Mathf.FloorToInt((y - bottomRight.y)/2);
		return tileY - tileY%(tileHeight/2);
	}

	/// <summary>
	/// Returns the world centre of a sprite anchored at cell (tx,ty). For example, cell (3,0) with
	/// a 4x4-pixel sprite gives (topLeft.x+8, bottomRight.y+2). The halving is integer division, so
	/// odd pixel sizes round down.
	/// </summary>
	public Vector3 getTilePos(int tx, int ty, int tileWidth, int tileHeight)
	{
		return new Vector3(topLeft.x + (tx*2) + tileWidth/2, bottomRight.y + (ty*2) + tileHeight/2);
	}

	/// <summary>
	/// Redraws the preview for a placement drag. It steps across the rectangle in strides of the
	/// sprite's cell size and adds a ghost wherever canPlaceTile allows. The area-wide rule, which
	/// returns the result, tints every ghost green or red. A 4x4-pixel sprite dragged over columns
	/// 0..5 in row 0 gives ghosts at 0, 2 and 4.
	/// </summary>
	public bool PopulateSelectedTiles(int xFrom, int yFrom, int xTo, int yTo)
	{
		CancelPendingSprites();
		int temp = xFrom;
		if (xFrom > xTo)
		{
			xFrom = xTo;
			xTo = temp;
		}

		temp = yFrom;

		if (yFrom > yTo)
		{
			yFrom = yTo;
			yTo = temp;
		}


		int width = Mathf.RoundToInt(spriteCursor.sprite.rect.width)/2;
		int height = Mathf.RoundToInt(spriteCursor.sprite.rect.height)/2;
		int sortingOrder = activeEditingLayer.sortingOrder;

		bool canPlace = canPlaceArea(xFrom, yFrom, xTo, yTo);


		for(int i = xFrom; i <= xTo; i+=width)
		{
			for(int j = yFrom; j <= yTo; j+= height)
			{
				if (canPlaceTile(i, j, width, height, activeEditingLayer.tileFill))
				{
				GameObject tile = ColdwildPoolManager.Create(drawnSpritePrefab, Vector3.zero);
				tile.transform.localScale = Vector3.one;
				tile.transform.SetParent(emptyTileUIContainer.transform);
				SpriteRenderer sr = tile.GetComponent<SpriteRenderer>();
				sr.sprite = spriteCursor.sprite;
				sr.sortingOrder = sortingOrder;
				if (canPlace)
				{
					sr.color = placementApprovedColor;
				}
				else
				{
					sr.color = placementDeniedColor;
				}
				tile.transform.position = getTilePos(i, j, Mathf.RoundToInt(sr.sprite.rect.width), Mathf.RoundToInt(sr.sprite.rect.height));
				potentialSprites.Add(tile);
				}
			}
		}


		return canPlace;
	}

	/// <summary>
	/// Previews a deletion drag. It redraws the red outline, then walks every cell in the rectangle
	/// and adds one red overlay for each distinct tile key it finds, at that tile's own anchor, so
	/// a tile covering many cells is marked once.
	/// </summary>
	public void MarkTilesForDeletion(int xFrom, int yFrom, int xTo, int yTo)
	{
		CancelPendingSprites();
		Util.SortTwo(ref xFrom, ref xTo);
		Util.SortTwo(ref yFrom, ref yTo);

		FillDeleteSelectorUI(xFrom, yFrom, xTo, yTo);

		int sortingOrder = activeEditingLayer.sortingOrder;

		List<int> markedTiles = new List<int>();
		List<Sprite> markedSprites = new List<Sprite>();

		for(int i = xFrom; i <= xTo; i++)
		{
			for(int j = yFrom; j <= yTo; j++)
			{
				if (activeEditingLayer.tileFill[i][j] != EMPTY_TILE_KEY && !markedTiles.Contains(activeEditingLayer.tileFill[i][j]))
				{

					int sprXStart = getXFromIdx(activeEditingLayer.tileFill[i][j]);
					int sprYStart = getYFromIdx(activeEditingLayer.tileFill[i][j]);
					Sprite sprite = activeEditingLayer.spriteDictionary[activeEditingLayer.currentTiles[activeEditingLayer.tileFill[i][j]]].tileSprite;
					// The cursor sprite is borrowed so the overlay copies the tile's image, then
					// it is set back to the deletion sprite.
					spriteCursor.sprite = sprite;

					GameObject tile = ColdwildPoolManager.Create(drawnSpritePrefab, Vector3.zero);
					tile.transform.localScale = Vector3.one;
					tile.transform.SetParent(emptyTileUIContainer.transform);
					SpriteRenderer sr = tile.GetComponent<SpriteRenderer>();
					sr.sprite = spriteCursor.sprite;
					spriteCursor.sprite = deletionSprite;
					sr.sortingOrder = sortingOrder;
					sr.color = new Color(.8f, .1f, .1f, 0.5f);
					tile.transform.position = getTilePos(sprXStart, sprYStart, Mathf.RoundToInt(sr.sprite.rect.width), Mathf.RoundToInt(sr.sprite.rect.height));
					potentialSprites.Add(tile);

					markedTiles.Add(activeEditingLayer.tileFill[i][j]);
				}
			}
		}
	}


	/// <summary>
	/// Inclusive test of a world point against the grid bounds from Recalc.
	/// </summary>
	public bool tileSelected(Vector2 mousePos)
	{
		return (mousePos.x >= topLeft.x && mousePos.y <= topLeft.y &&
				mousePos.x <= bottomRight.x && mousePos.y >= bottomRight.y);
	}

	/// <summary>
	/// Moves the gamepad cursor one cell per step when a stick axis passes 0.33, clamped to rows
	/// 0..39 and to the grid width. While held it repeats at most every 0.044 seconds of unscaled
	/// time, so pausing the game does not stop it. Releasing the axis clears the delay, so the next
	/// push moves at once.
	/// </summary>
	private void HandleGamepadNavigation()
	{
		float ver = inputHandler.GetAxis(PlayerInputAxes.GetVMovementAxis());
		float hor = inputHandler.GetAxis(PlayerInputAxes.GetHMovementAxis());
		if (lastMoveDelayY > 0)
		{
			lastMoveDelayY -= Time.unscaledDeltaTime;
		}
		if (lastMoveDelayX > 0)
		{
			lastMoveDelayX -= Time.unscaledDeltaTime;
		}


		if (Mathf.Abs(ver) > 0.33f)
		{
			if (lastMoveDelayY <= 0)
			{
				if (ver > 0)
				{
					if (yGamepad < (VERTICAL_TILE_AMOUNT-1))
					{
						yGamepad++;
					}

				}
				else if (yGamepad > 0)
				{
					yGamepad--;
				}


				lastMoveDelayY = GAMEPAD_MOVE_DELAY;
			}
		}
		else
		{
			lastMoveDelayY = 0;
		}

		if (Mathf.Abs(hor) > 0.33f)
		{
			if (lastMoveDelayX <= 0)
			{
				if (hor > 0)
				{
					if (xGamepad < GetWidthInTiles()-1)
					{
						xGamepad++;
					}
				}
				else if (xGamepad > 0)
				{
					xGamepad--;
				}

				lastMoveDelayX = GAMEPAD_MOVE_DELAY;
			}
		}
		else
		{
			lastMoveDelayX = 0;
		}
	}

	/// <summary>
	/// Runs input only during design. It dispatches by cursor mode and then pans the camera toward
	/// the cursor. With mouse and keyboard, panning starts when the pointer is in the left quarter
	/// or right tenth of the screen. With other input, it starts when the cursor is more than 125
	/// units from the camera horizontally.
	/// </summary>
	public void Update()
	{
		if (designEnabled)
		{
			Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			if (ControllerEngine.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.GAMEPAD)
			{
				HandleGamepadNavigation();

			}
			switch(currentCursorMode)
			{
				case CURSOR_MODE.ADDITION:
				{
					HandleBuildMode(mousePos);
				}
					break;
				case CURSOR_MODE.REMOVAL:
				{
					HandleRemoveMode(mousePos);
				}
					break;
			}
			if (ControllerEngine.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD)

			{
				if (inputHandler.controllers.Mouse.screenPosition.x < (Screen.width / 4) || inputHandler.controllers.Mouse.screenPosition.x > (Screen.width * 9f / 10))
				{
					targetPos = new Vector3(spriteCursor.transform.position.x, Camera.main.transform.position.y, Camera.main.transform.position.z);
				}

			}
			else if(Mathf.Abs(spriteCursor.transform.position.x - Camera.main.transform.position.x) > ALLOWED_CURSOR_DIFFERENCE)
			{
				targetPos = new Vector3(spriteCursor.transform.position.x, Camera.main.transform.position.y, Camera.main.transform.position.z);
			}

			// The camera moves only when it is more than 5 units from its target, at 50 units per
			// second scaled by the scroll setting. With the mouse, a pointer within 50 units of
			// the camera's x cancels the pan and ends this frame's update early.
			if (Vector2.Distance(targetPos, Camera.main.transform.position) > 5)
			{
				if (ControllerEngine.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD)
				{
					if (Mathf.Abs(Camera.main.ScreenToWorldPoint(Input.mousePosition).x - Camera.main.transform.position.x) < 50)
					{
						targetPos = Camera.main.transform.position;
						return;
					}
				}

				Camera.main.transform.position= Vector3.MoveTowards(Camera.main.transform.position, targetPos, 50 * Profile.getInstance().settings.islandScrollSensitivity *  Time.deltaTime);
			}

		}
	}

	/// <summary>
	/// Deletion input acts as a small state machine around btnDown, where true means a drag is in
	/// progress. The order matters: cancel during a drag only aborts the drag, cancel when idle
	/// leaves the mode, release commits, press starts a drag, holding extends it, and hovering just
	/// moves the cursor.
	/// </summary>
	public void HandleRemoveMode(Vector2 mousePos)
	{
		ControllerEngine.CONTROL_TYPE first = ControllerEngine.instance.activeControllerType[0];


		if (btnDown)
		{
			// Returning here keeps the same cancel press from also reaching GoBackToTileChoice
			// below.
			if (Input.GetMouseButtonDown(1) || inputHandler.GetButtonDown(PlayerInputAxes.GetCancelButtonName()))
			{
				ClearDeletionLines();
				CancelPendingSprites();
				btnDown = false;
				return;
			}
		}
		if (inputHandler.GetButtonDown(PlayerInputAxes.GetCancelButtonName()))
		{
			GoBackToTileChoice();
			return;
		}


		if (Input.GetMouseButtonUp(0) || inputHandler.GetButtonUp(PlayerInputAxes.GetConfirmButtonName(0)))
		{
			if (btnDown)
			{
				int xFinish = xGamepad;
				int yFinish = yGamepad;

				// With the mouse the end cell is read from the pointer only inside the grid. A
				// release outside it keeps the last cell reached during the hold.
				if (first == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD && tileSelected(mousePos))
				{
					xFinish = getTileX(mousePos.x, Mathf.RoundToInt(spriteCursor.sprite.rect.width));
					yFinish = getTileY(mousePos.y, Mathf.RoundToInt(spriteCursor.sprite.rect.height));

				}
				if (first == ControllerEngine.CONTROL_TYPE.GAMEPAD || tileSelected(mousePos))
				{
					if (xFinish != xCurrent || yFinish != yCurrent)
					{
						xCurrent = xFinish;
						yCurrent = yFinish;
						MarkTilesForDeletion(xStart, yStart, xCurrent, yCurrent);

					}
				}

				// The commit always uses the stored drag corners, even when the release happened
				// outside the grid.
				FinalizeDeletedSprites(xStart, yStart, xCurrent, yCurrent);
				btnDown = false;
				return;
			}
		}


		if (first == ControllerEngine.CONTROL_TYPE.GAMEPAD || tileSelected(mousePos))
		{
			if (Input.GetMouseButtonDown(0) ||  inputHandler.GetButtonDown(PlayerInputAxes.GetConfirmButtonName(0)))
			{
				int u = xGamepad;
				int v = yGamepad;
				if (first == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD)
				{

				    u = getTileX(mousePos.x, Mathf.RoundToInt(spriteCursor.sprite.rect.width));
					v = getTileY(mousePos.y, Mathf.RoundToInt(spriteCursor.sprite.rect.height));

				}
				xStart = u;
				yStart = v;
				xCurrent = xStart;
				yCurrent = yStart;
				btnDown = true;
				MarkTilesForDeletion(xStart, yStart, xCurrent, yCurrent);
			}
			else if ((inputHandler.GetButton(PlayerInputAxes.GetConfirmButtonName(0)) || Input.GetMouseButton(0)) && btnDown)
			{
				int u = xGamepad;
				int v = yGamepad;
				if (first == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD)
				{

					u = getTileX(mousePos.x, Mathf.RoundToInt(spriteCursor.sprite.rect.width));
					v = getTileY(mousePos.y, Mathf.RoundToInt(spriteCursor.sprite.rect.height));

				}
				if (u != xCurrent || v != yCurrent)
				{
					spriteCursor.transform.position = getTilePos(u, v, Mathf.RoundToInt(deletionSprite.rect.width), Mathf.RoundToInt(deletionSprite.rect.height));
					xCurrent = u;
					yCurrent = v;
					MarkTilesForDeletion(xStart, yStart, xCurrent, yCurrent);
				}
			}
			else
			{
				// No drag is active, so the deletion cursor simply follows the hovered cell.
				spriteCursor.sprite = deletionSprite;
				int posX = xGamepad;
				int posY = yGamepad;
				if (first == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD)
				{
					posX = getTileX(mousePos.x, Mathf.RoundToInt(spriteCursor.sprite.rect.width));
					posY = getTileY(mousePos.y, Mathf.RoundToInt(spriteCursor.sprite.rect.height));

				}
				spriteCursor.gameObject.SetActive(true);
				spriteCursor.transform.position = getTilePos(posX, posY, Mathf.RoundToInt(deletionSprite.rect.width), Mathf.RoundToInt(deletionSprite.rect.height));

			}
		}
		else
		{
			spriteCursor.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Placement input follows the same press, hold, release and cancel flow as HandleRemoveMode.
	/// On the structure layer, cells snap to the sprite's cell size, so building blocks align. On
	/// the other layers the snap uses a 2-pixel width, so the divisor is 1 and any cell is allowed.
	/// </summary>
	public void HandleBuildMode(Vector2 mousePos)
	{
		int tileX = xGamepad;
		int tileY = yGamepad;

		ControllerEngine.CONTROL_TYPE first = ControllerEngine.instance.activeControllerType[0];

		if (currentStage == MansionTileStruct.MansionLayer.STRUCTURE_BASICS)
		{
			if (first == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD)
			{
				tileX = getTileX(mousePos.x, Mathf.RoundToInt(spriteCursor.sprite.rect.width));
				tileY = getTileY(mousePos.y, Mathf.RoundToInt(spriteCursor.sprite.rect.height));

			}
			else
			{
				// Snaps the gamepad cell by subtracting its remainder, the same rule getTileX
				// applies to mouse positions.
				tileX -= tileX%(Mathf.RoundToInt(spriteCursor.sprite.rect.width)/2);
				tileY -= tileY%(Mathf.RoundToInt(spriteCursor.sprite.rect.height)/2);
			}
		}
		else
		{
			if (first == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD)
			{
				tileX = getTileX(mousePos.x,  2);
				tileY = getTileY(mousePos.y, 2);

			}
			else
			{
				tileX = xGamepad;
				tileY = yGamepad;

			}


		}


		if (first == ControllerEngine.CONTROL_TYPE.GAMEPAD || tileSelected(mousePos))
		{
			spriteCursor.gameObject.SetActive(true);
			spriteCursor.transform.position = getTilePos(tileX, tileY, Mathf.RoundToInt(spriteCursor.sprite.rect.width), Mathf.RoundToInt(spriteCursor.sprite.rect.height));

			// When idle the cursor colour reflects whether one sprite fits at this cell. During a
			// drag the colour is set by PopulateSelectedTiles instead.
			if (!btnDown)
			{
				int width = Mathf.RoundToInt(spriteCursor.sprite.rect.width)/2;
				int height = Mathf.RoundToInt(spriteCursor.sprite.rect.height)/2;
				if (canPlaceArea(tileX, tileY, tileX + width-1, tileY + height-1) && canPlaceTile(tileX, tileY, width, height, activeEditingLayer.tileFill))
				{
					spriteCursor.color = placementColor;
				}
				else
				{
					spriteCursor.color = forbiddenPlacementColor;
				}
			}
		}

		if (btnDown)
		{
			if (Input.GetMouseButtonDown(1) || inputHandler.GetButtonDown(PlayerInputAxes.GetCancelButtonName()))
			{
				CancelPendingSprites();
				btnDown = false;
				return;
			}
		}

		if (inputHandler.GetButtonDown(PlayerInputAxes.GetCancelButtonName()))
		{
			GoBackToTileChoice();
			return;
		}
		if (inputHandler.GetButtonUp(PlayerInputAxes.GetConfirmButtonName(0)) || Input.GetMouseButtonUp(0))
		{
			if (btnDown)
			{
				// On release, the drag end moves to the current cell only while the mouse lies
				// inside the grid. Otherwise the end recorded during the hold is used.
				if (tileSelected(mousePos))
				{
					if (tileX != xCurrent || tileY != yCurrent)
					{
						xCurrent = tileX;
						yCurrent = tileY;
						PopulateSelectedTiles(xStart, yStart, xCurrent, yCurrent);
					}
				}

				FinalizePendingSprites(xStart, yStart, xCurrent, yCurrent);
				btnDown = false;
				return;
			}
		}


		if (first == ControllerEngine.CONTROL_TYPE.GAMEPAD || tileSelected(mousePos))
		{
			if (Input.GetMouseButtonDown(0) || inputHandler.GetButtonDown(PlayerInputAxes.GetConfirmButtonName(0)))
			{
				xStart = tileX;
				yStart = tileY;
				xCurrent = xStart;
				yCurrent = yStart;

				btnDown = true;
				if (PopulateSelectedTiles(xStart, yStart, xCurrent, yCurrent))
				{
					spriteCursor.color = placementColor;
				}
				else
				{
					spriteCursor.color = forbiddenPlacementColor;
				}
			}
			else if ((inputHandler.GetButton(PlayerInputAxes.GetConfirmButtonName(0)) || Input.GetMouseButton(0)) && btnDown)
			{

				if (tileX != xCurrent || tileY != yCurrent)
				{
					xCurrent = tileX;
					yCurrent = tileY;
					if (PopulateSelectedTiles(xStart, yStart, xCurrent, yCurrent))
					{
						spriteCursor.color = placementColor;
					}
					else
					{
						spriteCursor.color = forbiddenPlacementColor;
					}
				}
			}
		}
		else
		{
			spriteCursor.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Returns the display width in pixels: 28 for the left end plus 32 per part. It reads
	/// partsBought from the session rather than from the mansion field.
	/// </summary>
	public float GetWidth()
	{
		GameSession session = Profile.getInstance().activeSession;
		return 28 + (session.currentMap.islands[session.islandId].tiles[0] as MansionTileStruct).partsBought * PART_LENGTH_PX;
	}

	/// <summary>
	/// Any message on the mansion channel, whatever its content, triggers a full rebuild.
	/// </summary>
	public void Receive(ObserverEngine.ObserverMessage message)
	{
		Refresh(true);
	}




	/// <summary>
	/// Moves the given sprites under the active layer's container and blends their colour toward
	/// white over about half a second of scaled time. Because the blend starts from the current
	/// colour each frame, the fade eases toward its end.
	/// </summary>
	IEnumerator FadeInNewTiles(List<GameObject> spriteList)
	{
		List<SpriteRenderer> renderers = new List<SpriteRenderer>();
		for (int i = 0; i < spriteList.Count; i++)
		{
			renderers.Add(spriteList[i].GetComponent<SpriteRenderer>());

			spriteList[i].transform.SetParent(activeEditingLayer.container);
		}

		float t = 0;
		while (t < 0.5f)
		{
			t += Time.deltaTime;
			for (int i = renderers.Count - 1; i >= 0; i--)
			{
				renderers[i].color = Color.Lerp(renderers[i].color, Color.white, t / 0.5f);
			}

			yield return null;

		}
	}
	/// <summary>
	/// Blends the given sprites to transparent over about half a second, then returns them to the
	/// pool. They are unparented first, so clearing the grid UI container cannot reclaim them while
	/// they fade. The renderer list is built before the first yield, so the caller may clear its
	/// own list straight after StartCoroutine.
	/// </summary>
	IEnumerator FadeOutDeletedTiles(List<GameObject> spriteList)
	{
		List<SpriteRenderer> renderers = new List<SpriteRenderer>();
		for (int i = 0; i < spriteList.Count; i++)
		{
			renderers.Add(spriteList[i].GetComponent<SpriteRenderer>());
			spriteList[i].transform.SetParent(null);
		}

		float t = 0;
		while (t < 0.5f)
		{
			t += Time.deltaTime;
			for (int i = renderers.Count - 1; i >= 0; i--)
			{
				renderers[i].color = Color.Lerp(renderers[i].color, new Color(0, 0, 0, 0), t / 0.5f);
			}

			yield return null;
		}


		for (int i = 0; i < renderers.Count; i++)
		{
			ColdwildPoolManager.Return(renderers[i].gameObject);
		}
	}



	/// <summary>
	/// Counter helper that starts a missing key at 1 and adds one to an existing key.
	/// </summary>
	private void AddIncreaseKey(int key, Dictionary<int, int> dict)
	{
		if (dict.ContainsKey(key))
		{
			dict[key] += 1;
		}
		else
		{
			dict.Add(key, 1);
		}
	}

	/// <summary>
	/// Prices the pending edits. For each layer it counts, by tile image id, the working entries
	/// that are new or hold a different id from the snapshot. Each count multiplies that image's
	/// cost list, and the results merge by resource id. Two new tiles whose image costs 10 of one
	/// resource give a record of 20. Removed tiles add no cost.
	/// </summary>
	public void CalculateCosts(int idx = -1)
	{
		Dictionary<int, int>[] changeAmounts = new Dictionary<int, int>[editingLayers.Length];

		for (int layerNum = 0; layerNum < editingLayers.Length; layerNum++)
		{
			changeAmounts[layerNum] = new Dictionary<int, int>();


			foreach (KeyValuePair<int, int> newTile in editingLayers[layerNum].currentTiles)
			{
				if (editingLayers[layerNum].preEditTileCoordinates.ContainsKey(newTile.Key))
				{
					if (editingLayers[layerNum].preEditTileCoordinates[newTile.Key] != newTile.Value)
					{
						AddIncreaseKey(newTile.Value, changeAmounts[layerNum]);
					}
				}
				else
				{
					AddIncreaseKey(newTile.Value, changeAmounts[layerNum]);
				}
			}
		}

		mansionCosts.Clear();

		for (int j = 0; j < editingLayers.Length; j++)
		{
			// A change in entry count also flags changes, which covers layers where tiles were
			// only removed. The flag is never cleared here, only in FinalizeDesign.
			if (editingLayers[j].preEditTileCoordinates.Count != editingLayers[j].currentTiles.Count)
				madeChanges = true;
			foreach (KeyValuePair<int, int> changeAmount in changeAmounts[j])
			{
				madeChanges = true;
				ResourceCostHint.ResourceCostRecord[] rstList = editingLayers[j].spriteDictionary[changeAmount.Key].costs;
				for (int k = 0; k < rstList.Length; k++)
				{
					if (mansionCosts.ContainsKey(rstList[k].id))
					{
						mansionCosts[rstList[k].id].AddAmount((rstList[k].amount * changeAmount.Value));
					}
					else
					{
						mansionCosts.Add(rstList[k].id,
							new ResourceCostHint.ResourceCostRecord((rstList[k].amount*changeAmount.Value), rstList[k].rType, rstList[k].id));
					}
				}
			}
		}
		if (madeChanges && calculateCb != null)
		{
			calculateCb();
		}
	}

	/// <summary>
	/// Checks every cost record and fails on the first shortfall, so an empty cost table passes. A
	/// resource with id "guild_ticket" is checked against guild tickets and any other resource id
	/// against gold. Items may come from the ship and mansion stores combined.
	/// </summary>
	public bool CanAfford(ResourceHolder resources, ResourceContainer shipStorage, ResourceContainer mansionStorage)
	{
		foreach(KeyValuePair<string,ResourceCostHint.ResourceCostRecord> cost in mansionCosts)
		{
			if(cost.Value.rType == ResourceCostHint.ResourceCostRecord.resType.resource)
			{
				switch(cost.Value.id)
				{
					case "guild_ticket":
					{
						if(!(resources.GetValue(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET)>= cost.Value.amount))
						{
							return false;
						}
					}
						break;
					default:
					{
						if(!(resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD) >= cost.Value.amount))
						{
							return false;
						}
					}
						break;
				}
			}
			else if(cost.Value.rType == ResourceCostHint.ResourceCostRecord.resType.item)
			{
				if(shipStorage.CountAmount(cost.Value.id) + mansionStorage.CountAmount(cost.Value.id) < cost.Value.amount)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Deducts every cost record without checking affordability. Items are taken from the ship
	/// store first, and the mansion store covers the remainder, with RemoveItem's return used as
	/// the amount actually taken. pair.Key matches the record id because CalculateCosts keys
	/// records by id.
	/// </summary>
	public void Purchase(ResourceHolder resources, ResourceContainer shipStorage, ResourceContainer mansionStorage)
	{
		foreach (KeyValuePair<string, ResourceCostHint.ResourceCostRecord> pair in mansionCosts)
		{
			if(pair.Value.rType == ResourceCostHint.ResourceCostRecord.resType.resource)
			{
				switch(pair.Value.id)
				{
					case "guild_ticket":
					{
						resources.ChangeResourceBy(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET, -pair.Value.amount);
					}
						break;
					default:
					{
						resources.ChangeResourceBy(ResourceHolder.RESOURCE_TYPE.GOLD, -pair.Value.amount);
					}
						break;
				}

			}
			else if(pair.Value.rType == ResourceCostHint.ResourceCostRecord.resType.item)
			{
				int actualRemoved = shipStorage.RemoveItem(pair.Key, pair.Value.amount, false);
				if(actualRemoved < pair.Value.amount)
				{
					mansionStorage.RemoveItem(pair.Key, pair.Value.amount - actualRemoved, false);
				}
			}
		}

	}

	/// <summary>
	/// 16 columns per bought part, the same width ClearFill gives tileFill.
	/// </summary>
	private int GetWidthInTiles()
	{
		return 16 * mansion.partsBought;
	}

	/// <summary>
	/// A span counts as supported when its bottom row is 0, or when any cell in the row just below
	/// it, across the span's columns (clamped to the grid width), is occupied in the given grid.
	/// Columns 4..6 at row 3, for example, are checked at row 2.
	/// </summary>
	private bool hasFoundation(int xFrom, int yFrom, int xTo, int yTo, int[][] area)
	{
		Util.SortTwo(ref xFrom, ref xTo);
		Util.SortTwo(ref yFrom, ref yTo);

		if (yFrom == 0)
		{
			return true;
		}

		for(int i = xFrom; i <= Mathf.Min(xTo, GetWidthInTiles()-1); i++)
		{
			if (area[i][yFrom - 1] != EMPTY_TILE_KEY)
			{
				return true;
			}
		}

		return false;
	}



	/// <summary>
	/// Only the structure layer has an area rule: the whole drag must rest on the ground or on
	/// existing structure. The other layers always pass here and rely on the per-tile rule.
	/// </summary>
	private bool canPlaceArea(int xFrom, int yFrom, int xTo, int yTo)
	{
		Util.SortTwo(ref xFrom, ref xTo);
		Util.SortTwo(ref yFrom, ref yTo);

		switch (currentStage)
		{
			case MansionTileStruct.MansionLayer.STRUCTURE_BASICS:
			{
				return hasFoundation(xFrom, yFrom, xTo, yTo, editingLayers[0].tileFill);
			}
			case MansionTileStruct.MansionLayer.STRUCTURE_DECORATIONS:
			case MansionTileStruct.MansionLayer.STRUCTURE_FACADE:
				case MansionTileStruct.MansionLayer.FACADE_COLUMNS:
				case MansionTileStruct.MansionLayer.GROUND_DECOR:
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// This is the per-tile rule for each layer. Structure tiles are always allowed here.
	/// Decorations and facade need empty cells on their own layer and full structure cover
	/// underneath.
	/// </summary>
	private bool canPlaceTile(int x, int y, int width, int height, int[][] space)
	{
		switch (currentStage)
		{
			case MansionTileStruct.MansionLayer.STRUCTURE_BASICS:
			{
				return true;
			}
			case MansionTileStruct.MansionLayer.STRUCTURE_DECORATIONS:
			case MansionTileStruct.MansionLayer.STRUCTURE_FACADE:
			{
				return isSpaceEmpty(x, y, width, height, space) && isSpaceFull(x, y, width, height, editingLayers[0].tileFill);
			}
			// Columns need empty cells, plus one of three supports. The first is full structure
			// cover. The second is a column directly below. The third is a column in the same row,
			// from one cell left to two past the right edge, which only works as described for
			// sprites at least 2 cells tall. At row 0, the second test always passes.
			case MansionTileStruct.MansionLayer.FACADE_COLUMNS:
			{
				return isSpaceEmpty(x, y, width, height, space)
								&& (isSpaceFull(x, y, width, height, editingLayers[0].tileFill)
										|| hasFoundation(x, y, x + width, y + height, editingLayers[(int)currentStage].tileFill)
										|| hasFoundation(Mathf.Max(0,x-1),y+1, x + width+2, y + height-1, editingLayers[(int)currentStage].tileFill));
			}
			// Ground decor must sit on structure or on row 0, and cannot stack on other ground
			// decor. The y==0 term is needed because the row-0 case of hasFoundation would
			// otherwise always block the bottom row.
			case MansionTileStruct.MansionLayer.GROUND_DECOR:
			{
				return isSpaceEmpty(x, y, width, height, space)
						&& hasFoundation(x, y, x + width, y + height, editingLayers[0].tileFill) &&
						(!hasFoundation(x, y, x + width, y + height, editingLayers[(int) currentStage].tileFill) || y == 0);
			}
		}
		return false;
	}


	/// <summary>
	/// Tests whether a footprint fits inside the grid and covers only empty cells. If the footprint
	/// runs past the right edge or past row 39, the result is false.
	/// </summary>
	private bool isSpaceEmpty(int x, int y, int width, int height, int[][] space)
	{
		if (x + width > space.Length || y + height > space[0].Length)
		{
			return false;
		}

		for (int i = 0; i < width; i++)
		{
			for (int j = 0; j < height; j++)
			{
				if (space[x + i][y + j] != EMPTY_TILE_KEY)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Tests whether every cell of a footprint is occupied, with the same bounds rule as
	/// isSpaceEmpty.
	/// </summary>
	private bool isSpaceFull(int x, int y, int width, int height, int[][] space)
	{
		if (x + width > space.Length || y + height > space[0].Length)
		{
			return false;
		}

		for (int i = 0; i < width; i++)
		{
			for (int j = 0; j < height; j++)
			{
				if (space[x + i][y + j] == EMPTY_TILE_KEY)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Commits a placement drag using the same stride and rules as the preview. Each allowed anchor
	/// is written, or overwritten, in the working map, and its cells are marked at once so that
	/// later tiles in the same pass, which run bottom-up, can use it as support. After that the
	/// costs are recalculated and the view rebuilt. The previews are cleared even when the area
	/// rule fails.
	/// </summary>
	public void FinalizePendingSprites(int xFrom, int yFrom, int xTo, int yTo)
	{
		DOTween.Sequence();
		Util.SortTwo(ref xFrom, ref xTo);
		Util.SortTwo(ref yFrom, ref yTo);

		int width = Mathf.RoundToInt(spriteCursor.sprite.rect.width)/2;
		int height = Mathf.RoundToInt(spriteCursor.sprite.rect.height)/2;
		if (canPlaceArea(xFrom, yFrom, xTo, yTo))
		{
			for (int i = xFrom; i <= xTo; i += width)
			{
				for (int j = yFrom; j <= yTo; j += height)
				{
					if (canPlaceTile(i, j, width, height, activeEditingLayer.tileFill))
					{
						int index = getArrayIdx(i, j);

						if (activeEditingLayer.currentTiles.ContainsKey(index))
						{
							activeEditingLayer.currentTiles[index] = tileIndex;
						}
						else
						{
							activeEditingLayer.currentTiles.Add(index, tileIndex);
						}
						for (int k = 0; k < width; k++)
						{
							for (int l = 0; l < height; l++)
							{
								activeEditingLayer.tileFill[i + k][j + l] = getArrayIdx(i, j);
							}
						}
					}
				}
			}

			CalculateCosts();

			Refresh(true);
		}
		CancelPendingSprites();
	}


	/// <summary>
	/// Returns every preview to the pool, walking the list from the end.
	/// </summary>
	public void CancelPendingSprites()
	{
		for(int i = potentialSprites.Count -1 ; i >= 0; i--)
		{
			ColdwildPoolManager.Return(potentialSprites[i]);
		}

		potentialSprites.Clear();

	}

	/// <summary>
	/// Commits a deletion drag by collecting each distinct tile key in the rectangle and removing
	/// those keys from the working map. The red overlays fade out instead of vanishing. Rebuilding
	/// and repricing happen only when something was removed, and the outline is always cleared.
	/// </summary>
	public void FinalizeDeletedSprites(int xFrom, int yFrom, int xTo, int yTo)
	{
		DOTween.Sequence();

		Util.SortTwo(ref xFrom, ref xTo);
		Util.SortTwo(ref yFrom, ref yTo);

		List<int> markedTiles = new List<int>();

		for (int i = xFrom; i <= xTo; i++)
		{
			for (int j = yFrom; j <= yTo; j++)
			{
				if (activeEditingLayer.tileFill[i][j] != EMPTY_TILE_KEY && !markedTiles.Contains(activeEditingLayer.tileFill[i][j]))
				{
					markedTiles.Add(activeEditingLayer.tileFill[i][j]);
				}
			}
		}
		StartCoroutine(FadeOutDeletedTiles(potentialSprites));
		for(int i = 0; i < markedTiles.Count; i++)
		{
			activeEditingLayer.currentTiles.Remove(markedTiles[i]);
		}
		potentialSprites.Clear();
		if (markedTiles.Count > 0)
		{
			Refresh(true);
		
			CalculateCosts();
		}

		ClearDeletionLines();

	}

	/// <summary>
	/// Selects which layer the placement rules and the active editor use, and is kept in step by
	/// SwitchToStage.
	/// </summary>
	private MansionTileStruct.MansionLayer currentStage = MansionTileStruct.MansionLayer.STRUCTURE_BASICS;

	private const float ALLOWED_CURSOR_DIFFERENCE = 125;
	private bool btnDown = false;
	/// <summary>
	/// Minimum time between repeated gamepad cursor steps, 44 milliseconds, counted in unscaled
	/// time.
	/// </summary>
	private const float GAMEPAD_MOVE_DELAY = 44f/1000f;
	private float lastMoveDelayX = 0;
	private float lastMoveDelayY = 0;
}
