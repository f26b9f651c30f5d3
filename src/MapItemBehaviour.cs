/*
 * Base behaviour for items placed on map tiles. The item's location is a tile GameObject, and most
 * queries read that tile's TileBehaviour, so they need location set first. It also tracks
 * fog-of-war sighting. revealSectors shows and marks as sighted every tile within sightRange of
 * the item, clears sighting on tiles it sighted before that are now out of range, and refreshes
 * the fog overlays. unSightAllSectors clears every sighting this item holds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapItemBehaviour : MonoBehaviour {

    protected GameObject location;
    public Player owner { get; protected set; }
    public Context context;

    public void setLocation(GameObject newLoc)
    {
    }

    public GameObject getLocation()
    {
        return location;
    }

    public Vector2 getMapCoord()
    {
        return getLocation().GetComponent<TileBehaviour>().coord;
    }

    public Tile getTile()
    {
        return location.GetComponent<TileBehaviour>().tile;
    }

    public void centreCamera()
    {
        location.GetComponent<TileBehaviour>().centreCamera();
    }


    public bool isVisible(Player player)
    {
        return location.GetComponent<TileBehaviour>().isVisible(player);
    }

    public UnitBehaviour getUnit()
    {
        GameObject unit = getLocation().GetComponent<TileBehaviour>().getUnit();
        if (unit != null)
        {
            return unit.GetComponent<UnitBehaviour>();
        }
        return null;
    }

    /// <summary>
    /// Collects map items parented under the location tile's transform, including this one if it is
    /// parented there.
    /// </summary>
    protected List<GameObject> itemsAtLocation()
    {
        List<GameObject> ret = new List<GameObject>();

        foreach (Transform child in location.GetComponent<Transform>())
        {
            if (child.gameObject.GetComponent<MapItemBehaviour>() != null)
                ret.Add(child.gameObject);
        }

        return ret;
    }


    /// <summary>
    /// Default sight radius passed to getPointsNear; subclasses may override it.
    /// </summary>
    protected virtual int sightRange() { return 3; }


    public void revealSectors(Tile curTile = null)
    {
	    // Passing a tile reveals around that tile instead of the item's current one.
	    if (curTile == null)
            curTile = getTile();
	    
	    // An item with no owner reveals and unsights nothing.
	    if (owner == null)
            return;
	    
	    List<Tile> resultTiles = context.gridManager.getPointsNear(curTile, sightRange());
	    
	    // Snapshot taken before the loop, so it holds the tiles sighted by this item before this
	    // call.
	    var visibleTiles = context.gridManager.getTileList().Where(t => t.isSightedBy(this)).ToList();

	    foreach (var nextTile in resultTiles)
        {
            GameObject cur = context.gridManager.getTileFromMovementTile(nextTile);
            // Tiles with no matching GameObject are skipped.
            if (cur == null)
                continue;
            cur.GetComponent<TileBehaviour>().show(owner);
            cur.GetComponent<TileBehaviour>().setSighted(this, true);
        }

        foreach (var tile in visibleTiles)
        {
            // For example, after moving one tile east, the western edge of the old range is not in
            // resultTiles and loses this item's sighting.
            if (!resultTiles.Contains(tile.tile))
            {
                tile.setSighted(this, false);
            }
        }

        context.gridManager.showHideFogOverlays();
    }

    protected void unSightAllSectors()
    {
        foreach (var tile in context.gridManager.getTileList())
        {
            // Only entries that exist and are true are cleared.
            if (tile.currentlySighted.ContainsKey(this) && tile.currentlySighted[this])
            {
                tile.setSighted(this, false);
            }
        }
    }
}
