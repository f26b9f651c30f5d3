using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Settings for the game being started or loaded. One instance lives across scene loads; it is
/// destroyed on going back to the main menu, whose own copy then takes over.
/// </summary>
public class GameConf : MonoBehaviour
{
    // Same order as the options of the new game panel's dropdowns.
    public enum Tileset
    {
        Standard,
        Classic
    }

    public enum PlayerMoveOrderOption
    {
        HumanFirst,
        Random,
        HumanLast
    }

    public static GameConf instance;

    public int mapSize = 20;
    public int aiPlayers = 1;
    public bool aiAlliance = false;
    public bool mapRevealed = false;
    public bool fogOfWar = true;
    public Tileset tileset = Tileset.Standard;
    public PlayerMoveOrderOption playerMoveOrder = PlayerMoveOrderOption.HumanFirst;
    // Slider values: 0 to 3 for passable terrains, tens of percent of the map for Water.
    public Dictionary<string, float> terrainFreqs = new Dictionary<string, float>() {
        { "Fields", 2f },
        { "Forest", 2f },
        { "Hills", 2f },
        { "Mountains", 2f },
        { "Water", 2f },
    };
    public bool fairTownGeneration = true;
    public SaveGame gameToLoad;
    public string saveGameName = string.Empty;

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public int playerCount()
    {
        return aiPlayers + 1;
    }
}
