/*
 * Builds and queries a battle grid of six-sided tiles whose rows alternate between columns-1 and
 * columns tiles, with even rows shifted half a tile right. Init derives all geometry from the tile
 * sizes and the transform, so it must run before generation, adoption or any lookup; Awake runs it
 * and then either instantiates the prototype or adopts child FieldTiles. Tiles are stored by a
 * diagonal index whose x is the row-local column plus row/2, which makes the array wider than
 * columns. Position-to-index and index-to-position conversion, per-row depth, and stack and
 * placeable assignment all work over that array.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;
using PPTech;

public class Field : MonoBehaviour {

    public float tileWidth, tileHeight, tileThickness;
    public int rows, columns;
    public float newFlyoutDistance, newFlyoutHeight;
    public float indicatorYStep;
    public GameObject tilePrototype;
    public bool pregenerated;

    /// <summary>
    /// Guards only runtime Init calls; editor calls always recompute the geometry.
    /// </summary>
    private bool initialized;

    private Vector3 start;
    private Vector2 offset;
    /// <summary>
    /// capHeight is the vertical height of a tile's slanted top or bottom edge, and projection is
    /// that edge's slope per unit of x. GetTileIndexAtPosition uses both to decide which side of a
    /// slanted edge a point lies on.
    /// </summary>
    private float capHeight, projection;
    private float verticalLength, diagonalLength;

    public FieldTile[,] tiles { get; private set; }
    public int tilesWidth  { get; private set; }
    public int tilesHeight { get; private set; }

    private void Awake() {
        Init(false);
        if (pregenerated)
            AttachPregeneratedTiles();
        else
            GenerateTiles();
    }

    public void Init(bool editor) {
        if (!editor) {
            if (initialized)
                return;

            initialized = true;
        }

        // Row i's tiles start at diagonal x = i/2, so the array must be wider than columns: rows=5
        // and columns=8 give a width of 10, and the last row's seven tiles land at x 2..8.
        tilesWidth = columns + (rows - 1) / 2;
        tilesHeight = rows;
        tiles = new FieldTile[tilesWidth, tilesHeight];
        // offset.x is half a tile width. offset.y is the distance between row centres,
        // (tileHeight+tileThickness)/2, so adjacent rows overlap by one cap.
        offset = new Vector2(0.5f * tileWidth, 0.5f * (tileHeight + tileThickness));
        capHeight = 0.5f * (tileHeight - tileThickness);
        projection = capHeight / offset.x;

        verticalLength = tileThickness;
        // Length of a slanted edge, for example from corner 1 at (w/2, t/2) to corner 2 at (0,
        // h/2).
        diagonalLength = 0.5f * Mathf.Sqrt((tileHeight - tileThickness) * (tileHeight - tileThickness) + tileWidth * tileWidth);

        Vector3 p = transform.position;
        // start is the centre of the first tile of a full (odd) row at row 0's height, chosen so
        // that the whole grid is centred on the transform.
        start = new Vector3(p.x - offset.x * (columns - 1), p.y - 0.5f * offset.y * (rows - 1), p.z);
    }

    public void GenerateTiles() {
        float y = start.y;
        for (int i = 0; i < rows; ++i) {
            int c = columns;
            float x = start.x;
            // Even rows hold one tile fewer and begin half a tile further right.
            if (i % 2 == 0) {
                --c;
                x += offset.x;
            }
            for (int j = 0; j < c; ++j) {
                GameObject tileObject = Instantiate(tilePrototype, new Vector3(x, y, start.z), Quaternion.identity);
                tileObject.transform.parent = transform;
                FieldTile tile = tileObject.GetComponent<FieldTile>();

                tile.tileY = i;
                // Diagonal x: for example, row 3, column 0 is stored at x=1.
                tile.tileX = j + i / 2;
                tiles[tile.tileX, tile.tileY] = tile;
                tile.field = this;
                x += tileWidth;
            }
            y += offset.y;
        }
    }

    public void AssignStacks() {
        // Scans the whole scene. Each stack is snapped to the tile under its position, and it is
        // destroyed if it has no player, lies outside the grid, or sits on a tile that is not free
        // for it.
        UnityEngine.Object[] stacks = FindObjectsOfType(typeof (CreatureStack));
        foreach (CreatureStack stack in stacks) {
            if (stack.player == null) {
                Destroy(stack.gameObject);
                continue;
            }
            
            Vector3 p = stack.transform.position;
            IntVector2 index = GetTileIndexAtPosition(new Vector2(p.x, p.y));
            FieldTile tile = GetTileAtIndex(index.x, index.y);
            if ((tile == null) || (!tile.IsFreeFor(stack)))
                Destroy(stack.gameObject);
            else
                AssignStackToTile(stack, tile);
        }
    }

    public void AssignStackToTile(CreatureStack stack, FieldTile tile) {
        Vector3 p = tile.transform.position;
        p.z = 45; //for stacks that do not have creature, but have creatureParam
        // The x and y are rounded to whole units, the same rounding GetPositionAtIndex applies.
        p.x = Mathf.Round(p.x);
        p.y = Mathf.Round(p.y);
        stack.transform.position = p;
        if (stack.creature)
            stack.creature.SetZ(GetZForY(p.y));
        tile.creature = stack;
        // Afterwards the stack lists exactly this one tile.
        stack.tiles.Clear();stack.tiles.Add(tile);
    }

    public void AssignPlaceables(Transform container) {
        Placeable[] placeables = container.GetComponentsInChildren<Placeable>();
        if (placeables.Length == 0)
            return;

        // A single list is reused for all placeables and is cleared before each one.
        List<IntVector2> offsetsCache = new List<IntVector2>(2);
        foreach (Placeable placeable in placeables) {
            offsetsCache.Clear();
            AssignPlaceable(placeable, GetTileAtPosition(placeable.transform.position), offsetsCache);
        }
    }

    public void AssignPlaceable(Placeable placeable, FieldTile tile) {
        AssignPlaceable(placeable, tile, new List<IntVector2>(2));
    }

    private void AssignPlaceable(Placeable placeable, FieldTile tile, List<IntVector2> offsetsCache) {
        if (tile == null)
            return;

        placeable.transform.position = tile.field.GetPositionAtIndex(tile.tileX, tile.tileY);
        // The placeable appends the index offsets it covers relative to the anchor tile. Each
        // offset tile that exists gets the placeable attached, and offsets outside the grid are
        // skipped.
        placeable.FillOccupiedTiles(offsetsCache);
        IntVector2 p = tile.index;
        for (int i = 0; i < offsetsCache.Count; ++i) {
            FieldTile otherTile = GetTileAtIndex(p + offsetsCache[i]);
            if (otherTile == null)
                continue; //this shouldn't happen

            otherTile.AttachPlaceable(placeable);
        }
    }

    public void AttachPregeneratedTiles() {
        FieldTile[] childTiles = GetComponentsInChildren<FieldTile>();
        foreach (FieldTile tile in childTiles) {
            // Child tiles whose stored index falls outside the array are destroyed. When two
            // children share an index, the first one found is kept.
            if ((tile.tileY < 0) || (tile.tileY >= tilesHeight) || (tile.tileX < 0) || (tile.tileX >= tilesWidth)) {
                Destroy(tile.gameObject);
                continue;
            }

            if (tiles[tile.tileX, tile.tileY] != null) {
                Destroy(tile.gameObject); //two tiles with same index - that shouldn't happen, but will happen anyway
                continue;
            }

            tiles[tile.tileX, tile.tileY] = tile;
            tile.field = this;
        }
    }

    public float GetZForY(float y) {
        // Depth grows by 10 per row upward and reaches 120 on the top row: with rows=5, row 0 gets
        // z=80 and row 4 gets z=120.
        return  120 - 10 * ((rows - 1 - (y - start.y) / offset.y));
    }

    public FieldTile GetTileAtPosition(Vector2 pos) {
        IntVector2 index = GetTileIndexAtPosition(pos);
        return GetTileAtIndex(index.x, index.y);
    }

    public FieldTile GetTileAtIndex(IntVector2 p) {
        return GetTileAtIndex(p.x, p.y);
    }

    public FieldTile GetTileAtIndex(int x, int y) {
        // Returns null both outside the array and for cells that no tile fills.
        return x >= 0 && y >= 0 && x < tilesWidth && y < tilesHeight ? tiles[x, y] : null;
    }

    public Vector3 GetPositionAtIndex(int x, int y) {
        IntVector2 diagIndex = ConvertFromDiagonal(x, y);
        // Converts back to the row-local column and lays the tile out as GenerateTiles does, with
        // even rows offset by half a width.
        Vector3 p = new Vector3(start.x + tileWidth * diagIndex.x, start.y + offset.y * diagIndex.y);
        if ((diagIndex.y % 2) == 0)
            p.x += offset.x;
        p.z = GetZForY(p.y);
        p.x = Mathf.Round(p.x);
        p.y = Mathf.Round(p.y);
        return p;
    }

    public IntVector2 GetTileIndexAtPosition(Vector2 pos) {
        //EXPLANATION
        //y is simply calculated
        //x is calculated depending on y:
        //(first, lets move the reference point from the leftest possible stack (lms) border to the left-bottom (lb) corner of the field):

        //then x is
        float ybase = start.y - 0.5f * tileHeight;
        //calculated to get the floored division
        float ytemp = pos.y - ybase;
        // yflo is the horizontal band of height offset.y, starting at the bottom of row 0's tiles.
        // Above capHeight within a band, the point is in row yflo's straight-sided part. Below it,
        // the point lies in the triangles shared with row yflo-1.
        int yflo = Mathf.FloorToInt(ytemp / offset.y);
        //and rest
        float yrest = ytemp - yflo * offset.y;
        //to recognize - is it smaller or larger bounding box
        //calculated - which yflo%2-dependent x to use, and x is calculated similarly to yflo and yrest:
        float xbase = start.x;
        // For even rows the tile's left edge sits at start.x. For odd rows, whose tiles are
        // centred on start.x, the left edge sits half a width further left.
        if ((yflo % 2) != 0)
            xbase -= offset.x;
        float xtemp  = pos.x - xbase;
        int xflo  = Mathf.FloorToInt(xtemp / tileWidth);
        float xrest  = xtemp - xflo * tileWidth;
        //But it is just a simple division+remainder together with a triangle divider to sort out the diagonal problem
        if (yrest > capHeight)
            return ConvertToDiagonal(xflo, yflo);
        // In the left half of a cell, the tile's lower-left edge falls from height capHeight to 0.
        // Points below that edge belong to the row underneath: for an even yflo that is the odd
        // row's tile xflo, and for an odd yflo it is the even row's tile xflo-1.
        if (xrest < offset.x) {
            //  /
            // /
            float x = (offset.x - xrest) * projection;
            // Example: tileWidth=100 and capHeight=20 give projection 0.4. At xrest=10 the edge is
            // at (50-10)*0.4=16, so yrest=10 is in the row below.
            if (yrest < x)
                return ConvertToDiagonal((yflo % 2) == 0 ? xflo : xflo - 1, yflo - 1);
            return ConvertToDiagonal(xflo, yflo);
        } else {
            //  \
            //   \
            float x = (xrest - offset.x) * projection;
            // Mirrors the left-half test. Under the lower-right edge, the point belongs to the
            // neighbour to the right in the row below.
            if (yrest < x)
                return ConvertToDiagonal((yflo % 2) == 0 ? xflo + 1 : xflo, yflo - 1);
            return ConvertToDiagonal(xflo, yflo);
        }
    }

    /// <summary>
    /// Calls to this method are compiled only where UNITY_EDITOR is defined.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public void ClearDebug() {
        for (int i = 0; i < tilesWidth; ++i) {
            for (int j = 0; j < tilesHeight; ++j) {
                FieldTile tile = tiles[i, j];
                if (tile == null)
                    continue;

            }
        }
    }

    /// <summary>
    /// Uses the same layout as GenerateTiles and needs Init to have set start and offset.
    /// Instantiation and setup are delegated to the callbacks; configureTile receives the
    /// prototype, the new tile, the row and the diagonal x. These tiles are not stored in the tiles
    /// array, and the tile name is read back from whatever configureTile assigned.
    /// </summary>
    public void GenerateTilesForEditor(Func<UnityEngine.Object, UnityEngine.Object> instantiatePrefab, Action<UnityEngine.Object, UnityEngine.Object, int, int> configureTile) {
        float y = start.y;
        FieldTile prototypeComponent = tilePrototype.GetComponent<FieldTile>();
        UnityEngine.Debug.Log(prototypeComponent.GetInstanceID());
        for (int i = 0; i < rows; ++i) {
            int c = columns;
            float x = start.x;
            if (i % 2 == 0) {
                --c;
                x += offset.x;
            }
            for (int j = 0; j < c; ++j) {
                GameObject instantiatedTile = (GameObject) instantiatePrefab(tilePrototype);
                FieldTile tileComponent = instantiatedTile.GetComponent<FieldTile>();
                configureTile(prototypeComponent, tileComponent, i, j + i / 2);
                instantiatedTile.name = "Tile(" + tileComponent.tileY + ", " + tileComponent.tileX + ")";
                instantiatedTile.transform.position = new Vector3(x, y, start.z);
                instantiatedTile.transform.parent = transform;
                x += tileWidth;
            }
            y += offset.y;
        }
    }

    /// <summary>
    /// Converts from the row-local column: (3, 5) becomes (5, 5).
    /// </summary>
    private static IntVector2 ConvertToDiagonal(int x, int y) {
        return new IntVector2(x + y / 2, y);
    }

    /// <summary>
    /// Converts to the row-local column: (5, 5) becomes (3, 5).
    /// </summary>
    private static IntVector2 ConvertFromDiagonal(int x, int y) {
        return new IntVector2(x - y / 2, y);
    }

    //----------------------------------------
    //debug

    private void OnDrawGizmos() {
		// Recomputes the geometry in local space through the gizmo matrix, so it draws without
		// Init. It draws the field's bounding box in black and one tile's axes and vertical sides
		// at the origin in blue.
		Vector2 offset = new Vector2(0.5f * tileWidth, 0.5f * (tileHeight + tileThickness));
		Vector2 p = new Vector2(-offset.x * (columns - 1), 0.5f * offset.y * (rows - 1));
        Rect f = new Rect(p.x - offset.x, p.y + 0.5f * tileHeight, columns * tileWidth, (rows - 1) * offset.y + tileHeight);
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = Color.black;
        Gizmos.DrawLine(new Vector3(f.x, f.y), new Vector3(f.x + f.width, f.y));
        Gizmos.DrawLine(new Vector3(f.x, f.y - f.height), new Vector3(f.x + f.width, f.y - f.height));
        Gizmos.DrawLine(new Vector3(f.x, f.y), new Vector3(f.x, f.y - f.height));
        Gizmos.DrawLine(new Vector3(f.x + f.width, f.y), new Vector3(f.x + f.width, f.y - f.height));
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(new Vector3(-0.5f * tileWidth, 0), new Vector3(0.5f * tileWidth, 0));
        Gizmos.DrawLine(new Vector3(0, -0.5f * tileHeight), new Vector3(0, 0.5f * tileHeight));
        Gizmos.DrawLine(new Vector3(-0.5f * tileWidth, -0.5f * tileThickness), new Vector3(-0.5f * tileWidth, 0.5f * tileThickness));
        Gizmos.DrawLine(new Vector3(0.5f * tileWidth, -0.5f * tileThickness), new Vector3(0.5f * tileWidth, 0.5f * tileThickness));
        Gizmos.color = Color.red;
    }

    public float GetBorderLength(int direction) {
        // Directions 0 and 3 are the vertical sides, right and left. The other four directions are
        // slanted edges.
        return direction == 0 || direction == 3 ? verticalLength : diagonalLength;
    }
    
    public void GetBorderLine(int direction, out Vector2 a, out Vector2 b) {
        a = GetBorderDot(direction);
        // Edge d runs from corner d to corner d+1, and direction 5 wraps back to corner 0.
        b = GetBorderDot((direction + 1) % 6);
    }

    /// <summary>
    /// Returns tile corners relative to the tile centre, counterclockwise from the lower right: 0
    /// lower right, 1 upper right, 2 top, 3 upper left, 4 lower left, 5 bottom.
    /// </summary>
    private Vector2 GetBorderDot(int direction) {
        switch (direction) {
            case 0:
                return new Vector2(0.5f * tileWidth, -0.5f * tileThickness);
            
            case 1:
                return new Vector2(0.5f * tileWidth, 0.5f * tileThickness);
            
            case 2:
                return new Vector2(0, 0.5f * tileHeight);

            case 3:
                return new Vector2(-0.5f * tileWidth, 0.5f * tileThickness);

            case 4:
                return new Vector2(-0.5f * tileWidth, -0.5f * tileThickness);
                
            case 5:
                return new Vector2(0, -0.5f * tileHeight);
        }

        // Any direction outside 0..5 throws.
        throw new IndexOutOfRangeException();
    }

}
