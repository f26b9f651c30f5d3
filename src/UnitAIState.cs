/*
 * Per-unit AI bookkeeping. Orders accumulate in orderStack, and the first order added after a
 * clear becomes currentOrder and currentTarget. getNextOrder walks the stack with a cursor that
 * only clearOrders resets. Per-turn flags decide whether the unit may move or be merged onto.
 * Movement queries are forwarded to the unit from its current tile, and getMovesAllowed caches its
 * result until an order is added or the orders are cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UnitAIState
{
    public enum Order
    {
        None,
        DefendTown,
        Attack,
        ReinforceTown,
        Merge,
        MoveTo
    }

    /// <summary>
    /// A unit whose current order is listed here reports false from isAvailable; only None and
    /// Attack leave it available.
    /// </summary>
    private static List<Order> unavailableOrders = new List<Order>()
    {
        Order.DefendTown,
        Order.Merge,
        Order.ReinforceTown,
        Order.MoveTo
    };

    public List<UnitOrder> orderStack { get; private set; }
    public Order currentOrder { get; private set; }
    public GameObject currentTarget { get; private set; }

    public bool doneMovingThisTurn; //Units can merge even if they've done moving that turn
    public bool ordersExecutedThisTurn;

    private Dictionary<Tile, int> moveCostToCache;
    private List<Tile> movesAllowedCache;
    private int orderPos;
    private UnitBehaviour unit;

    public UnitAIState(UnitBehaviour unit)
    {
        this.unit = unit;
        orderStack = new List<UnitOrder>();
        moveCostToCache = new Dictionary<Tile, int>();
        movesAllowedCache = new List<Tile>();
        currentOrder = Order.None;
    }

    /// <summary>
    /// Later orders are only queued and do not change currentOrder or currentTarget; every add
    /// clears the moves-allowed cache.
    /// </summary>
    public void addOrder(Order order, GameObject target, Dictionary<GameObject, double> targetScores = null)
    {
        if (orderStack.Count == 0)
        {
            currentOrder = order;
            currentTarget = target;
        }

        orderStack.Add(new UnitOrder(order, target, targetScores));
        movesAllowedCache.Clear();
    }

    public UnitOrder getCurrentOrder()
    {
        // First throws on an empty stack, so this needs at least one order.
        return orderStack.First();
    }

    public UnitOrder getNextOrder()
    {
        // Returns null once the cursor passes the last order, e.g. after 2 calls on a 2-order
        // stack, until clearOrders resets it.
        if (orderPos > orderStack.Count  - 1)
            return null;

        var ret = orderStack[orderPos];
        orderPos++;
        return ret;
    }

    public void clearOrders()
    {
        orderStack.Clear();
        currentOrder = Order.None;
        currentTarget = null;
        orderPos = 0;
        doneMovingThisTurn = false;
        ordersExecutedThisTurn = false;
        moveCostToCache.Clear();
        movesAllowedCache.Clear();
    }

    public bool availableToMove()
    {
        // Defending or reinforcing units never move, whatever moves they have left.
        if (currentOrder == Order.DefendTown || currentOrder == Order.ReinforceTown || doneMovingThisTurn)
            return false;

        return unit.movesRemaining() >= 1;
    }

    public bool canMergeOnto()
    {
        // A town defender can always be merged onto; any other unit only after its orders ran this
        // turn.
        if (currentOrder == Order.DefendTown)
            return true;

        return ordersExecutedThisTurn;
    }

    public List<GameObject> allTargets()
    {
        return orderStack.Select(o => o.target).ToList();
    }

    public bool isAvailable()
    {
        return !unavailableOrders.Contains(currentOrder);
    }

    public void handleMerge(UnitAIState removedUnitState)
    {
        // If the absorbed unit was defending, this unit drops its own orders and defends that
        // target; otherwise nothing changes.
        if (removedUnitState.currentOrder == Order.DefendTown)
        {
            clearOrders();
            addOrder(Order.DefendTown, removedUnitState.currentTarget);
        }
    }

    public Path<Tile> pathTo(Tile target)
    {
        return unit.pathTo(target, unit.getTile());
    }

    public int moveCostTo(Tile target)
    {
        return unit.moveCostTo(target, unit.getTile());
    }

    public bool canReach(Tile target)
    {
        var path = pathTo(target);
        if (path == null)
            return false;

        // Reachable only if a path exists and its cost fits the remaining moves, e.g. cost 3 with
        // 2 moves left gives false.
        var pathCost = Tile.moveCostOfPath(path);
        return pathCost <= unit.movesRemaining();
    }


    public List<Tile> getMovesAllowed()
    {
        // The cached list is reused only when it has more than one tile; with zero or one tile it
        // is recomputed on every call.
        if (movesAllowedCache.Count > 1)
            return movesAllowedCache;

        movesAllowedCache = unit.getMovesAllowed(unit.getTile());
        return movesAllowedCache;
    }
}
