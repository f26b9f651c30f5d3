/*
 * Holds the prefabs, sprite arrays and text assets assigned in the Unity inspector, and publishes
 * itself through the static instance set in Awake. Each of the three sprite getters builds a name
 * from its arguments and caches the result in its own dictionary. The first request for a name
 * searches the matching array linearly; later requests hit the cache. A name with no matching
 * sprite throws instead of returning null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AssetManager : MonoBehaviour
{
    public static AssetManager instance = null;

    public Sprite[] sprites;
    public GameObject tilePF;
    public GameObject townPF;
    public GameObject linePF;
    public GameObject selectionPF;
    public GameObject tileOverlayPF;
    public GameObject aiUnitPF;
    public GameObject playerUnitPF;
    public GameObject unitTextPF;
    public GameObject townTextPF;
    public GameObject unitBannerPF;
    public GameObject warningLinePF;
    public Sprite[] townSprites;
    public Sprite[] unitSprites;
    public Sprite[] messageIcons;
    public TextAsset[] nameData;
    public Sprite[] ringSprites;
    public TextAsset helpTxt;
    public TextAsset overviewTxt;

    private Dictionary<string, Sprite> unitSpriteMap = new Dictionary<string, Sprite>();
    private Dictionary<string, Sprite> townSpriteMap = new Dictionary<string, Sprite>();
    private Dictionary<string, Sprite> messageIconMap = new Dictionary<string, Sprite>();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The name is lowercased before lookup, e.g. "Infantry" and "Red" give "infantryred", so
    /// sprites must be named in lowercase.
    /// </summary>
    public Sprite getUnitSprite(string unitType, string colorName)
    {
        var spriteName = unitType + colorName;
        spriteName = spriteName.ToLower();
        if (unitSpriteMap.ContainsKey(spriteName))
            return unitSpriteMap[spriteName];

        // Runs only on a cache miss; an empty or unassigned array is reported separately from a
        // missing name.
        if (unitSprites == null || unitSprites.Length == 0)
            throw new Exception("unitSprites has not been initialized");

        var ret = unitSprites.FirstOrDefault(s => s.name == spriteName);
        if (ret == null)
            throw new Exception("No such unit image: " + spriteName);

        unitSpriteMap[spriteName] = ret;
        return ret;
    }

    public Sprite getTownSprite(int size, string colorName)
    {
        // Unlike unit sprites, this name is not lowercased, e.g. size 2 and "red" give "town2red",
        // so case must match exactly.
        var spriteName = "town" + size + colorName;
        if (townSpriteMap.ContainsKey(spriteName))
            return townSpriteMap[spriteName];

        if (townSprites == null || townSprites.Length == 0)
            throw new Exception("townSprites has not been initialized");

        var ret = townSprites.FirstOrDefault(s => s.name == spriteName);
        if (ret == null)
            throw new Exception("No such town image: " + spriteName);
        
        townSpriteMap[spriteName] = ret;
        return ret;
    }

    public Sprite getMessageIcon(MessageEntryType type)
    {
        // The enum member's name doubles as the sprite name and the cache key; unlike the other
        // getters, there is no separate check for an empty array.
        if (messageIconMap.ContainsKey(type.ToString()))
            return messageIconMap[type.ToString()];

        var ret = messageIcons.FirstOrDefault(m => m.name == type.ToString());
        if (ret == null)
            throw new Exception("No such notify icon: " + type.ToString());

        messageIconMap[type.ToString()] = ret;
        return ret;
    }
}
