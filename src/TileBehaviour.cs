using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TileBehaviour : MonoBehaviour {
    public Tile tile;
    public string terrain;
    public Vector2 coord;
    public GridManager gridManager;
    public Context context;

    // Keep track of which players can see this tile
    public Dictionary<Player, bool> visibility { get; private set; }

    public Dictionary<MapItemBehaviour, bool> currentlySighted { get; private set; }

    // Shenanigans to get around the script execution order *not* running GlobalManager
    // before TileBehaviours get instantiated.
    public void initVisibilityState() {
        // Must run before any show/hide or isVisible call, because those index visibility[player]
        // directly and would throw for a missing player or a null dictionary.
        this.visibility = new Dictionary<Player, bool>();
        // Initially, all tiles are visible to all players
        foreach (Player p in this.context.playerManager.players) {
            // Fog is applied later by hide(); until then every player in the manager's list sees
            // the tile.
            this.visibility[p] = true;
        }

        // Keyed by sighting item, holding true or false. An item removed with setSighted(item,
        // false) stays in the map as false rather than being deleted.
        this.currentlySighted = new Dictionary<MapItemBehaviour, bool>();
    }


    public void OnMouseEnter() {
        if (context.unitManager.unitToMove != null) {
            // Hover sets the path target only while a unit is selected, so the path preview
            // follows the pointer.
            this.gridManager.destTile = this.tile;
            this.gridManager.generateAndShowPath();
        }
    }

    public void OnMouseExit() {
        // Cleared even with no unit selected, so no stale target survives for the next click.
        this.gridManager.destTile = null;
        this.gridManager.generateAndShowPath();
    }


    public void OnMouseUp() {

        // Don't register clicks over UI
        if (
            EventSystem.current != null &&
            EventSystem.current.IsPointerOverGameObject()
        ) {
            return;
        }

        // Clicks are ignored while a move animates, during end of turn, or while a modal is open,
        // so selection cannot change mid-action.
        if (context.unitManager.unitMoving != null) {
            Logging.Log("No click; unit moving: " + context.unitManager.unitMoving);
            return;
        }

        if (context.endTurnInProgress) {
            Logging.Log("No click; end of turn in progress");
            return;
        }

        if (context.isModalDisplayed()) {
            Logging.Log("No click; modal displayed");
            return;
        }


        // left mouse click
        if (CustomInput.GetMouseButtonUp(0)) {
            this.doClick();
        }

        // right mouse click
        if (CustomInput.GetMouseButtonUp(1)) {
            this.gridManager.context.unitManager.clearUnitSelection();
        }
    }

    public void doClick() {
        // A selected unit plus a hovered destination means this click is a move order, not a new
        // selection.
        if (context.unitManager.unitToMove != null && this.gridManager.destTile != null) {
            this.handleUnitMove();
            return;
        }
        if (context.unitManager.unitToMove != null) {
            context.unitManager.clearUnitSelection();
        }

        // Tiles the current player cannot currently sight give nothing away; after clearing any
        // move selection the click stops here, and unit and town selection stay as they were.
        if (!this.isSightedByCurrentPlayer()) {
            return;
        }
        GameObject selectedUnit = this.getUnit();
        if (selectedUnit != null) {
            context.unitManager.selectUnit(selectedUnit);
        } else {
            context.unitManager.clearUnitSelection();
        }


        GameObject town = this.getTown();
        if (town != null) {
            context.townManager.selectTown(town.GetComponent<TownBehaviour>());
        } else {
            context.townManager.deselectTown();
        }

        // The tile stays highlighted only when something on it was selected.
        if (selectedUnit || town) {
            gridManager.selectTile(this);
        } else {
            gridManager.clearTileSelection();
        }

    }

    public bool hasTown() {
        // Only the first child holding a TownBehaviour counts; a tile is assumed to hold at most
        // one town.
        return getTown() == null ? false : true;
    }

    public GameObject getTown() {
        foreach (Transform t in this.GetComponent<Transform>()) {
            if (t.GetComponent<TownBehaviour>()) {
                return t.gameObject;
            }
        }
        return null;
    }

    public GameObject getEnemy(Player player) {
        foreach (Transform t in this.GetComponent<Transform>()) {
            if (t.GetComponent<UnitBehaviour>() && player.isEnemyOf(t.GetComponent<UnitBehaviour>().owner)) {
                return t.gameObject;
            }
        }
        return null;
    }

    public GameObject getPlayerUnit(Player player) {
        foreach (Transform t in this.GetComponent<Transform>()) {
            if (t.GetComponent<UnitBehaviour>() && t.GetComponent<UnitBehaviour>().owner == player) {
                return t.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first child unit in transform order, whoever owns it. With several units
    /// stacked, the others are not reachable through this call.
    /// </summary>
    public GameObject getUnit() {
        foreach (Transform t in this.GetComponent<Transform>()) {
            if (t.GetComponent<UnitBehaviour>()) {
                return t.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// With owner null every unit on the tile is returned; otherwise only that player's units. An
    /// empty tile gives an empty list, never null.
    /// </summary>
    public List<GameObject> getUnits(Player owner = null) {
        List<GameObject> result = new List<GameObject>();
        foreach (Transform t in this.GetComponent<Transform>()) {
            if (t.GetComponent<UnitBehaviour>()) {
                UnitBehaviour unitBehav = t.GetComponent<UnitBehaviour>();
                if (owner != null && unitBehav.owner != owner) {
                    continue;
                }
                result.Add(t.gameObject);
            }
        }
        return result;
    }

    public bool hasAlliedUnitOrTown(Player player) {
        // Only the first unit is checked, so an allied unit behind an enemy one in child order is
        // not found.
        UnitBehaviour unit = getUnit() != null ? getUnit().GetComponent<UnitBehaviour>() : null;
        TownBehaviour town = getTown() != null ? getTown().GetComponent<TownBehaviour>() : null;
        
        if (
            (unit != null && player.isAllyOf(unit.owner)) ||
            (town != null && player.isAllyOf(town.owner))
        ) {
            return true;
        }
        return false;
    }

    public void handleUnitMove() {
        if (context.unitManager.unitToMove == null || this.gridManager.destTile == null) {
            return;
        }

        Path<Tile> path = gridManager.generatePathForPlayer(
            context.unitManager.unitToMove.getTile(),
            this.gridManager.destTile,
            context.unitManager.unitToMove.owner,
            includeImpassableIfHidden: true);
        // The path follows the preview's rules (hidden impassable tiles allowed), and a null or
        // unreachable path ends the move silently.
        if (path == null || !path.canMoveTo) {
            return;
        }

        // Can't move there, don't proceed
        if (!context.unitManager.unitToMove.canMoveTo(path)) {
            return;
        }

        // Move unit insofar as the unit has movement left
        context.unitManager.unitToMove.StartMoving(path.GetAsList());

        // Selection is cleared before the path is redrawn, so the redraw shows no path.
        context.unitManager.clearUnitSelection();
        gridManager.generateAndShowPath();

        this.gridManager.destTile = null;
    }

    public bool isSelected() {
        bool retVal = false;
        foreach (Transform t in this.GetComponent<Transform>()) {
            if (t.gameObject.name == "Selection") {
                retVal = true;
                break;
            }
        }

        return retVal;
    }

    public GameObject getOverlay() {
        foreach (Transform t in this.GetComponent<Transform>()) {
            if (t.tag == "Tile Overlay") {
                return t.gameObject;
            }
        }
        return null;
    }


    public void showHideOverlay(bool newState) {
        this.getOverlay().SetActive(newState);
    }

    public void centreCamera() {
        Dictionary<string, int> dims = this.context.gridManager.getMapDimensions();
        // Centre the camera on this tile
        Vector3 newPos = this.GetComponent<Transform>().position;
        Logging.Log("Tile world pos: " + newPos);

        // Offsets in world units keep edge tiles from sitting at the screen edge. A tile at x == 0
        // shifts the camera 3 right; one at y == dims["y"] shifts it 2 - 1 = 1 up.
        int plusX = 3;
        int plusY = 2;

        if (this.coord.x == 0) {
            newPos.x += plusX;
        }
        if (this.coord.y == 0) {
            newPos.y -= plusY;
        }
        if (this.coord.x == dims["x"]) {
            newPos.x -= plusX;
        }

        if (this.coord.y == dims["y"]) {
            // Accounting for the discrepancy between hexagon height
            // and the distance between them
            newPos.y += plusY - 1;
        }
        Logging.Log("Moving camera to: " + newPos);

        this.context.uiManager.moveCameraTo(newPos);
    }


    public void hide(Player player) {
        this.showHide(player, false);
    }

    public void show(Player player) {
        this.showHide(player, true);
    }


    public bool isVisible(Player player) {
        // A revealed map overrides per-player visibility for every tile.
        return GameConf.instance.mapRevealed ? true : visibility[player];
    }
    private bool isVisibleToCurrentPlayer() {
        return isVisible(context.playerManager.getCurrentPlayer());
    }


    private void showHide(Player player, bool newState) {
        if (GameConf.instance.mapRevealed) {
            // With the map revealed, visibility is left untouched, so turning the reveal off later
            // restores the earlier state.
            return;
        }
        // Stored for every player so their view is right when their turn comes; only the current
        // player's sprites change now.
        visibility[player] = newState;

        // Other players won't need to have their view updated.
        // But the tile will still need to be tracked.
        if (player != context.playerManager.getCurrentPlayer()) {
            return;
        }

        // Current player's stuff updated
        this.GetComponent<SpriteRenderer>().enabled = newState;
        this.getOverlay().GetComponent<SpriteRenderer>().enabled = newState;
        if (this.hasTown()) {
            this.getTown().GetComponent<SpriteRenderer>().enabled = newState;
        }

    }

    // When a sighting MapItem is added or removed, we want to update
    // what other players can see.
    public void setSighted(MapItemBehaviour sightingItem, bool newState) {
        if (!GameConf.instance.fogOfWar) {
            // Do nothing as everyone can see
            return;
        }
        Player sightingItemOwner = sightingItem.owner;

        // Other players' sightings are only recorded; their sprites are refreshed elsewhere.
        if (sightingItemOwner != context.playerManager.getCurrentPlayer()) {
            // Other player's state updated - we don't need to do anything now, but
            // we want to keep track of the state of things anyway.
            this.currentlySighted[sightingItem] = newState;
            return;
        }

        // Current player's stuff updated
        bool priorOverallCurrentlySighted = this.isCurrentlySighted(sightingItemOwner);
        this.currentlySighted[sightingItem] = newState;

        // Sighting overall state has changed, update visibility of map items on the tile
        // Town just changes the sprite
        bool overallCurrentlySighted = this.isCurrentlySighted(sightingItemOwner);
        if (priorOverallCurrentlySighted != overallCurrentlySighted) {
            // Unit sprite updated
            foreach (GameObject unit in this.getUnits()) {
                unit.GetComponent<UnitBehaviour>().showHide(newState);
            }

            if (overallCurrentlySighted) {
                // Only update the town if this tile was jus *newly* sighted
                GameObject town = this.getTown();
                if (town != null) {
                    town.GetComponent<TownBehaviour>().setSprite();
                }
            }
        }
    }

    public bool isSightedBy(MapItemBehaviour mapItem) {
        if (this.currentlySighted.ContainsKey(mapItem)) {
            return this.currentlySighted[mapItem];
        }
        return false;
    }

    public bool isCurrentlySighted(Player player) {
        // Without fog, being sighted reduces to plain visibility.
        if (!GameConf.instance.fogOfWar) {
            return this.isVisible(player);
        }

        // Can only see a tile when it is visible to you
        if (!this.isVisible(player)) {
            return false;
        }

        // Any one true entry from this player's items is enough.
        foreach (KeyValuePair<MapItemBehaviour, bool> kvp in this.currentlySighted) {
            if (
              kvp.Key.owner == player &&
              kvp.Value == true
            ) {
                return true;
            }
        }
        return false;
    }

    public bool isSightedByCurrentPlayer() {
        return this.isCurrentlySighted(context.playerManager.getCurrentPlayer());
    }


}
