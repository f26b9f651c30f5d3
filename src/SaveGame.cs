using System;
using System.Collections.Generic;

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
}
