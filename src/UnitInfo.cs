using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A unit's troops and state, kept apart from its GameObject so it can be saved.
/// </summary>
[Serializable]
public class UnitInfo
{
    // Troop type -> number of troops.
    public Dictionary<string, int> unitNumbers = new Dictionary<string, int>();
    public string name;
    public int movedThisTurn;
    public int ownerNum;
    public bool facingRight = true;

    /// <summary>
    /// Each troop counts its type's value, e.g. 30 Cavalry are worth 90.
    /// </summary>
    public int totalUnitStr()
    {
        return unitNumbers.Sum(n => n.Value * UnitTypes.types[n.Key].value);
    }

    /// <summary>
    /// The type with the most troops; on a tie, the one listed first.
    /// </summary>
    public string getMainTroopType()
    {
        return unitNumbers.OrderByDescending(n => n.Value).First().Key;
    }

    public int getTroopSize(string type)
    {
        return unitNumbers.ContainsKey(type) ? unitNumbers[type] : 0;
    }
}
