using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A player of the game. Alliances are one-sided: a player treats another as an ally once it has
/// added it, and the alliance is bilateral only when both have added each other.
/// </summary>
public class Player
{
    protected Context context;

    public string name;
    public int number;
    public Color color;
    public string colorName;
    // Prefab the player's units are made from.
    public GameObject unitPF;
    // Grid coordinates of the start town.
    public Vector2 startPoint;
    public bool startPointSet;
    public TownBehaviour startTown;
    public List<Player> allies = new List<Player>();
    private int unitsNamed;

    public Player(Context context)
    {
        this.context = context;
    }

    public TileBehaviour startTile
    {
        get { return context.gridManager.getTileAtPos((int)startPoint.x, (int)startPoint.y).GetComponent<TileBehaviour>(); }
    }

    public virtual bool isAI()
    {
        return false;
    }

    /// <summary>
    /// The name in the player's colour, as rich text.
    /// </summary>
    public string colouredName()
    {
        return string.Format("<color=#{0:X2}{1:X2}{2:X2}>{3}</color>",
                             (int)Math.Round(color.r * 255), (int)Math.Round(color.g * 255), (int)Math.Round(color.b * 255), name);
    }

    public void addAlly(Player player)
    {
        if (!allies.Contains(player))
        {
            allies.Add(player);
        }
    }

    public void removeAlly(Player player)
    {
        allies.Remove(player);
    }

    public bool isAllyOf(Player player)
    {
        return allies.Contains(player);
    }

    public bool isEnemyOf(Player player)
    {
        return player != this && !isAllyOf(player);
    }

    public bool hasBilateralAlliance(Player player)
    {
        return isAllyOf(player) && player.isAllyOf(this);
    }

    public int totalTroopStrength()
    {
        return context.unitManager.getUnitsForPlayer(this).Sum(u => u.unitInfo.totalUnitStr());
    }

    public int totalEnemyTroopStrength()
    {
        return context.unitManager.getEnemyUnits(this).Sum(u => u.unitInfo.totalUnitStr());
    }

    /// <summary>
    /// Numbers on from the highest army number given or held by the player's units, so names
    /// stay unique after a load.
    /// </summary>
    public string getNextUnitName()
    {
        foreach (UnitBehaviour unit in context.unitManager.getUnitsForPlayer(this))
        {
            if (int.TryParse(unit.unitInfo.name.Replace("Army ", ""), out int number))
            {
                unitsNamed = Math.Max(unitsNamed, number);
            }
        }
        unitsNamed++;
        return "Army " + unitsNamed;
    }

    public override string ToString()
    {
        return name;
    }
}
