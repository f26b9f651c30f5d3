/*
 * Builds and runs a hex map of tile GameObjects. createGrid lays out every sector and links
 * neighbours, then has the player manager pick start points before generating water, terrain
 * blobs, fill and shores; genMapFromTileLocs instead rebuilds the sectors and reapplies saved
 * terrain names. Each sector can be reached three ways: tiles by offset column and row, board by
 * axial Point, and mvTileCache from a Tile back to its GameObject, and the map code converts
 * between these forms. Path queries wrap PathFinder with the current player's blocked and hidden
 * tiles, and the destTile field drives both the drawn path markers and which units and towns count
 * as blocked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Principal class for creating and managing the grid
/// </summary>
public class GridManager
{
    // Prefab pointer
    private GameObject linePF;
    private GameObject tilePF;
    private GameObject tileOverlayPF;

    // Grid representation
    private GameObject gridGO;
    public Context context;
    private Vector3 initPos;
    /// <summary>
    /// Keyed by axial location: the sector at column x and row y holds Point(x - y/2, y), and
    /// integer division means rows 2 and 3 both shift by 1.
    /// </summary>
    public Dictionary<Point, Tile> board = new Dictionary<Point, Tile>();
    /// <summary>
    /// Indexed [column, row] in offset coordinates and allocated by the first createGridSector call
    /// at MapWidth by MapHeight.
    /// </summary>
    public GameObject[,] tiles;
    public GameObject Line;
    private GameObject lines;
    private GameObject selectionGO;
    /// <summary>
    /// Filled on the first getTileList call and returned as is afterwards.
    /// </summary>
    private List<TileBehaviour> tileList;
    /// <summary>
    /// Reverse lookup from a Tile to the GameObject that owns it, filled alongside board.
    /// </summary>
    private Dictionary<Tile, GameObject> mvTileCache = new Dictionary<Tile, GameObject>();

    /// <summary>
    /// Path marker objects currently on screen; DrawPath destroys and replaces them on each call.
    /// </summary>
    private List<GameObject> path;
    /// <summary>
    /// Destination of the move being planned; getBlockedTiles also reads it, so an enemy unit or
    /// town standing on it stays reachable.
    /// </summary>
    public Tile destTile;

    // Constructor
    public GridManager(Context context)
    {
        // Prefabs must be read first: setSizes measures the tile prefab's renderer, and
        // calcInitPos needs the sizes that setSizes sets.
        tilePF = AssetManager.instance.tilePF;
        linePF = AssetManager.instance.linePF;
        tileOverlayPF = AssetManager.instance.tileOverlayPF;

        this.context = context;

        // Init parent GO
        gridGO = new GameObject();
        gridGO.name = "grid";

        selectionGO = GameObject.Instantiate(AssetManager.instance.selectionPF);

        selectionGO.GetComponent<SpriteRenderer>().enabled = false;
        selectionGO.name = "Selection";

        setSizes();
        calcInitPos();
        TerrainManager.sprites = AssetManager.instance.sprites;
        board = new Dictionary<Point, Tile>();
        lines = new GameObject("Lines");
    }

    /// <summary>
    /// Leaves prefabs, context and tile sizes unset, so the grid building and placement methods
    /// rely on the other constructor's setup.
    /// </summary>
    public GridManager()
    {

    }

    public float tileWidth { get; private set; }
    public float tileHeight { get; private set; }

    /// <summary>
    /// Tile size comes from the prefab renderer's bounds in world units, so every spacing in
    /// calcWorldCoord scales with the sprite.
    /// </summary>
    private void setSizes()
    {
        tileWidth = tilePF.GetComponent<Renderer>().bounds.size.x;
        tileHeight = tilePF.GetComponent<Renderer>().bounds.size.y;
    }

    // Create the grid:
    // Unless the map is being regenerated on game load there are two phases.
    // First, create all the grid sectors with default state and set their
    // neighbours. Second, Generate the terrain on the generated grid.
    public IEnumerator createGrid()
    {
        // Sector creation reports up to 60 percent of loading progress. Start points must be
        // chosen after the sectors exist and before generateTiles, whose water pass keeps land
        // around them.
        yield return GameManager.instance.StartCoroutine(createGridImpl(0.6f));

        context.playerManager.setStartPoints();
        yield return GameManager.instance.StartCoroutine(generateTiles());

        Logging.Log("Map revealed? " + GameConf.instance.mapRevealed);
        Logging.Log("Fog of war? " + GameConf.instance.fogOfWar);
    }

    private IEnumerator createGridImpl(float percentDiv = 0.6f)
    {
        // Progress and a frame yield come every 100 sectors: on a 50 by 40 map of 2000 sectors,
        // sector 1000 reports 1000 / 2000 * 0.6 = 0.3.
        float size = context.MapWidth * context.MapHeight;
        float count = 0;
        int stepSize = 100;

        context.uiManager.setLoadingPercentage(0);
        yield return null;
        // Create Map sectors
        for (float y = 0; y < context.MapHeight; y++)
        {
            for (float x = 0; x < context.MapWidth; x++)
            {
                count++;
                GameObject newTile = createGridSector(x, y);
                // Sectors stay inactive until displayGrid turns them on.
                newTile.SetActive(false);
                if ((count % stepSize) == 0)
                {
                    context.uiManager.setLoadingPercentage((count / size) * percentDiv);
                    yield return null;
                }
            }
        }

        // Neighbours can only be linked once every sector is in board.
        calculateNeighbours();
    }

    // Optionally receives a list of points to prehide.
    // It is the reponsibility of the caller to update grid sectors 
    // after this function is complete, allowing us to do the hides in bulk
    // and do other tasks (like initialise levels)
    public void displayGrid(List<Point> hiddenTiles = null)
    {
        // With no list, every tile is hidden from every player; with a list, only those positions
        // are hidden, and only from the current player.
        foreach (GameObject tile in tiles)
        {
            tile.SetActive(true);
            if (hiddenTiles == null)
            {
                foreach (Player player in context.playerManager.players)
                {
                    tile.GetComponent<TileBehaviour>().hide(player);
                }
            }

        }

        if (hiddenTiles != null)
        {
            foreach (var p in hiddenTiles)
            {
                // Points here are offset column and row, as getHiddenTilePoints produces them, not
                // axial board keys.
                var tile = getTileAtPos(p.X, p.Y).GetComponent<TileBehaviour>();
                tile.hide(context.playerManager.getCurrentPlayer());
            }
        }
    }

    public List<TileBehaviour> getTileList()
    {
        // The list is built once from tiles, and later calls return that same instance.
        if (tileList != null)
        {
            return tileList;
        }
        tileList = new List<TileBehaviour>();

        foreach (GameObject tile in tiles)
        {
            tileList.Add(tile.GetComponent<TileBehaviour>());
        }

        return tileList;
    }

    public GameObject createGridSector(float x, float y)
    {
        // The array is sized on the first sector, so the map dimensions must be set before any
        // sector is created.
        if (tiles == null)
        {
            tiles = new GameObject[context.MapWidth, context.MapHeight];
        }

        GameObject tileGO = GameObject.Instantiate(tilePF);
        Vector2 grid_pos = new Vector2(x, y);
        tileGO.transform.position = calcWorldCoord(grid_pos);
        tileGO.transform.parent = gridGO.transform;
        tileGO.name = "tile-" + x + "-" + y;

        tiles[(int)x, (int)y] = tileGO;

        TileBehaviour sector = tileGO.GetComponent<TileBehaviour>();
        // Converts offset to axial: column 5, row 3 gives Tile(5 - 1, 3) = Tile(4, 3).
        sector.tile = new Tile((int)x - (int)y / 2, (int)y);
        sector.gridManager = this;
        sector.context = this.context;
        sector.initVisibilityState();
        // Dictionary.Add throws on a location already present, so each position can be created
        // only once per GridManager.
        board.Add(sector.tile.Location, sector.tile);
        mvTileCache.Add(sector.tile, tileGO);

        // add overlay
        GameObject overlayGO = GameObject.Instantiate(tileOverlayPF);
        overlayGO.transform.parent = tileGO.transform;
        overlayGO.transform.position = tileGO.transform.position;
        overlayGO.SetActive(false);

        sector.coord = new Vector2(x, y);

        return tileGO;
    }

    public void calculateNeighbours()
    {
        Vector2 dims = new Vector2(context.MapHeight, context.MapWidth);
        foreach (var tile in board.Values)
        {
            tile.FindNeighbours(board, dims, true);
        }
    }

    // Generate the terrain on the grid
    //
    // At this point it is assumed that we have all the sectors laid out with the neighbours infromation
    private IEnumerator generateTiles()
    {
        // Water goes first so that blobs and fill only claim tiles still unset, which are
        // recognised by a null moveCost.
        generateWater();

        context.uiManager.setLoadingPercentage(0.6f);
        yield return null;
        float percentDiv = 0.2f;

        // create Blob for each subterain
        int centerCount = (context.MapWidth * context.MapHeight) / 5;
        int count = 0;

        // quick fire blobs until we have a blob for each sub-terrain
        while (count < centerCount)
        {
            bool redo;
            do
            {
                redo = false;
                // Random.Range with int bounds excludes the maximum, so seeds never fall in the
                // last column or row.
                int rand_idx_x = UnityEngine.Random.Range(0, context.MapWidth - 1);
                int rand_idx_y = UnityEngine.Random.Range(0, context.MapHeight - 1);

                // Hex logic for position off coordinates
                int movX = rand_idx_x - (rand_idx_y / 2);
                Point seedPoint = new Point(movX, rand_idx_y);
                int? moveCost = board[seedPoint].moveCost;

                // A seed that already carries terrain does not start a new blob.
                if (moveCost != null)
                {
                    redo = true;
                    break;
                }

                GameObject centerPointGO = tiles[rand_idx_x, rand_idx_y];
                Tile centerPoint = centerPointGO.GetComponent<TileBehaviour>().tile;

                string terrainType = TerrainManager.getRandomTerrain();
                setTerrainOnSector(centerPointGO, terrainType);

                // Depth 2 becomes 1 inside tileNeighbours, so a blob reaches at most the seed's
                // direct neighbours.
                tileNeighbours(centerPoint, terrainType, 2);

                if ((count % 10) == 0)
                {
                    // Blob progress spans 0.6 to 0.8: with 400 attempts, attempt 200 reports 0.6 +
                    // 0.5 * 0.2 = 0.7.
                    context.uiManager.setLoadingPercentage(0.6f + ((float)count / centerCount) * percentDiv);
                    yield return null;
                }
            } while (redo);
            count++;
        }

        context.uiManager.setLoadingPercentage(0.8f);
        yield return null;
        // Any tile still without a moveCost after the blobs gets its own random terrain.
        foreach (var tile in board.Values)
        {
            if (tile.moveCost == null)
            {

                string terrainType = TerrainManager.getRandomTerrain();
                GameObject tile_GO = getTileFromMovementTile(tile);
                setTerrainOnSector(tile_GO, terrainType);
            }
        }

        // Shore checks read final terrain and block types; block types are set in generateWater
        // unless the Water share is zero.
        setShoreTiles();
    }

    private void generateWater()
    {
        // A zero Water share skips water entirely, including the block type pass at the end.
        float percentWater = GameConf.instance.terrainFreqs["Water"];
        if (percentWater == 0) {
            return;
        }

        List<Vector2> allStartPoints = context.playerManager.getStartPositions();

        List<Tile> startPoints = new List<Tile>();
        List<Tile> blockedPoints = new List<Tile>();

        foreach (Vector2 startPoint in allStartPoints)
        {
            Tile tile = getTileAtPos((int)startPoint.x, (int)startPoint.y).GetComponent<TileBehaviour>().tile;
            startPoints.Add(tile);
            // Tiles within four steps of each start point never become water.
            blockedPoints.AddRange(getPointsNear(tile, 4));
        }

        int area = context.MapHeight * context.MapWidth;

        Tile centreStartPoint = getTileAtPos(context.MapWidth / 2, context.MapHeight / 2).GetComponent<TileBehaviour>().tile;
        // The protected centre radius grows with area: 2000 sectors give 2000 / 200 + 2 = 12.
        int centreBlockSize = area / 200 + 2;
        List<Tile> centreBlockPoints = getCentreBlock(centreStartPoint, centreBlockSize);
        // Add centre block to blocked points to prevent the
        // water modifying it
        blockedPoints.AddRange(centreBlockPoints);

        // With 2000 sectors and a Water frequency of 2, waterLimit is 2000 * (2 * 10 / 100) = 400
        // and waterDepth is 2000 * 0.01 = 20.
        int waterLimit = (int)(area * (percentWater * 10 / 100));
        int waterDepth = (int)((float)area * 0.01);

        Logging.Log("water size: " + waterLimit);

        while (true)
        {
            // Impassable tiles are counted fresh each pass, and the loop stops once the count is
            // within 2 * waterDepth of the limit: with the numbers above, at 360.
            int waterSoFar = board.Where(c => !c.Value.Passable).Count();
            Logging.Log("Water tile count: " + waterSoFar);
            if ((waterSoFar + waterDepth * 2) >= waterLimit)
            {
                break;
            }
            // Stop when no tile the picks below can reach is free and unblocked any more.
            if (!board.Values.Any(t => t.moveCost == null && !blockedPoints.Contains(t) && t.X + t.Y / 2 < context.MapWidth - 1 && t.Y < context.MapHeight - 1))
            {
                // The X + Y / 2 and Y limits are the offset column and row bounds of the random
                // picks below, so without this check the loop would never end once only tiles in
                // the last column or row remain free.
                break;
            }

            // Picks by offset position, so the last column and row are never picked.
            int rand_idx_x = UnityEngine.Random.Range(0, context.MapWidth - 1);
            int rand_idx_y = UnityEngine.Random.Range(0, context.MapHeight - 1);
            GameObject tile_GO = tiles[rand_idx_x, rand_idx_y];
            Tile tile = tile_GO.GetComponent<TileBehaviour>().tile;
            // if it id has moveCost it is used already
            // and can be ignored
            if (tile.moveCost != null || blockedPoints.Contains(tile))
            {
                continue;
            }

            // A picked tile seeds a water body that spreads up to waterDepth - 1 steps and skips
            // the protected tiles.
            setTerrainOnSector(tile_GO, "Water");
            Logging.Log("water depth: " + waterDepth);

            tileNeighbours(tile, "Water", waterDepth, blockedPoints);
        }

        // Iterate through the start points and center
        // to check there is a path from each of the
        // start points to the centre
        // and create one if there is not
        foreach (Tile startPoint in startPoints)
        {
            Logging.Log("Getting path to centre for startTile: " + startPoint);
            // First look for a route over passable tiles only.
            Path<Tile> pathToCentre = PathFinder.FindPath(
                                          startPoint,
                                          centreStartPoint,
                                          null,
                                          null,
                                          false, // impassable
                                          false // use cache
                                      );
            if (pathToCentre == null)
            {
                Logging.Log("No path between start point " + startPoint + " and centre tile " + centreStartPoint + "; creating one");
                // Failing that, find a route that may cross impassable tiles, then open each
                // impassable tile on it.
                Path<Tile> clearedThroughPath = PathFinder.FindPath(
                                                  startPoint,
                                                  centreStartPoint,
                                                  null,
                                                  null,
                                                  true, // impassable
                                                  false // use cache
                                              );
                foreach (Tile tile in clearedThroughPath)
                {
                    if (!tile.Passable)
                    {
                        tile.Passable = true;
                        // Clearing moveCost leaves the tile unset, so the fill pass in
                        // generateTiles later gives it random terrain.
                        tile.moveCost = null;
                        foreach (Tile n in tile.AllNeighbours)
                        {
                            // Each impassable neighbour of an opened tile is also opened on a roll
                            // of 60 or less, 60 of the 99 values Range(1, 100) returns, which
                            // widens the channel.
                            if (!n.Passable && UnityEngine.Random.Range(1, 100) <= 60)
                            {
                                n.Passable = true;
                                n.moveCost = null;
                            }
                        }
                    }
                }
            }
        }

        Logging.Log("Done checking start points");

        // Block types are decided after the channels are cut, so every start point counts as
        // connected to the centre.
        setTileBlockTypes(centreStartPoint);
    }

    private List<Tile> getCentreBlock(Tile centreTile, int centreSize)
    {
        List<Tile> blockPoints = getPointsNear(centreTile, centreSize);
        // No need to create a blob
        if (centreSize <= 3)
        {
            return blockPoints;
        }

        // Calculate the blob points
        // where we want to sometimes go beyond
        // the expected limit
        int blobSize = centreSize - 1;
        List<Tile> blobPoints = new List<Tile>();

        foreach (Tile blockPoint in blockPoints)
        {
            if (blockPoint.distanceTo(centreTile) == blobSize)
            {
                List<Tile> extraPoints = getPointsNear(blockPoint, 1);
                foreach (Tile extraPoint in extraPoints)
                {
                    if (UnityEngine.Random.Range(1, 100) <= 20)
                    {
                        blobPoints.Add(extraPoint);
                    }
                }
            }
        }

        // Removal waits until the scan is done, so the list being iterated is not changed; a tile
        // picked twice is simply removed once.
        foreach (Tile blobPoint in blobPoints)
        {
            blockPoints.Remove(blobPoint);
        }

        return blockPoints;
    }

    public void setTileBlockTypes(Tile centreTile)
    {
        foreach (Tile tile in board.Values)
        {
            // Tiles already labelled by an earlier flood fill are skipped, so only one path search
            // runs per connected region.
            if (tile.blockType != Tile.TileBlockType.None)
            {
                continue;
            }

            if (!tile.Passable)
            {
                tile.blockType = Tile.TileBlockType.Water;
                continue;
            }

            // A passable tile with no passable route to the centre starts an Island region;
            // otherwise its region is Mainland.
            Tile.TileBlockType fillWith = Tile.TileBlockType.Mainland;
            // Check if tile is connected to centre
            Path<Tile> pathToCentre = PathFinder.FindPath(
                                          tile,
                                          centreTile,
                                          null,
                                          null,
                                          false, // impassable
                                          false // use cache
                                      );
            if (pathToCentre == null)
            {
                fillWith = Tile.TileBlockType.Island;
            }

            floodFillTileBlock(tile, fillWith);
        }
    }


    private void setShoreTiles()
    {
        foreach (var tile_GO in tiles)
        {
            var sector = tile_GO.GetComponent<TileBehaviour>();
            // A water tile becomes Shore when it touches a tile that is neither Water nor Shore
            // and not on an island; since Shore neighbours no longer count, the shore stays one
            // tile deep, and water touching only island land stays Water.
            if (sector.terrain == "Water")
            {
                foreach (var n in sector.tile.AllNeighbours)
                {
                    var n_GO = getTileFromMovementTile(n);
                    if (n_GO.GetComponent<TileBehaviour>().terrain != "Water" && n_GO.GetComponent<TileBehaviour>().terrain != "Shore" && n.blockType != Tile.TileBlockType.Island)
                    {
                        setTerrainOnSector(tile_GO, "Shore");
                        break;
                    }
                }
            }
        }
    }

    private void floodFillTileBlock(Tile startTile, Tile.TileBlockType blockType)
    {
        startTile.blockType = blockType;
        // Tiles are taken from the list in order, and already labelled ones are skipped, which
        // ends the fill even though neighbours are queued repeatedly.
        var explored = startTile.AllNeighbours.ToList();
        while (explored.Count > 0)
        {
            var n = explored.Shift();
            if (n.blockType == Tile.TileBlockType.None)
            {
                // Impassable tiles are marked Water and not expanded, so the fill stays within one
                // connected land region.
                if (!n.Passable)
                {
                    n.blockType = Tile.TileBlockType.Water;
                    continue;
                }
                n.blockType = blockType;
                explored.AddRange(n.AllNeighbours.ToList());
            }
        }
    }

    public List<Tile> getPointsNear(Tile startTile, int distance)
    {
        var ret = new List<Tile>();
        // Walks every cube offset with x + y + z = 0 within distance, including the start tile
        // itself: distance 1 gives up to 7 tiles, distance 4 up to 61.
        Vector3 center = startTile.coordsAsCube();
        for (int x = -distance; x <= distance; x++)
        {
            for (int y = Math.Max(-distance, -x - distance);
                    y <= Math.Min(distance, -x + distance);
                    y++)
            {
                int z = -x - y;
                Vector3 cubeCoords = center + new Vector3(x, y, z);
                Tile neighbourOnMap;
                try
                {
                    // Board keys use the cube x and z components; positions off the map throw
                    // KeyNotFoundException and are skipped, so tiles near an edge return fewer
                    // points.
                    neighbourOnMap = board[new Point((int)cubeCoords.x, (int)cubeCoords.z)];
                }
                catch (KeyNotFoundException)
                {
                    continue;
                }
                ret.Add(neighbourOnMap);
            }
        }
        return ret;
    }

    // Partial Generate Map using TerrainType
    //
    // Set MoveCost
    // Set sprite
    // Set Terrain
    public void setTerrainOnSector(GameObject sector, string terrainType)
    {
        // Terrain name, move cost, passability and sprite are all set from the terrain type
        // together, so a tile's data matches its look.
        sector.GetComponent<TileBehaviour>().terrain = terrainType;
        sector.GetComponent<TileBehaviour>().tile.moveCost = TerrainManager.getTerrainData(terrainType).moveCost;
        sector.GetComponent<TileBehaviour>().tile.Passable = TerrainManager.getTerrainData(terrainType).passable;

        sector.GetComponent<SpriteRenderer>().sprite = TerrainManager.selectSprite(terrainType);
    }

    // 1. Finds tiles neighbours to a specified distance
    // 2. Sets neighbours to given terrain
    private void tileNeighbours(Tile startPoint, string terrainType, int depth, List<Tile> blocked = null)
    {
        // Depth is reduced first, so a depth of 20 spreads to tiles at most 19 steps from the
        // start.
        depth--;
        // Spreading starts from the start tile's neighbours; the caller sets the start tile
        // itself.
        List<Tile> exploring = startPoint.AllNeighbours.ToList();
        GameObject baseTile = getTileFromMovementTile(startPoint);
        while (true)
        {
            if (exploring.Count == 0)
            {
                break;
            }
            Tile tile = exploring.Shift();
            // The first tile found beyond depth ends the whole spread, not just that tile.
            if (tile.distanceTo(startPoint) > depth)
            {
                var go = getTileFromMovementTile(tile);
                Logging.Log(go.name + " is " + tile.distanceTo(startPoint) + " away from " + baseTile.name);
                break;
            }
            // Tile has already been set, no need to do it again
            // or recurse from it
            if (tile.moveCost != null)
            {
                continue;
            }

            if (blocked != null && blocked.Contains(tile))
            {
                continue;
            }

            // Only tiles that took the terrain pass the spread on, and Distinct drops tiles queued
            // twice.
            if (randomlySetTileOnSector(tile, terrainType))
            {
                exploring.AddRange(tile.AllNeighbours.ToList());
                exploring = exploring.Distinct().ToList();
            }
        }
    }

    // Sometimes randomly sets tile
    private bool randomlySetTileOnSector(Tile tile, string terrainType)
    {
        GameObject tile_GO = getTileFromMovementTile(tile);
        // Impassable terrain is placed on a roll of 1 to 99 that is 60 or less. Passable terrain
        // uses its own frequency against the frequency total: a frequency of 30 with a total of
        // 100 succeeds on 30 of 99 rolls.
        int chanceCap = 100;
        float chance = 60;

        if (TerrainManager.getTerrainData(terrainType).passable)
        {
            chanceCap = TerrainManager.terrainFreqTotal;
            chance = TerrainManager.terrainFreqs[terrainType];
        }

        int roll = UnityEngine.Random.Range(1, chanceCap);
        if (roll <= chance)
        {
            setTerrainOnSector(tile_GO, terrainType);
            return true;
        }

        return false;
    }

    public Vector3 calcWorldCoord(Vector2 gridPos)
    {
        float offsetX = 0;
        // Odd rows are shifted half a tile to the right, which gives the staggered hex layout.
        if (gridPos.y % 2 != 0)
        {
            offsetX = tileWidth / 2;
        }

        // With tileWidth 1 on a 50-column map, initPos.x is -24.5, so column 3 on row 1 lands at
        // -24.5 + 0.5 + 3 = -21.
        float x = initPos.x + offsetX + gridPos.x * (tileWidth);
        // Rows go down from initPos and sit 0.72 of a tile height apart, closer than a full tile.
        float y = initPos.y - (gridPos.y * tileHeight) * 0.72f;

        return new Vector3(x, y, 0);
    }

    private void calcInitPos()
    {

        // Centres the columns on x = 0: with 50 columns of width 1, column 0 sits at -24.5 and
        // column 49 at 24.5 on even rows.
        initPos = new Vector3(-tileWidth * context.MapWidth / 2f + tileWidth / 2, 0, context.MapHeight / 2f * tileHeight - tileHeight / 2);
    }

    public GameObject getTileAtPos(int x, int y)
    {
        // Takes offset column and row, not an axial location.
        return tiles[x, y];
    }

    public GameObject getTileFromMovementTile(Tile movementTile)
    {
        // Throws KeyNotFoundException for a Tile that has no entry.
        return mvTileCache[movementTile];
    }

    public void checkForUnitDeselect()
    {
        // Mouse button 1 is the right button; clearing destTile and redrawing removes any path
        // markers on screen.
        if (Input.GetMouseButtonUp(1) && context.unitManager.unitToMove != null)
        {
            context.unitManager.clearUnitSelection();
            destTile = null;
            generateAndShowPath();
        }
    }

    public Dictionary<string, int> getMapDimensions()
    {
        Dictionary<string, int> dims = new Dictionary<string, int>();
        // Each value is a highest index, one less than a map size.
        dims["x"] = context.MapHeight - 1;
        dims["y"] = context.MapWidth - 1;

        return dims;
    }

    public Dictionary<string, Vector2> getMapCorners()
    {
        Dictionary<string, Vector2> pos = new Dictionary<string, Vector2>();
        // Positions of the first and last sector objects in the tiles array.
        pos["top left"] = tiles[0, 0].transform.position;
        pos["bottom right"] = tiles[context.MapWidth - 1, context.MapHeight - 1].transform.position;

        return pos;
    }

    private void DrawPath(IEnumerable<Tile> path)
    {
        if (this.path == null)
        {
            this.path = new List<GameObject>();
        }
        // Earlier markers are destroyed before drawing, so passing an empty list only clears the
        // path.
        this.path.ForEach(p => UnityEngine.Object.Destroy(p));
        this.path.Clear();

        foreach (Tile tile in path)
        {
            // The moving unit's own tile gets no marker.
            if (context.unitManager.unitToMove.getTile() == tile)
            {
                continue;
            }

            GameObject go;

            TileBehaviour t = getTileFromMovementTile(tile).GetComponent<TileBehaviour>();

            // Tiles the current player cannot see get a warning marker instead of the normal line.
            if (t.isSightedByCurrentPlayer())
            {
                go = GameObject.Instantiate(linePF);
            }
            else
            {
                go = GameObject.Instantiate(AssetManager.instance.warningLinePF);
            }
            // Axial back to offset: Tile(4, 3) gives column 4 + 1 = 5, row 3.
            var gridPos = new Vector2(tile.X + tile.Y / 2, tile.Y);
            go.transform.position = calcWorldCoord(gridPos);

            this.path.Add(go);
            go.transform.parent = lines.transform;
        }
    }

    public void generateAndShowPath()
    {
        if (context.unitManager.unitToMove == null)
        {
            DrawPath(new List<Tile>());
            return;
        }
        if (destTile == null)
        {
            DrawPath(new List<Tile>());
            return;
        }

        Tile origin = context.unitManager.unitToMove.getTile();
        Player player = context.playerManager.getCurrentPlayer();

        // The hidden list is passed on so that pathing and cost use the same one; it is null when
        // the map is revealed or the player is AI.
        List<Tile> hiddenTiles = getHiddenTiles(player);

        Path<Tile> path = generatePathForPlayer(
                              origin,
                              destTile,
                              player,
                              false, // cache
                              true, // Allow movement through impassable
                              null, // blocked
                              hiddenTiles
                          );

        int pathCost = 0;
        if (path != null)
        {
            pathCost = Tile.moveCostOfPath(path, hiddenTiles);
        }

        // No markers are shown when there is no route, when its cost exceeds the unit's remaining
        // moves, or when the path reports it cannot be moved to.
        if (path == null || pathCost > context.unitManager.unitToMove.movesRemaining() || !path.canMoveTo)
        {
            DrawPath(new List<Tile>());
            return;
        }
        DrawPath(path);
    }

    public void selectTile(TileBehaviour tile)
    {
        // The marker is reparented to the tile; clearTileSelection only hides its sprite and
        // leaves that parent in place.
        selectionGO.GetComponent<Transform>().parent = tile.gameObject.transform;
        selectionGO.GetComponent<Transform>().position = tile.tile.getWorldCoord();
        selectionGO.GetComponent<SpriteRenderer>().enabled = true;
    }

    public void clearTileSelection()
    {
        selectionGO.GetComponent<SpriteRenderer>().enabled = false;
    }

    public List<Tile> getHiddenTiles(Player player)
    {
        // Null, not an empty list, means nothing is hidden: revealed maps, no player and AI
        // players.
        if (GameConf.instance.mapRevealed || player == null || player.isAI())
        {
            return null;
        }
        return getTileList().Where(t => !t.isVisible(player)).Select(t => t.tile).ToList();
    }
    public List<Point> getHiddenTilePoints(Player player)
    {
        // Unlike getHiddenTiles there is no revealed-map or AI check, and the result holds offset
        // column and row points for displayGrid.
        List<TileBehaviour> hiddenSectors = getTileList().Where(t => !t.isVisible(player)).ToList();
        List<Point> hiddenList = new List<Point>();

        foreach (var tb in hiddenSectors)
        {
            hiddenList.Add(new Point((int)tb.coord.x, (int)tb.coord.y));
        }

        return hiddenList;
    }

    public Path<Tile> generatePathForPlayer(
        Tile startTile,
        Tile destTile,
        Player player,
        bool useCache = false,
        bool includeImpassableIfHidden = false,
        List<Tile> blockedTiles = null,
        List<Tile> hiddenTiles = null
    )
    {
        // A null list is computed from the player, so passing an empty list is the only way to
        // path with no blocked tiles.
        if (blockedTiles == null)
        {
            blockedTiles = getBlockedTiles(player);
        }

        if (hiddenTiles == null)
        {
            hiddenTiles = getHiddenTiles(player);
        }

        // Impassable tiles can be crossed only where they are hidden, and only when requested.
        PathFinder.ImpassableOptions opts = includeImpassableIfHidden ?
                                            PathFinder.ImpassableOptions.AllowOnlyHidden : PathFinder.ImpassableOptions.None;

        return PathFinder.FindPath2(
        startTile,
        destTile,
        blockedTiles, // blocked
        hiddenTiles, // hidden
        opts, // impassable
        useCache // use cache
    );
    }

    // Ring tile cost algorithm
    //
    // - initialise list of allowed movements as origin neighbours
    // - maintain checkTile from origin
    // - for each neighbour
    //   - if its in allowed
    //     - skip
    //   - find the path from origin to neighbour
    //   - if no path
    //     - skip
    //   - if move cost of path <= max moves
    //     - add it to allowed
    //     - recurse using neighbour as checkTile
    public List<Tile> getMovesAllowed(Tile origin, int maxMoves, Player player = null, bool useCache = false)
    {
        List<Tile> allowed = new List<Tile>();

        // Fills allowed by a recursive search; each tile is tested with a path from the origin
        // itself, not from the tile it was reached from.
        calcMovesAllowed(origin, origin, maxMoves, player, allowed, useCache);
        return allowed;
    }

    // blocked is for things (except terrain) that
    // are totally blocked for pathing
    public List<Tile> getBlockedTiles(Player player)
    {
        // Starts from all units not owned by the player, then drops allies unless they stand on
        // destTile.
        var enemyUnits = context.unitManager.getUnitsNotOwnedByPlayer(player);
        enemyUnits.RemoveAll(u => player.isAllyOf(u.owner) && !(u.getTile() == destTile));

        var blocked = new List<Tile>();
        foreach (var unit in enemyUnits)
        {
            var unitTile = unit.getLocation();
            // Destination tile being enemy is fine
            // we can attack
            if (player.isEnemyOf(unit.owner) && unitTile.GetComponent<TileBehaviour>().tile == destTile)
            {
                continue;
            }

            // An ally on destTile reaches this line and is blocked; only an enemy on destTile was
            // let through above.
            blocked.Add(unitTile.GetComponent<TileBehaviour>().tile);
        }

        // All allied towns block, and enemy towns block unless they sit on the destTile field,
        // which is read here rather than any path's own destination.
        blocked.AddRange(context.townManager.getAlliedTowns(player).Select(t => t.getTile()));

        var enemyTowns = context.townManager.getEnemyTowns(player).Where(t => t.getTile() != destTile).Select(t => t.getTile()).ToList();
        blocked.AddRange(enemyTowns);
        return blocked;
    }

    private void calcMovesAllowed(Tile origin, Tile checkTile, int maxMoves, Player player, List<Tile> allowed, bool useCache)
    {
        // Blocked and hidden lists are rebuilt on each recursive call; without a player the search
        // uses plain passable pathing.
        List<Tile> blocked = null;
        List<Tile> hidden = null;
        if (player != null)
        {
            blocked = getBlockedTiles(player);
            hidden = getHiddenTiles(player);
        }

        foreach (Tile neighbour in checkTile.Neighbours)
        {
            if (allowed.Contains(neighbour))
            {
                continue;
            }

            Path<Tile> path;
            if (player == null)
            {
                path = PathFinder.FindPath(origin, neighbour, null, null, false, useCache);
            }
            else
            {
                path = generatePathForPlayer(origin, neighbour, player, useCache, false, blocked, hidden);
            }

            if (path == null)
            {
                continue;
            }

            // Cost covers the whole route from origin, so with maxMoves 3 a neighbour reached at
            // cost 4 is left out and not expanded.
            int cost = Tile.moveCostOfPath(path, hidden);

            if (cost <= maxMoves)
            {
                allowed.Add(neighbour);
                // Recursing from each newly allowed tile searches outward, and the allowed check
                // above stops revisits.
                calcMovesAllowed(origin, neighbour, maxMoves, player, allowed, useCache);
            }
        }
    }

    public Dictionary<Point, string> getTileLocData()
    {
        // Keys are offset column and row, the form genMapFromTileLocs reads back.
        var tileLocs = new Dictionary<Point, string>();
        foreach (GameObject sector in tiles)
        {
            Vector2 coord = sector.GetComponent<TileBehaviour>().coord;
            Point point = new Point {
                X = (int)coord.x,
                Y = (int)coord.y
            };
            tileLocs[point] = sector.GetComponent<TileBehaviour>().terrain;
        }

        return tileLocs;
    }

    public IEnumerator genMapFromTileLocs(Dictionary<Point, string> tileLocs)
    {
        // Sector creation takes up to 80 percent of loading progress here; no terrain generation
        // runs, and each sector's saved terrain name is applied directly.
        yield return GameManager.instance.StartCoroutine(createGridImpl(0.8f));

        for (int x = 0; x < tiles.GetLength(0); x++)
        {
            for (int y = 0; y < tiles.GetLength(1); y++)
            {
                GameObject tile = tiles[x, y];
                Vector2 coord = tile.GetComponent<TileBehaviour>().coord;
                Point point = new Point {
                    X = (int)coord.x,
                    Y = (int)coord.y
                };

                // A position missing from tileLocs throws KeyNotFoundException.
                setTerrainOnSector(tile, tileLocs[point]);
            }
        }
    }

    public void showHideFogOverlays()
    {
        // With fog of war off, overlays are left as they are.
        if (!GameConf.instance.fogOfWar)
        {
            return;
        }

        foreach (var t in getTileList())
        {
            // An overlay is shown on each tile the current player does not sight.
            t.showHideOverlay(!t.isSightedByCurrentPlayer());
        }
    }
}
