/*
 * Renders a fog-of-war overlay as a grid of UI images, one per map tile, each showing a CPU-side
 * pixel buffer whose alpha is 255 for hidden and 0 for revealed fog. Awake builds the tile images
 * and buffers from the source artwork and any saved reveal grid. LoadRevealMap must come after
 * Awake, because it writes into those buffers and Awake clears the active grid. Each frame, a
 * throttled pass stamps a filled circle around every revealer to mark hidden pixels as fading, and
 * Update then lowers fading alpha and re-uploads the affected tiles. Pixels that reach zero alpha
 * are copied back into the active RevealMap, which GetRevealMap hands out for saving.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;


public class FogOfWar : MonoBehaviour
{
    [SerializeField]
    private List<Revealer> _revealers;
    int textureWidth;
    int textureHeight;
    Vector2 mapSize;

    [SerializeField]
    public GameObject fogTileTexturePrefab;
    public RectTransform fogTileContainer;

    /// <summary>
    /// Per map tile, indexed [tileX][tileY]: the UI image, its texture and that texture's pixel
    /// buffer. A buffer is stored row by row, so local pixel (x, y) sits at index x + y ×
    /// textureWidth.
    /// </summary>
    RawImage[][] rawImages;
    Texture2D[][] shadowMaps;
    Color32[][][] pixels;

    /// <summary>
    /// Fog tile (i, j) copies texture [i mod row count][j mod row length], so a small artwork grid
    /// repeats across a large map.
    /// </summary>
    public TextureRow[] originalTextures;

    /// <summary>
    /// Grid that revealed pixels are written back into. It is null until LoadRevealMap sets it, and
    /// Awake resets it to null.
    /// </summary>
    RevealMap activeMap = null;

    GameMap map;

    [Serializable]
    public class TextureRow
    {
        public Texture2D[] textures;
    }

    /// <summary>
    /// Reveal flags for the whole map in global fog pixel coordinates, indexed [x][y]; true means
    /// revealed.
    /// </summary>
    public class RevealMap
    {
        int w;
        int h;

        public bool[][] revealedCoordinates;

        public RevealMap(int width, int height)
        {
            w = width;
            h = height;

            revealedCoordinates = new bool[width][];

            for (int i = 0; i < width; i++)
            {
                revealedCoordinates[i] = new bool[height];

                for (int j = 0; j < height; j++)
                {
                    revealedCoordinates[i][j] = false;
                }
            }
        }

        /// <summary>
        /// Layout is width and height as 32-bit integers, then width × height booleans with x outer
        /// and y inner; Load reads the same order.
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            writer.Write(w);
            writer.Write(h);

            for (int i = 0; i < w; i++)
            {
                for (int j = 0; j < h; j++)
                {
                    writer.Write(revealedCoordinates[i][j]);
                }
            }
        }

        public void Load(BinaryReader reader, int loadedSaveVer)
        {
            w = reader.ReadInt32();
            h = reader.ReadInt32();

            int oldW = w;
            int oldH = h;

            //transitioning from smaller map
            if (loadedSaveVer < 9 && oldW < 792)
            {
                w = 792;
                h = 792;
                revealedCoordinates = new bool[w][];

                for (int i = 0; i < w; i++)
                {
                    revealedCoordinates[i] = new bool[h];

                    for (int j = 0; j < h; j++)
                    {
                        if (i < oldW && j < oldH)
                        {
                            revealedCoordinates[i][j] = reader.ReadBoolean();
                        }
                        else
                        {
                            revealedCoordinates[i][j] = false;
                        }
                    }
                }
            }
            else
            {
                revealedCoordinates = new bool[w][];

                for (int i = 0; i < w; i++)
                {
                    revealedCoordinates[i] = new bool[h];

                    for (int j = 0; j < h; j++)
                    {
                        revealedCoordinates[i][j] = reader.ReadBoolean();
                    }
                }
            }

        }
    }

    /// <summary>
    /// Creates one pooled fog image per map tile and places tile (i, j) at (i × textureWidth, j ×
    /// textureHeight), so one UI unit equals one fog pixel and revealer positions map straight onto
    /// fog pixels.
    /// </summary>
    public void Init(int _textureWidth, int _textureHeight)
    {
        textureWidth = _textureWidth;
        textureHeight = _textureHeight;

        mapSize = new Vector2(textureWidth * map.mapTileWidth, textureHeight * map.mapTileHeight);

        rawImages = new RawImage[map.mapTileWidth][];

        for (int i = 0; i < map.mapTileWidth; i++)
        {
            rawImages[i] = new RawImage[map.mapTileHeight];

            for (int j = 0; j < map.mapTileHeight; j++)
            {
                GameObject obj = ColdwildPoolManager.Create(fogTileTexturePrefab, new Vector3(1, 1, 1), Quaternion.identity);

                RectTransform trans = obj.transform as RectTransform;

                trans.SetParent(fogTileContainer);
                obj.transform.localScale = new Vector3(1, 1, 1);
                trans.anchoredPosition = new Vector2(i * textureWidth, j * textureHeight);

                rawImages[i][j] = obj.GetComponent<RawImage>();
            }
        }
    }

    /// <summary>
    /// When no map is set yet, it fetches the session map and builds the tile images first; the
    /// texture loop below needs rawImages filled.
    /// </summary>
    void Awake()
    {
        if (map == null)
        {
            map = Profile.getInstance().activeSession.currentMap;
            this.Init(MapGenerator.TILE_W, MapGenerator.TILE_H);
        }

        shadowMaps = new Texture2D[map.mapTileWidth][];
        pixels = new Color32[map.mapTileWidth][][];
        for (int i = 0; i < map.mapTileWidth; i++)
        {
            shadowMaps[i] = new Texture2D[map.mapTileHeight];
            pixels[i] = new Color32[map.mapTileHeight][];
            for (int j = 0; j < map.mapTileHeight; j++)
            {
                int xTexture = i % originalTextures.Length;
                int yTexture = j % originalTextures[0].textures.Length;
                Color32[] originalPixels = originalTextures[xTexture].textures[yTexture].GetPixels32();
                shadowMaps[i][j] = new Texture2D(textureWidth, textureHeight, TextureFormat.RGBA32, false);
                shadowMaps[i][j].filterMode = FilterMode.Point;
                shadowMaps[i][j].wrapMode = TextureWrapMode.Clamp;
                shadowMaps[i][j].ClearRequestedMipmapLevel();
                shadowMaps[i][j].anisoLevel = 0;
                pixels[i][j] = shadowMaps[i][j].GetPixels32();

                // Each pixel takes the source colour, wrapped by the source texture's own size.
                // With a saved reveal grid, alpha becomes 0 where revealed and 255 elsewhere;
                // without one, the source alpha is kept.
                for (int k = 0; k < pixels[i][j].Length; k++)
                {
                    int x = k % textureWidth;
                    int y = k / textureHeight;
                    pixels[i][j][k] = originalPixels[x % originalTextures[xTexture].textures[yTexture].width + y % originalTextures[xTexture].textures[yTexture].height * originalTextures[xTexture].textures[yTexture].width];

                    if (map.revealMap != null)
                    {
                        pixels[i][j][k].a = (byte)(!map.revealMap.revealedCoordinates[i * textureWidth + x][j * textureHeight + y] ? 255 : 0);
                    }
                }

                shadowMaps[i][j].SetPixels32(pixels[i][j]);
                shadowMaps[i][j].Apply();

                rawImages[i][j].texture = shadowMaps[i][j];

                activeMap = null;
            }
        }
    }


    /// <summary>
    /// A saved grid is copied into the buffers as alpha 0 for revealed and 255 for hidden. For
    /// example, with 64-pixel tiles, pixel (130, 70) lands in tile (2, 1) at index 2 + 6 × 64 =
    /// 386. A null grid is replaced with a fresh all-hidden one covering every tile, which is
    /// returned through the ref. The changes appear once Update uploads the tiles.
    /// </summary>
    public void LoadRevealMap(ref RevealMap _map)
    {
        if (_map != null)
        {
            for (int i = 0; i < _map.revealedCoordinates.Length; i++)
            {
                int xMapNest = i / textureWidth;

                for (int j = 0; j < _map.revealedCoordinates[i].Length; j++)
                {
                    int yMapNest = j / textureHeight;

                    if (_map.revealedCoordinates[i][j])
                    {
                        pixels[xMapNest][yMapNest][(i % textureWidth) + ((j % textureHeight) * textureWidth)].a = 0;
                    }
                    else
                    {
                        pixels[xMapNest][yMapNest][(i % textureWidth) + ((j % textureHeight) * textureWidth)].a = 255;
                    }
                }
            }
        }
        else
        {
            _map = new RevealMap(map.mapTileWidth * textureWidth, map.mapTileHeight * textureHeight);
        }

        activeMap = _map;
    }

    public RevealMap GetRevealMap()
    {
        return activeMap;
    }

    /// <summary>
    /// Starts above the interval, so the first call stamps immediately. After that, stamping waits
    /// for more than 0.1 seconds of accumulated frame time and then resets the counter.
    /// </summary>
    float lastUpdateTime = 0.2f;
    const float ALLOWED_UPDATE_INTERVAL = 0.1f;

    /// <summary>
    /// True only during the first Update, which uploads every tile and snaps all fading pixels to
    /// 0.
    /// </summary>
    bool updateAll = true;

    void UpdateShadowMap()
    {
        lastUpdateTime += Time.deltaTime;

        if (lastUpdateTime > ALLOWED_UPDATE_INTERVAL)
        {
            for (int k = 0; k < _revealers.Count; k++)
            {
                // Marks still-hidden pixels in the revealer's circle as fading (alpha 254).
                DrawFilledMidpointCircleSinglePixelVisit((int)(_revealers[k].transform as RectTransform).anchoredPosition.x, (int)(_revealers[k].transform as RectTransform).anchoredPosition.y, _revealers[k].sight);

                // Copies the revealer's bounding square, clamped to the grid, into the active
                // grid. A pixel counts as revealed only when its alpha is exactly 0, so fading
                // pixels stay unrevealed until Update finishes them.
                if (activeMap != null)
                {
                    int xMin = (int)(_revealers[k].transform as RectTransform).anchoredPosition.x - _revealers[k].sight;
                    int xMax = (int)(_revealers[k].transform as RectTransform).anchoredPosition.x + _revealers[k].sight;
                    int yMin = (int)(_revealers[k].transform as RectTransform).anchoredPosition.y - _revealers[k].sight;
                    int yMax = (int)(_revealers[k].transform as RectTransform).anchoredPosition.y + _revealers[k].sight;

                    if (yMin < 0)
                    {
                        yMin = 0;
                    }
                    if (yMax >= activeMap.revealedCoordinates[0].Length)
                    {
                        yMax = activeMap.revealedCoordinates[0].Length - 1;
                    }

                    if (xMin < 0)
                    {
                        xMin = 0;
                    }
                    if (xMax >= activeMap.revealedCoordinates.Length)
                    {
                        xMax = activeMap.revealedCoordinates.Length - 1;
                    }

                    for (int i = xMin; i < xMax + 1; i++)
                    {
                        int xMapNest = i / textureWidth;

                        for (int j = yMin; j < yMax + 1; j++)
                        {
                            int yMapNest = j / textureHeight;
                            activeMap.revealedCoordinates[i][j] = pixels[xMapNest][yMapNest][(i % textureWidth) + ((j % textureHeight) * textureWidth)].a == 0;
                        }
                    }
                }
            }

            lastUpdateTime = 0;
        }
    }

    int GetTileFromX(int x)
    {
        return x / textureWidth;
    }

    int GetTileFromY(int y)
    {
        return y / textureHeight;
    }

    /// <summary>
    /// Returns true if the tile lies in the tile range spanned by any revealer's square of
    /// half-width sight; Update skips all other tiles. Integer division truncates toward zero, so
    /// xMin = -10 with 64-pixel tiles gives tile 0.
    /// </summary>
    public bool RevealerCoversArea(int tileX, int tileY)
    {
        for (int k = 0; k < _revealers.Count; k++)
        {
            int x = (int)(_revealers[k].transform as RectTransform).anchoredPosition.x;
            int y = (int)(_revealers[k].transform as RectTransform).anchoredPosition.y;
            int xMin = x - _revealers[k].sight;
            int xMax = x + _revealers[k].sight;
            int yMin = y - _revealers[k].sight;
            int yMax = y + _revealers[k].sight;

            int minTileX = GetTileFromX(xMin);
            int maxTileX = GetTileFromX(xMax);
            int minTileY = GetTileFromY(yMin);
            int maxTileY = GetTileFromY(yMax);

            if (tileX >= minTileX && tileX <= maxTileX && tileY >= minTileY && tileY <= maxTileY)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Midpoint circle fill: an integer error term walks one octant while horizontal spans are
    /// mirrored above and below the centre. The y != 0 check stops the centre row being filled
    /// twice. When x is about to shrink, rows ±x get the narrower span ±(y − 1).
    /// </summary>
    void DrawFilledMidpointCircleSinglePixelVisit(int centerX, int centerY, int radius)
    {
        int x = radius, y = 0;
        int radiusError = 1 - x;

        while (x >= y)
        {
            int startX = -x + centerX;
            int endX = x + centerX;

            FillRow(startX, endX, y + centerY);

            if (y != 0)
            {
                FillRow(startX, endX, -y + centerY);
            }

            y++;
            if (radiusError < 0)
            {
                radiusError += 2 * y + 1;
            }
            else
            {
                if (x >= y)
                {
                    startX = -y + 1 + centerX;
                    endX = y - 1 + centerX;
                    FillRow(startX, endX, x + centerY);
                    FillRow(startX, endX, -x + centerY);
                }
                x--;
                radiusError += 2 * (y - x + 1);
            }
        }
    }

    /// <summary>
    /// Turns alpha 255 into 254 from startX up to but not including endX. Pixels that are already
    /// fading or revealed are left alone, so repeated stamps never restart a fade. Negative rows
    /// are skipped, and pixels beyond the last tile or buffer are ignored.
    /// </summary>
    void FillRow(int startX, int endX, int row)
    {
        //skip rows below the lower bound
        if (row < 0)
        {
            return;
        }

        if (startX < 0)
        {
            startX = 0;
        }

        if (endX < 0)
        {
            endX = 0;
        }

        for (int i = startX; i < endX; i++)
        {
            int xMapNest = i / textureWidth;
            int yMapNest = row / textureHeight;
            int data = ((i % textureWidth) + ((row % textureHeight) * textureWidth));

            if (data > -1)
            {
                if (xMapNest < map.mapTileWidth && yMapNest < map.mapTileHeight)
                {
                    if (data < pixels[xMapNest][yMapNest].Length)
                    {
                        if (pixels[xMapNest][yMapNest][data].a == 255)
                        {
                            pixels[xMapNest][yMapNest][data].a -= 1;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starting from 254, a pixel drops to 2 after 21 frames and is set to 0 on the 22nd, because
    /// values of 12 or less go straight to 0.
    /// </summary>
    const int COLOR_REDUCTION_PER_FRAME = 12;
    // Update is called once per frame
    void Update()
    {
        UpdateShadowMap();

        // Only tiles near a revealer, or every tile on the first frame, are faded and re-uploaded.
        // Pixels at 255 and 0 are never changed here.
        for (int i = 0; i < map.mapTileWidth; i++)
        {
            for (int j = 0; j < map.mapTileHeight; j++)
            {
                if (RevealerCoversArea(i, j) || updateAll)
                {
                    for (int k = 0; k < pixels[i][j].Length; k++)
                    {
                        if (pixels[i][j][k].a > 0 && pixels[i][j][k].a < 255)
                        {
                            if (pixels[i][j][k].a > COLOR_REDUCTION_PER_FRAME && !updateAll)
                            {
                                pixels[i][j][k].a -= COLOR_REDUCTION_PER_FRAME;
                            }
                            else
                            {
                                pixels[i][j][k].a = 0;
                            }
                        }
                    }

                    rawImages[i][j].texture = null;
                    shadowMaps[i][j].SetPixels32(pixels[i][j]);
                    shadowMaps[i][j].Apply();
                    rawImages[i][j].texture = shadowMaps[i][j];
                }
            }
        }

        updateAll = false;
    }

    private void OnDestroy()
    {
        for (int i = 0; i < map.mapTileWidth; i++)
        {
            for (int j = 0; j < map.mapTileHeight; j++)
            {
                shadowMaps[i][j] = null;
                pixels[i][j] = null;
            }
        }
    }
}
