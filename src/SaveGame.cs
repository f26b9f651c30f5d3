using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

/// <summary>
/// A saved game, written and read with BinaryFormatter. Map, town and unit points are grid
/// coordinates.
/// </summary>
[Serializable]
public class SaveGame
{
    // Set once the save has been read back, so scene "1" knows to load it.
    public bool set;
    public int mapSize;
    public bool aiAlliance;
    public int aiPlayers;
    public bool mapRevealed;
    public bool fogOfWar;
    public GameConf.Tileset tileSet;
    public List<PlayerData> players;
    public Dictionary<Point, string> tileLocs;
    public Dictionary<Point, TownInfo> towns;
    public Dictionary<Point, List<UnitInfo>> unitLocs;
    // One unit per point, as older saves have it.
    public Dictionary<Point, UnitInfo> units;
    public int lastPlayerToMove;
    public int turn;
    // Tiles hidden from the player whose turn it was.
    public List<Point> hiddenTiles;
    public SerializableVector3 cameraPos;

    /// <summary>
    /// Binds only the types a SaveGame is made of (its own classes, primitives, strings, and the
    /// lists, dictionaries and comparers that hold them), so a save file can't make the formatter
    /// build any other type.
    /// </summary>
    public class TypeBinder : SerializationBinder
    {
        static readonly Type[] saveTypes = { typeof(SaveGame), typeof(PlayerData), typeof(PlayerData.ColorData), typeof(Point), typeof(TownInfo),
            typeof(UnitInfo), typeof(SerializableVector3), typeof(GameConf.Tileset), typeof(List<>), typeof(Dictionary<,>), typeof(KeyValuePair<,>), typeof(Nullable<>) };

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !allowed(type)) {
                throw new SerializationException("Not a save game type: " + typeName);
            }
            return type;
        }

        static bool allowed(Type type)
        {
            if (type.IsArray) {
                return allowed(type.GetElementType());
            }
            Type definition = type.IsGenericType ? type.GetGenericTypeDefinition() : type;
            bool comparer = definition.BaseType != null && definition.BaseType.IsGenericType && definition.BaseType.GetGenericTypeDefinition() == typeof(EqualityComparer<>);
            return type.IsPrimitive || type == typeof(string) || (saveTypes.Contains(definition) || comparer) && type.GetGenericArguments().All(allowed);
        }
    }
}
