using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The terrain types with their move costs, and the sprites and random choice of terrain for map
/// generation.
/// </summary>
public static class TerrainManager
{
    public class TerrainData
    {
        public int moveCost;
        public bool passable;
        // Whether the new game panel has a frequency slider for it.
        public bool frequencySettable;
    }

    // Move costs: Fields 1, Forest 2, Hills 3, Mountains 4. Water and Shore can't be entered; their
    // cost only counts for paths allowed through impassable tiles, which it keeps short.
    public static Dictionary<string, TerrainData> terrainTypes = new Dictionary<string, TerrainData>() {
        { "Fields", new TerrainData { moveCost = 1, passable = true, frequencySettable = true } },
        { "Forest", new TerrainData { moveCost = 2, passable = true, frequencySettable = true } },
        { "Hills", new TerrainData { moveCost = 3, passable = true, frequencySettable = true } },
        { "Mountains", new TerrainData { moveCost = 4, passable = true, frequencySettable = true } },
        { "Water", new TerrainData { moveCost = 10, passable = false, frequencySettable = true } },
        { "Shore", new TerrainData { moveCost = 10, passable = false, frequencySettable = false } },
    };

    public static Sprite[] sprites;

    private static Dictionary<string, int> freqs;

    /// <summary>
    /// Frequency of each passable terrain, built from GameConf.terrainFreqs when first needed;
    /// set to null to have it built again for a new game.
    /// </summary>
    public static Dictionary<string, int> terrainFreqs
    {
        get
        {
            if (freqs == null)
            {
                freqs = getPassableTerrainNames().ToDictionary(t => t, t => (int)GameConf.instance.terrainFreqs[t]);
            }
            return freqs;
        }
        set { freqs = value; }
    }

    public static int terrainFreqTotal
    {
        get { return terrainFreqs.Values.Sum(); }
    }

    public static List<string> terrainTypeList()
    {
        return terrainTypes.Keys.ToList();
    }

    public static TerrainData getTerrainData(string terrainType)
    {
        return terrainTypes[terrainType];
    }

    public static string[] getPassableTerrainNames()
    {
        return terrainTypes.Where(t => t.Value.passable).Select(t => t.Key).ToArray();
    }

    /// <summary>
    /// A passable terrain, each as likely as its share of the frequency total.
    /// </summary>
    public static string getRandomTerrain()
    {
        int roll = Random.Range(0, terrainFreqTotal);
        foreach (var freq in terrainFreqs)
        {
            if (roll < freq.Value)
            {
                return freq.Key;
            }
            roll -= freq.Value;
        }
        return null;
    }

    /// <summary>
    /// Terrain sprites are named after the terrain and the tileset, e.g. "fields_standard".
    /// </summary>
    public static Sprite selectSprite(string terrainType)
    {
        string spriteName = (terrainType + "_" + GameConf.instance.tileset).ToLower();
        return sprites.First(s => s.name == spriteName);
    }
}
