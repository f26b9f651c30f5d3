/*
 * Holds one AI order and its target object. The targetScore argument is accepted but not stored. A
 * target with a TileBehaviour is read as a tile directly; any other target is read through its
 * MapItemBehaviour's location. A null target yields a null tile or the coordinate (0, 0).
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitOrder
{
    public UnitAIState.Order order;
    public GameObject target;
    
    public UnitOrder(UnitAIState.Order order, GameObject target, Dictionary<GameObject, double> targetScore)
    {
        this.order = order;
        this.target = target;
    }

    public Tile getTargetTile()
    {

        if (target == null)
            return null;

        Tile ret;
        // The check relies on Unity's implicit bool conversion of a component; a target with
        // neither component would fail in the else branch.
        if (target.GetComponent<TileBehaviour>())
            ret = target.GetComponent<TileBehaviour>().tile;
        else
            ret = target.GetComponent<MapItemBehaviour>().getTile();

        return ret;
    }

    public Vector2 getTargetCoord()
    {
        // A null target gives (0, 0), the same value a target at coordinate (0, 0) would give.
        if (target == null)
            return new Vector2(0, 0);

        Vector2 ret;
        if (target.GetComponent<TileBehaviour>())
            ret = target.GetComponent<TileBehaviour>().coord;
        else
            ret = target.GetComponent<MapItemBehaviour>().getMapCoord();

        return ret;
    }
}
