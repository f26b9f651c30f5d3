using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The troop types and the strength each troop is worth.
/// </summary>
public static class UnitTypes
{
    public class UnitType
    {
        public int value;
    }

    public static Dictionary<string, UnitType> types = new Dictionary<string, UnitType>() {
        { "Infantry", new UnitType { value = 1 } },
        { "Archers", new UnitType { value = 2 } },
        { "Cavalry", new UnitType { value = 3 } },
    };

    public static List<string> getTypes()
    {
        return types.Keys.ToList();
    }
}
