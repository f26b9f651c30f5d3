/*
 * Places towns on the map and runs their per-turn upkeep. generateTowns first puts a town on each
 * player's start point and collects passable non-island tiles. It may add fair towns for each
 * player, then fills the remaining count on random tiles. Each town's neighbourhood is removed
 * from the allowed list so towns keep apart. Every town passes through the createTown overloads,
 * which set the tile's cost, passability and sprite, name the town and add it to the towns list.
 * Recruitment, ownership queries and save data all read that list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TownManager
{
    /// <summary>
    /// Radius handed to getPointsNear around start and random towns; tiles within it leave the
    /// allowed list. It is also the offset added to the base town count.
    /// </summary>
    const int townMinDistanceBetween = 3;

    private GameObject townPF;
    private Context context;

    public TownManager(Context context)
    {
        this.townPF = AssetManager.instance.townPF;
        this.context = context;

        this.towns = new List<GameObject>();
    }


    /// <summary>
    /// Every town created, in creation order, with start towns first; the turn and save code read
    /// towns only from here.
    /// </summary>
    public List<GameObject> towns { get; private set; }

    public IEnumerator generateTowns()
    {
        Dictionary<string, int> mapDims = this.context.gridManager.getMapDimensions();

        List<GameObject> startTowns = this.generateStartTowns();

        List<Tile> allowedTiles = new List<Tile>();


        for (int x = 0; x < mapDims["x"]; x++)
        {
            for (int y = 0; y < mapDims["y"]; y++)
            {
                GameObject tileGO = this.context.gridManager.getTileAtPos(x, y);

                Tile tile = tileGO.GetComponent<TileBehaviour>().tile;

                if (!tile.Passable)
                {
                    continue;
                }

                if (tile.blockType == Tile.TileBlockType.Island)
                {
                    continue;
                }

                allowedTiles.Add(tile);
            }
        }

        // One town per 20 allowed tiles, shifted by 3 minus a random 0–5 (Range excludes 6), so by
        // -2 to +3. For example, 400 tiles gives 20, then 18 to 23. The map-size floor of one town
        // per 25 cells replaces any lower result.
        int townCountBase = allowedTiles.Count / 20;

        townCountBase = townCountBase + (townMinDistanceBetween - UnityEngine.Random.Range(0, 6));

        int minTownsByMapSize = (this.context.MapWidth * this.context.MapHeight) / 25;

        Logging.Log("Min town count: " + minTownsByMapSize);

        if (townCountBase < minTownsByMapSize)
        {
            townCountBase = minTownsByMapSize;
        }

        Logging.Log("Base town count: " + townCountBase);

        foreach (GameObject townGO in startTowns)
        {

            // Start tiles are counted in allowedTiles (createTown made them passable), so their
            // surroundings must be removed before any further town is placed.
            this.removeTownSectorsFromAllowedList(allowedTiles, townGO.GetComponent<TownBehaviour>().getTile(), townMinDistanceBetween);
        }

        if (GameConf.instance.fairTownGeneration)
        {
            yield return GameManager.instance.StartCoroutine(this.generateFairTowns(allowedTiles));
        }

        this.context.uiManager.setLoadingPercentage(0.99f);

        yield return null;

        Logging.Log("Start/fair towns count: " + this.towns.Count);

        // The target already includes start and fair towns, so those are subtracted. If they meet
        // it, 2 to 4 more towns are still added (Range excludes 5).
        townCountBase = townCountBase - this.towns.Count;

        //add final extra towns
        if (townCountBase <= 0)
        {

            townCountBase = UnityEngine.Random.Range(2, 5);
        }

        Logging.Log("Remaining Town count: " + townCountBase);

        // Shuffled once, then the head is taken each time. Removing the new town's surroundings
        // also removes the head itself, so the next pass picks a fresh tile.
        allowedTiles.Shuffle();

        for (int i = 0; i < townCountBase; i++)
        {
            if (allowedTiles.Count == 0)
            {
                Logging.Log("Ran out of allowed tiles for town generation!");
                break;
            }

            Tile townTile = allowedTiles[0];

            this.createTown(townTile);

            this.removeTownSectorsFromAllowedList(allowedTiles, townTile, townMinDistanceBetween);
        }

        Logging.Log("Generated " + this.towns.Count().ToString() + " towns");

        yield break;
    }

    /// <summary>
    /// Drops the town tile and every tile getPointsNear returns for the distance; tiles already
    /// absent are skipped silently by Remove.
    /// </summary>
    private void removeTownSectorsFromAllowedList(List<Tile> allowedTiles, Tile townTile, int distance)
    {
        allowedTiles.Remove(townTile);

        List<Tile> pointsNear = this.context.gridManager.getPointsNear(
                townTile,
                distance
            );

        foreach (Tile t in pointsNear)
        {
            allowedTiles.Remove(t);
        }
    }

    /// <summary>
    /// Start towns get a fixed population of 50000 rather than a random one. Each is owned by its
    /// player and stored as that player's startTown.
    /// </summary>
    public List<GameObject> generateStartTowns()
    {
        List<GameObject> startTowns = new List<GameObject>();

        foreach (Player p in context.playerManager.players)
        {
            GameObject startTown = this.createTown(p.startPoint, 50000);

            startTown.GetComponent<TownBehaviour>().setOwner(p);

            p.startTown = startTown.GetComponent<TownBehaviour>();

            startTowns.Add(startTown);
        }

        return startTowns;
    }

    public void revealSectorsForStartTowns()
    {
        foreach (Player p in this.context.playerManager.players)
        {
            p.startTown.revealSectors();
        }
    }

    /// <summary>
    /// Gives each player in turn up to Config.fairTownCount towns near their start tile. A player's
    /// candidates exclude blocked tiles and any tile within the fair-town turn range of another
    /// player's start, so fair towns land on their owner's side. The first town is drawn from tiles
    /// within 5 turns of the start; later ones take the first shuffled tile in the turn range. Each
    /// placement yields a frame so the loading bar can move within its 0.8–0.99 band.
    /// </summary>
    private IEnumerator generateFairTowns(List<Tile> allowedTiles)
    {
        float loadingOffset = 0.8f;
        float loadingAmount = 0.19f;

        int totalTowns = Config.fairTownCount * context.playerManager.playerCount;

        foreach (Player p in context.playerManager.players)
        {
            List<Tile> pAllowedTiles = allowedTiles.FindAll(t => !t.isBlocked());

            foreach (Player o in context.playerManager.players)
            {
                if (p == o)
                {
                    continue;
                }

                // Tiles where o's own later fair towns may go are left to o.
                List<Tile> oAllowedTiles = this.getAllowedTilesForFairTown(o.startTile.tile, Config.fairTownTurnMinFrom, Config.fairTownTurnMaxFrom, allowedTiles) ?? new List<Tile>();
                pAllowedTiles.RemoveAll(t => oAllowedTiles.Contains(t));
            }

            Tile pAllowedTile = null;

            for (int i = 1; i <= Config.fairTownCount; i++)
            {
                if (pAllowedTiles.Count == 0)
                {
                    Logging.Log("no more allowed tiles for " + p.name);
                    break;
                }

                if (i == 1)
                {
                    List<Tile> filteredTilesFromStart = this.getAllowedTilesForFairTown(p.startTile.tile, 0, 5, allowedTiles);

                    pAllowedTile = filteredTilesFromStart[UnityEngine.Random.Range(0, filteredTilesFromStart.Count - 1)];
                }
                else
                {
                    List<Tile> allowedNextSpot = this.getAllowedTilesForFairTown(
                        p.startTile.tile, Config.fairTownTurnMinFrom, Config.fairTownTurnMaxFrom, pAllowedTiles);

                    if (allowedNextSpot == null)
                    {
                        Logging.Log("Can't find a spot for town " + i.ToString(), "debug");

                        continue;
                    }

                    pAllowedTile = allowedNextSpot[0];
                }

                this.createTown(pAllowedTile);

                // Counts placements to drive the bar. For example, with fairTownCount 3 and 2
                // players, totalTowns is 6; if getIndexOf returns 2, town 1 gives 1 + 3 = 4, so
                // the bar reads 0.8 + 4/6 × 0.19 ≈ 0.927.
                int timesGeneratedForCurrentPlayer = (i) + ((totalTowns / context.playerManager.playerCount) * (context.playerManager.getIndexOf(p) - 1));

                float loadingPercent = loadingOffset + (((float)timesGeneratedForCurrentPlayer / totalTowns) * loadingAmount);

                this.context.uiManager.setLoadingPercentage(loadingPercent);

                // These overwrite the move cost of 1 that createTown just set.
                pAllowedTile.moveCost = 10;
                pAllowedTile.blockType = Tile.TileBlockType.Town;

                this.removeTownSectorsFromAllowedList(allowedTiles, pAllowedTile, Config.fairTownMinDistance);
                // Keeps the player's candidate set in step with the shared list after the removal
                // above.
                pAllowedTiles.RemoveAll(t => !allowedTiles.Contains(t));

                yield return null;
            }
        }
    }

    /// <summary>
    /// Widens the reach by one turn (10 move points) until some allowed tile is reachable, up to
    /// turn 5. Tiles reachable within the minimum turns are then dropped. Returns null rather than
    /// an empty list.
    /// </summary>
    private List<Tile> getAllowedTilesForFairTown(Tile originTownTile, int minTurnsFromOrigin, int targetTurnsFromOrigin, List<Tile> allowedTiles)
    {
        List<Tile> filteredTiles = new List<Tile>();

        // The loop starts at the given target, so a target of 5 runs it once. A target above 5
        // skips it entirely, leaving the list empty and the method returning null.
        for (; targetTurnsFromOrigin <= 5; targetTurnsFromOrigin++)
        {
            filteredTiles = this.context.gridManager.getMovesAllowed(originTownTile, targetTurnsFromOrigin * UnitBehaviour.maxMove, null, true);
            filteredTiles.RemoveAll(t => !allowedTiles.Contains(t));

            if (filteredTiles.Count >= 1)
            {
                break;
            }
        }

        // The inner ring is removed only after widening, so a widened area whose allowed tiles all
        // lie inside the minimum still comes back as null.
        if (minTurnsFromOrigin > 0)
        {
            List<Tile> tilesNotAllowed = this.context.gridManager.getMovesAllowed(originTownTile, minTurnsFromOrigin * UnitBehaviour.maxMove, null, true);

            filteredTiles.RemoveAll(t => tilesNotAllowed.Contains(t));
        }

        filteredTiles.Shuffle();

        if (filteredTiles.Count == 0)
        {
            return null;
        }

        return filteredTiles;
    }

    public GameObject createTown(Vector2 pos, int population = 0)
    {
        GameObject tileGo = this.context.gridManager.getTileAtPos((int)pos.x, (int)pos.y);
        return this.createTown(tileGo, population);
    }

    public GameObject createTown(Tile townTile, int population = 0)
    {
        GameObject tileGO = context.gridManager.getTileFromMovementTile(townTile);
        return this.createTown(tileGO, population);
    }

    /// <summary>
    /// A population of 0 means none was given, so a random 10,000–99,000 in steps of 1000 is drawn
    /// (Range excludes 100). Every town made here gets a new name from the "towns" generator,
    /// unique among town names.
    /// </summary>
    public GameObject createTown(GameObject tileGO, int population = 0)
    {
        if (population == 0)
        {
            population = UnityEngine.Random.Range(10, 100) * 1000;
        }

        TownInfo info = new TownInfo();
        info.population = population;
        info.name = this.context.nameGenManager.generateName("towns");

        return this.createTown(tileGO, info);
    }

    /// <summary>
    /// All other overloads end here. It instantiates the prefab, parents it under the tile and
    /// forces the tile passable with move cost 1. It then sets the info and sprite and reveals
    /// sectors before recording the town in towns.
    /// </summary>
    public GameObject createTown(GameObject tileGO, TownInfo info)
    {
        GameObject newTown = UnityEngine.Object.Instantiate(townPF);

        //turn tile into field so town is always visible
        tileGO.GetComponent<SpriteRenderer>().sprite = TerrainManager.selectSprite("Fields");

        newTown.transform.position = tileGO.GetComponent<TileBehaviour>().tile.getWorldCoord();
        newTown.GetComponent<TownBehaviour>().setLocation(tileGO);
        newTown.GetComponent<TownBehaviour>().context = this.context;
        newTown.GetComponent<Transform>().parent = tileGO.transform;
        newTown.GetComponent<TownBehaviour>().getTile().moveCost = 1;
        newTown.GetComponent<TownBehaviour>().getTile().Passable = true;


        newTown.GetComponent<TownBehaviour>().townInfo = info;
        newTown.GetComponent<TownBehaviour>().setSprite();
        newTown.GetComponent<TownBehaviour>().revealSectors();

        this.towns.Add(newTown);

        return newTown;
    }

    /// <summary>
    /// Rebuilds towns from saved data keyed by grid position. It uses the stored info as is instead
    /// of drawing a new name and population, and resolves an owner number, when present, to its
    /// player.
    /// </summary>
    public void generateFromInfo(Dictionary<Point, TownInfo> info)
    {
        foreach (KeyValuePair<Point, TownInfo> town in info)
        {
            GameObject tileGO = this.context.gridManager.tiles[town.Key.X, town.Key.Y];

            GameObject newTown = this.createTown(tileGO, town.Value);

            if (town.Value.ownerNum != null)
            {
                TownBehaviour townBehaviour = newTown.GetComponent<TownBehaviour>();

                townBehaviour.setOwner(this.context.playerManager.getPlayerByNumber((int)town.Value.ownerNum));
            }
        }
    }

    /// <summary>
    /// Each turn, every town's held count rises and its recruit type may advance. It then recruits
    /// with a chance of 100 when its owner has fewer than 3 units, otherwise 75. With the debug
    /// flag off, nothing changes at all.
    /// </summary>
    public void doRecruitment()
    {
        if (!this.context.DEBUG_doRecruitment)
        {
            Logging.Log("-------------- DEBUG: recruitment disabled ---------------");
            return;
        }

        foreach (GameObject townGO in this.towns)
        {
            TownBehaviour townBehaviour = townGO.GetComponent<TownBehaviour>();

            TownInfo townInfo = townBehaviour.townInfo;

            townInfo.heldFor++;

            this.checkForRecruitmentChange(townBehaviour);

            int recruitChance;

            if (context.unitManager.getUnitsForPlayer(townBehaviour.owner).Count < 3)
            {
                recruitChance = 100;
            }
            else
            {
                recruitChance = 75;
            }

            townBehaviour.doRecruitment(recruitChance);
        }
    }

    public void centreOnStartTown()
    {
        Player currentPlayer = context.playerManager.getCurrentPlayer();

        currentPlayer.startTown.centreCamera();
    }

    public void selectTown(TownBehaviour town)
    {
        context.uiManager.getPanel("TownPanel").GetComponent<TownPanelState>().setTown(town);

        context.uiManager.show("TownPanel");
    }

    public void deselectTown()
    {
        context.uiManager.hide("TownPanel");
    }

    /// <summary>
    /// Recruitment only advances, Infantry to Archers to Cavalry, by at most one step per call.
    /// After heldFor passes 5, an Infantry town switches on a roll of 35 or less out of 1–99 (Range
    /// excludes 100). Past 10, an Archers town has the same chance to move to Cavalry. Cavalry is
    /// final, and any other value is left alone.
    /// </summary>
    public void checkForRecruitmentChange(TownBehaviour town)
    {
        if (town.townInfo.recruiting == "Cavalry")
        {
            return;
        }

        if (town.townInfo.heldFor > 5 &&
            town.townInfo.recruiting == "Infantry"
            )
        {
            if (UnityEngine.Random.Range(1, 100) <= 35)
            {
                town.selectUnitTypeToRecruit("Archers");

                context.uiManager.addMessage(
                    town.townInfo.name + " is now recruiting Archers",
                     MessageEntryType.Notify);
            }

            return;
        }


        if (town.townInfo.heldFor > 10 &&
            town.townInfo.recruiting == "Archers"
            )
        {
            if (UnityEngine.Random.Range(1, 100) <= 35)
            {
                town.selectUnitTypeToRecruit("Cavalry");

                context.uiManager.addMessage(
                    town.townInfo.name + " is now recruiting Cavalry",
                    MessageEntryType.Notify);
            }
        }
    }

    public List<GameObject> getTownsForPlayer(Player player)
    {
        List<GameObject> townsForPlayer = new List<GameObject>();

        foreach (GameObject townGO in this.towns)
        {
            if (townGO.GetComponent<TownBehaviour>().owner == player)
            {
                townsForPlayer.Add(townGO);
            }
        }

        return townsForPlayer;
    }

    public List<TownBehaviour> getAlliedTowns(Player player)
    {
        // Unowned towns appear in neither the allied nor the enemy list.
        return this.towns.Select(t => t.GetComponent<TownBehaviour>()).Where(t => t.owner != null && player.isAllyOf(t.owner)).ToList();
    }

    public List<TownBehaviour> getEnemyTowns(Player player)
    {
        return this.towns.Select(t => t.GetComponent<TownBehaviour>()).Where(t => t.owner != null && player.isEnemyOf(t.owner)).ToList();
    }

    /// <summary>
    /// Keys are map coordinates truncated to ints, the same shape generateFromInfo reads back when
    /// restoring towns.
    /// </summary>
    public Dictionary<Point, TownInfo> getTownInfoByLoc()
    {
        return this.towns.Select(townGO =>
        {
            TownBehaviour townBehaviour = townGO.GetComponent<TownBehaviour>();

            Vector2 townPos = townBehaviour.getMapCoord();

            Point tp = new Point();
            tp.X = (int)townPos.x;
            tp.Y = (int)townPos.y;

            return new KeyValuePair<Point, TownInfo>(tp, townBehaviour.townInfo);

        }).ToDictionary(f => f.Key, f => f.Value);
    }

}
