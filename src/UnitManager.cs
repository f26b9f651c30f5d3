/*
 * Owns the list of live unit GameObjects and handles their creation, merging, splitting,
 * selection, removal, end-of-game checks and save/load grouping. Every unit is built by the
 * private createNewUnitWithNumbers, which instantiates the owner's prefab, attaches a strength
 * label, applies visibility and gives AI owners an AI state; newUnit, splitUnit,
 * generateStartUnits and the load methods all route through it. Removal is two-step:
 * markForDestruction drops a unit from units at once and execDestroyUnits destroys the queued
 * GameObjects later. unitToMove holds the current player's selection from selectUnit until
 * clearUnitSelection.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UnitManager
{
    public List<GameObject> units { get; private set; }
    /// <summary>
    /// Set by selectUnit only for units of the current player; null means nothing is selected.
    /// </summary>
    public UnitBehaviour unitToMove { get; private set; }
    private Context context;
    /// <summary>
    /// Units already removed from units whose GameObjects still wait for execDestroyUnits.
    /// </summary>
    private List<GameObject> unitsToDestroy;
    public GameObject unitMoving;
    /// <summary>
    /// Anchor for selectNextUnit's cycling; cleared there once the unit is no longer among the
    /// current player's units.
    /// </summary>
    private UnitBehaviour lastUnitSelected;

    public UnitManager(Context context)
    {
        this.context = context;
        units = new List<GameObject>();
        unitsToDestroy = new List<GameObject>();
    }

    /// <summary>
    /// Adds fresh troops of one type on a tile: when the owner already has a unit there the
    /// strength is added to it, otherwise a new named unit is made.
    /// </summary>
    public GameObject newUnit(GameObject pos, Player owner, string type)
    {
        GameObject existingUnit = pos.GetComponent<TileBehaviour>().getPlayerUnit(owner);
        int str = RNG.randomRange(10, 20);
        // add some strength if town on this tile
        GameObject town = pos.GetComponent<TileBehaviour>().getTown();
        if (town)
        {
            // Integer division: a town of 4000 adds 2, one under 1500 adds nothing.
            str += town.GetComponent<TownBehaviour>().townInfo.population / 1500;
        }
        if (existingUnit)
        {
            Logging.Log("Using existing unit");
            UnitInfo info = existingUnit.GetComponent<UnitBehaviour>().unitInfo;
            if (info.unitNumbers.ContainsKey(type))
            {
                info.unitNumbers[type] = info.unitNumbers[type] + str;
            }
            else
            {
                info.unitNumbers[type] = str;
            }
            existingUnit.GetComponent<UnitBehaviour>().updateUnitDisplay();
            return existingUnit;
        } else
        {
            Dictionary<string, int> numbers = new Dictionary<string, int>() { { type, str } };
            return createNewUnitWithNumbers(pos, owner, numbers);
        }
        
    }

    /// <summary>
    /// The numbers dictionary becomes the new unit's unitNumbers as is, not a copy, and the owner
    /// supplies the next unit name.
    /// </summary>
    public GameObject createNewUnitWithNumbers(GameObject pos, Player owner, Dictionary<string, int> numbers)
    {
        UnitInfo info = new UnitInfo()
        {
            unitNumbers = numbers,
            name = owner.getNextUnitName()
        };
        return createNewUnitWithNumbers(pos, owner, info);
    }
   
    /// <summary>
    /// Shared builder behind every unit creation; the unit is registered in units before its label,
    /// visibility and AI state are set up.
    /// </summary>
    private GameObject createNewUnitWithNumbers(GameObject pos, Player owner, UnitInfo unitInfo)
    {
        GameObject newUnit = GameObject.Instantiate(owner.unitPF);
        newUnit.SetActive(true);
        UnitBehaviour unitBehaviour = newUnit.GetComponent<UnitBehaviour>();
        unitBehaviour.context = context;
        unitBehaviour.setLocation(pos);
        unitBehaviour.unitInfo = unitInfo;
        unitBehaviour.setOwner(owner);

        //add unit to unit list
        units.Add(newUnit);

        if (pos.GetComponent<TileBehaviour>().coord.x > context.MapHeight / 2)
        {
            unitBehaviour.flip();
        }

        // Add unit str text gameobject to unit and fiddle with its pos/other properties
        GameObject unitStrTxt = GameObject.Instantiate(AssetManager.instance.unitTextPF);
        unitStrTxt.GetComponent<Transform>().SetParent(newUnit.transform);
        unitStrTxt.GetComponent<Transform>().position = newUnit.transform.position;
        unitStrTxt.GetComponent<Transform>().localPosition = new Vector3(0f, -0.05f, 0f);
        // The label takes the unit's sorting layer and sits 20 orders above it so it draws over
        // the sprite.
        unitStrTxt.GetComponent<Renderer>().sortingLayerID = newUnit.GetComponent<Renderer>().sortingLayerID;
        unitStrTxt.GetComponent<Renderer>().sortingOrder = newUnit.GetComponent<Renderer>().sortingOrder + 20;
        unitStrTxt.GetComponent<TextMesh>().color = owner.color;        

        // Only units of other players on tiles the current player cannot see start hidden.
        if (owner != context.playerManager.getCurrentPlayer() && !pos.GetComponent<TileBehaviour>().isSightedByCurrentPlayer())
        {
            // would require looping through all the units on a tile to see if any belong to human player and if they are nearby but seems unlikely
            Logging.Log("Unit not sighted by current player");
            unitBehaviour.hide();
        }
        if (!GameConf.instance.mapRevealed || GameConf.instance.fogOfWar)
        {
            unitBehaviour.revealSectors(unitBehaviour.getTile());
        }

        unitBehaviour.unitStrTxt = unitStrTxt;
        unitBehaviour.updateUnitDisplay();

        // Only AI owners get a UnitAIState; human units keep aiState null, which mergeUnits
        // checks.
        if (owner.isAI())
        {
            unitBehaviour.aiState = new UnitAIState(unitBehaviour);
        }

        return newUnit;
    }

    /// <summary>
    /// Also clears each unit's bounced flag so it starts the turn unset.
    /// </summary>
    public void refreshMovement() // Let all units move again at the start of a new turn
    {
        foreach (GameObject unit in units)
        {
            unit.GetComponent<UnitBehaviour>().refreshMovement();
            unit.GetComponent<UnitBehaviour>().bounced = false;
        }
    }


    /// <summary>
    /// Each player gets one unit of strength 50 of its start town's recruiting type, placed on the
    /// start town's tile.
    /// </summary>
    public void generateStartUnits()
    {
        List<Player> players = context.playerManager.players;

        foreach (Player player in players)
        {
            TownBehaviour startTown = player.startTown;
            Dictionary<string, int> numbers = new Dictionary<string, int>() { { startTown.townInfo.recruiting, 50 } }; 
            // NB start towns only allowed to build infantry
            createNewUnitWithNumbers(startTown.getLocation(), player, numbers);
        }
    }

    /// <summary>
    /// Folds unit2 into unit1: for each type from UnitTypes.getTypes the counts add, e.g. {inf:10}
    /// and {inf:5, cav:3} give {inf:15, cav:3}; types outside that list are not carried over. unit1
    /// keeps the smaller of the two move allowances, and unit2 is only marked for destruction.
    /// </summary>
    public void mergeUnits(GameObject unit1, GameObject unit2)
    {
        UnitInfo info1 = unit1.GetComponent<UnitBehaviour>().unitInfo;
        UnitInfo info2 = unit2.GetComponent<UnitBehaviour>().unitInfo;
        foreach (string type in UnitTypes.getTypes())
        {
            //if info1 doesn't have numbers for this type,
            //and info2 doesn't have any of this type either then skip this type
            if (!info2.unitNumbers.ContainsKey(type))
            {
                continue;
            }
            //otherwise, if info1 doesn't have a number for this type
            //but info2 does, just use this number
            else if (!info1.unitNumbers.ContainsKey(type))
            {
                info1.unitNumbers[type] = info2.unitNumbers[type];
            }
            //otherwise both units include this unit type, 
            //add numbers together
            else
            {
                info1.unitNumbers[type] += info2.unitNumbers[type];
            }
        }

        //Set movement to whatever's smaller
        //of unit1 and unit2

        int unit1Move = unit1.GetComponent<UnitBehaviour>().movesRemaining();
        int unit2Move = unit2.GetComponent<UnitBehaviour>().movesRemaining();
        if (unit1Move > unit2Move)
        {
            unit1.GetComponent<UnitBehaviour>().setMovesRemaining(unit2Move);
        }
        unit1.GetComponent<UnitBehaviour>().updateUnitDisplay();

        if (unit1.GetComponent<UnitBehaviour>().aiState != null)
        {
            unit1.GetComponent<UnitBehaviour>().aiState.handleMerge(unit2.GetComponent<UnitBehaviour>().aiState);
        }

        // unit2's GameObject stays in the scene until execDestroyUnits runs.
        markForDestruction(unit2.GetComponent<UnitBehaviour>());
    }

    /*
     * Used for AI units to merge extra units on a tile
     * A little hacky but should work
     */
    public void endOfTurnAutoMerge(Player player)
    {
        // The list is a snapshot, so merges removing units from units during the loop do not
        // disturb it. Each unit absorbs every other unit of the player on its tile.
        List<UnitBehaviour> allUnits = getUnitsForPlayer(player);

        foreach (UnitBehaviour unit in allUnits)
        {
            TileBehaviour loc = unit.getLocation().GetComponent<TileBehaviour>();
            List<UnitBehaviour> unitsAtLoc = loc.getUnits(player).Select(u => u.GetComponent<UnitBehaviour>()).ToList<UnitBehaviour>();
            if (unitsAtLoc.Count <= 1)
            {
                continue;
            }
            foreach (UnitBehaviour unitAtLoc in unitsAtLoc) {
                if (unit == unitAtLoc)
                {
                    continue;
                } else
                {
                    mergeUnits(unit.gameObject, unitAtLoc.gameObject);
                }
            }            
        }
    }


    /// <summary>
    /// Splits off a share of each type in proportion to the requested strength. If totalUnitStr
    /// returns 40 and 20 is asked, perc is 0.5 and {inf:30, cav:10} gives {inf:15, cav:5}.
    /// Math.Round uses banker's rounding, so 2.5 becomes 2.
    /// </summary>
    public void splitUnit(UnitBehaviour origUnit, int newUnitStrength)
    {
        Dictionary<string, int> newNumbers = new Dictionary<string, int>();
        if (newUnitStrength == 0)
        {
            return;
        }
        float perc = (float)newUnitStrength / origUnit.unitInfo.totalUnitStr();
        foreach (KeyValuePair<string, int> pair in origUnit.unitInfo.unitNumbers)
        {
            int numberForNewUnit = (int)System.Math.Round(pair.Value * perc, 0);
            // Guard against splitting 3/2 -> 1/4 or such ludicrous possibilities
            if (numberForNewUnit > pair.Value)
            {
                numberForNewUnit = pair.Value;
            }
            newNumbers[pair.Key] = numberForNewUnit;
        }
        splitUnit(origUnit, newNumbers);
    }

    /// <summary>
    /// Moves the given counts from origUnit into a new unit on the same tile. Each key must already
    /// exist in origUnit's unitNumbers or the subtraction throws; a total of zero or less does
    /// nothing.
    /// </summary>
    public void splitUnit(UnitBehaviour origUnit, Dictionary<string, int> newUnitNumbers)
    {
        int[] newNumbers = new int[newUnitNumbers.Count];
        newUnitNumbers.Values.CopyTo(newNumbers, 0);
        if (ArrayTools.sum(newNumbers) <= 0)
        {
            return;
        }
        // Remove stuff from the current unit (or whatever is left of it!)
        foreach (string type in newUnitNumbers.Keys)
        {
            origUnit.unitInfo.unitNumbers[type] -= newUnitNumbers[type];
        }
        // When nothing is left, origUnit takes the requested numbers itself and no unit is
        // created, so it ends up holding the same troops.
        if (origUnit.unitInfo.totalUnitStr() == 0)
        {
            // current unit has been depleted!
            // just assign new unit numbers to current unit, they won't need to be move
            origUnit.unitInfo.unitNumbers = newUnitNumbers;
            return;
        }
        // Create the new unit
        GameObject newUnit = createNewUnitWithNumbers(origUnit.getLocation(), origUnit.owner, newUnitNumbers);
        // The new unit shares movedThisTurn with its source, and selectUnit makes it the current
        // selection when the owner is the current player.
        newUnit.GetComponent<UnitBehaviour>().unitInfo.movedThisTurn = origUnit.unitInfo.movedThisTurn;
        selectUnit(newUnit);
        origUnit.updateUnitDisplay();
        newUnit.GetComponent<UnitBehaviour>().updateUnitDisplay();
        origUnit.unitStrTxt.GetComponent<Renderer>().enabled = false; // respect for FOW
    }

    //Even split
    public void doQuickSplit()
    {
        if (unitToMove == null || unitToMove.owner != context.playerManager.getCurrentPlayer())
        {
            return;
        }
        // Integer division: a total of 25 splits off 12. When a new unit is created, selectUnit
        // has made it unitToMove, so the panel shows it.
        splitUnit(unitToMove, unitToMove.unitInfo.totalUnitStr() / 2);
        context.uiManager.hide("SplitUnitPanel");
        context.uiManager.showUnitPanel(unitToMove);
    }


    public List<UnitBehaviour> getUnitsForPlayer(Player player)
    {
        List<UnitBehaviour> result = new List<UnitBehaviour>();
        foreach (GameObject unit in units)
        {
            UnitBehaviour unitBehaviour = unit.GetComponent<UnitBehaviour>();
            if (unitBehaviour.owner == player)
            {
                result.Add(unitBehaviour);
            }
        }
        return result;
    }

    public List<UnitBehaviour> getUnitsNotOwnedByPlayer(Player player)
    {
        List<UnitBehaviour> result = new List<UnitBehaviour>();
        foreach (GameObject unit in units)
        {
            UnitBehaviour unitBehaviour = unit.GetComponent<UnitBehaviour>();
            if (unitBehaviour.owner != player)
            {
                result.Add(unitBehaviour);
            }
        }
        return result;
    }

    /// <summary>
    /// Enemy status comes from player.isEnemyOf, unlike the two filters above, which compare owners
    /// directly.
    /// </summary>
    public List<UnitBehaviour> getEnemyUnits(Player player)
    {
        List<UnitBehaviour> result = new List<UnitBehaviour>();
        foreach (GameObject unit in units)
        {
            UnitBehaviour unitBehaviour = unit.GetComponent<UnitBehaviour>();
            if (player.isEnemyOf(unitBehaviour.owner))
            {
                result.Add(unitBehaviour);
            }
        }
        return result;
    }

    /// <summary>
    /// Removing from units right away keeps the unit out of every list query and the end-of-game
    /// count before its GameObject is destroyed.
    /// </summary>
    public void markForDestruction(UnitBehaviour unitToDestroy)
    {
        units.Remove(unitToDestroy.gameObject);
        unitsToDestroy.Add(unitToDestroy.gameObject);
        unitToDestroy.markForDestruction();
    }

    public void execDestroyUnits()
    {
        foreach (GameObject unit in unitsToDestroy)
        {
            GameObject.Destroy(unit);
        }
        // A new list replaces the queue so each unit is destroyed once.
        unitsToDestroy = new List<GameObject>();
    }

    /// <summary>
    /// For a current-player unit, becomes the selection and sets tile overlays: tiles it may reach
    /// that the current player can see get showHideOverlay(false), all others except its own get
    /// true. Then only the selected unit's label among its owner's units on that tile stays
    /// visible, and only if the tile is sighted.
    /// </summary>
    public void selectUnit(GameObject unit)
    {
        UnitBehaviour ub = unit.GetComponent<UnitBehaviour>();
        if (ub.owner == context.playerManager.getCurrentPlayer())
        {
            unitToMove = ub;
            List<Tile> movesAllowed = ub.getMovesAllowed(null, true);
            GameObject[,] tiles = context.gridManager.tiles;
            for (int i = 0; i < tiles.GetLength(0); i++)
            {
                for (int j = 0; j < tiles.GetLength(1); j++)
                {
                    GameObject tileGameObject = tiles[i, j];
                    if (tileGameObject == ub.getLocation())
                    {
                        continue;
                    }
                    TileBehaviour tileBehaviour = tileGameObject.GetComponent<TileBehaviour>();
                    if (movesAllowed.Contains(tileBehaviour.tile) && tileBehaviour.isSightedByCurrentPlayer())
                    {
                        tileBehaviour.showHideOverlay(false);
                    }
                    else
                    {
                        tileBehaviour.showHideOverlay(true);
                    }
                }
            }
            lastUnitSelected = unit.GetComponent<UnitBehaviour>();
        }

        // Show all the tile's unit str texts and hide the others
        List<GameObject> unitsOnTile = ub.getLocation().GetComponent<TileBehaviour>().getUnits(ub.owner);
        if (unitsOnTile.Count > 0)
        {
            foreach (GameObject unitOnTile in unitsOnTile)
            {
                unitOnTile.GetComponent<UnitBehaviour>().unitStrTxt.GetComponent<Renderer>().enabled = false;
            }
            // Respect the fog of war!
            if (ub.getLocation().GetComponent<TileBehaviour>().isSightedByCurrentPlayer())
            {
                ub.unitStrTxt.GetComponent<Renderer>().enabled = true;
            }
        }
        // AI can't handle unit panel - and they're responsible for all their own selections
        if (!context.endTurnInProgress)
        {
            context.uiManager.showUnitPanel(ub);
        }
    }

    // Used for the "Select Next Unit" button, to cycle through units
    public void selectNextUnit()
    {
        // Rotates the list until lastUnitSelected is passed, then takes the next unit that is not
        // done and can move, selecting it by clicking its tile. With A, B, C and A last selected,
        // B is tried, then C, then A again, so A comes back only if it alone can move. Units
        // passed over after the anchor are dropped, so the loop ends.
        Player player = context.playerManager.getCurrentPlayer();
        List<UnitBehaviour> currUnits = getUnitsForPlayer(player);
        // Clearing a stale anchor ensures the search below always reaches its start; with no
        // anchor the first eligible unit is taken.
        if (lastUnitSelected != null && !currUnits.Contains(lastUnitSelected))
        {
            lastUnitSelected = null;
        }
        bool found = false;
        if (lastUnitSelected == null)
        {
            found = true;
        }
        bool nextFound = false;
        while (currUnits.Count > 0)
        {
            UnitBehaviour unit = currUnits.Shift();
            if (!found)
            {
                if (unit.Equals(lastUnitSelected))
                {
                    found = true;
                }
                currUnits.Add(unit);
            }
            else
            {
                if (unit.doneMoving || !unit.canMove())
                {
                    continue;
                }
                clearUnitSelection();
                unit.getLocation().GetComponent<TileBehaviour>().doClick();
                unit.centreCamera();
                nextFound = true;
                break;
            }
        }
        if (!nextFound)
        {
            clearUnitSelection();
        }
    }

    /// <summary>
    /// Does nothing when no unit is selected; otherwise restores fog overlays, or hides every
    /// tagged overlay when fog of war is off.
    /// </summary>
    public void clearUnitSelection()
    {
        if (unitToMove)
        {
            if (GameConf.instance.fogOfWar)
            {
                context.gridManager.showHideFogOverlays();
            }
            else
            {
                GameObject[] overlays = GameObject.FindGameObjectsWithTag("Tile Overlay");
                foreach (GameObject overlay in overlays)
                {
                    overlay.SetActive(false);
                }
            }        
            context.uiManager.hideUnitPanel();
            unitToMove = null;
        }
    }

    /// <summary>
    /// A player is undefeated while it has at least one unit or town. The winner passed to endGame
    /// is always the first undefeated player in playerManager order.
    /// </summary>
    public void checkForEndOfGame()
    {
        List<Player> undefeatedPlayers = new List<Player>();
        foreach (Player player in context.playerManager.players)
        {
            if (getUnitsForPlayer(player).Count != 0 || context.townManager.getTownsForPlayer(player).Count != 0)
            {
                undefeatedPlayers.Add(player);
            }
        }
        // If there's only one player left OR there are no human players left, it's game over!
        if (undefeatedPlayers.Count == 1 || undefeatedPlayers.Count(p => !p.isAI()) == 0)
        {
            context.gameOver = true;
            context.uiManager.endGame(undefeatedPlayers[0]);
        }
        else
        {
            // Check if all players have "lost" to the first player left, i.e. they all have bilateral alliances with them and no units or towns remaining
            bool allPlayersAreAllied = true;
            // Every other undefeated player must have a bilateral alliance with that first player
            // for the game to end.
            foreach (Player player in undefeatedPlayers)
            {
                if (player == undefeatedPlayers[0])
                {
                    continue;
                }
                if (!player.hasBilateralAlliance(undefeatedPlayers[0]))
                {
                    allPlayersAreAllied = false;
                    break;
                }
            }
            if (allPlayersAreAllied)
            {
                context.gameOver = true;
                context.uiManager.endGame(undefeatedPlayers[0]);
            }   
        }
    }

    // For saving as serialized JSON; we record the list of units per tile
    public Dictionary<Point, List<UnitInfo>> getUnitInfoByLoc()
    {
        // Map coordinates are truncated to ints, and units on the same tile share one list.
        List<KeyValuePair<Point, UnitInfo>> infos = units.Select(unitGO => {
            UnitBehaviour unit = unitGO.GetComponent<UnitBehaviour>();
            Vector2 unitCoord = unit.getMapCoord();
            Point location = new Point { X = (int)unitCoord.x, Y = (int)unitCoord.y };
            return new KeyValuePair<Point, UnitInfo>(location, unit.unitInfo);
        }).ToList();
        Dictionary<Point, List<UnitInfo>> infosByPoint = new Dictionary<Point, List<UnitInfo>>();
        foreach (var pair in infos)
        {
            if (!infosByPoint.ContainsKey(pair.Key))
            {
                infosByPoint[pair.Key] = new List<UnitInfo>();
            }
            infosByPoint[pair.Key].Add(pair.Value);
        }
        return infosByPoint;
    }

    /// <summary>
    /// Wraps each single UnitInfo in a list per point and loads through the list overload.
    /// </summary>
    public void loadUnitsFromInfoData(Dictionary<Point, UnitInfo> infoData)
    {
        Dictionary<Point, List<UnitInfo>> infoDataPerCoords = new Dictionary<Point, List<UnitInfo>>();
        foreach (var pair in infoData)
        {
            if (!infoDataPerCoords.ContainsKey(pair.Key))
            {
                infoDataPerCoords[pair.Key] = new List<UnitInfo>();
            }
            infoDataPerCoords[pair.Key].Add(pair.Value);
        }
        loadUnitsFromInfoData(infoDataPerCoords);
    }


    public void loadUnitsFromInfoData(Dictionary<Point, List<UnitInfo>> infoData)
    {
        foreach (var keyValue in infoData)
        {
            Point coords = keyValue.Key;
            GameObject loc = context.gridManager.tiles[coords.X, coords.Y];
            foreach (UnitInfo unitInfo in keyValue.Value)
            {
                // Each saved UnitInfo is reused as is, so its name and other fields survive, and
                // an unknown ownerNum stops the load with a UnityException.
                Player player = context.playerManager.getPlayerByNumber(unitInfo.ownerNum);
                if (player == null)
                {
                    throw new UnityException("Couldn't find player number: " + unitInfo.ownerNum);
                }
                createNewUnitWithNumbers(loc, player, unitInfo);

            }
            
        }
    }

}
