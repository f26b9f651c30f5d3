using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// What Unity's inspector gave AssetManager: the map prefabs, blank placeholder sprites named as
/// the code looks them up, and the text files shipped as resources of this program.
/// </summary>
public static class GameAssets
{
    static readonly string[] colours = { "cyan", "red", "gold", "purple" };

    public static void fill(AssetManager assets)
    {
        // Terrain sprites as TerrainManager.selectSprite looks them up, e.g. "fields_standard".
        assets.sprites = sprites(TerrainManager.terrainTypeList().ToArray(), Enum.GetNames(typeof(GameConf.Tileset)), "_");
        assets.townSprites = sprites(new[] { "town1", "town2", "town3", "town4" }, colours.Append("empty").ToArray(), "");
        assets.unitSprites = sprites(new[] { "infantry", "archers", "cavalry", "behind" }, colours, "");
        assets.messageIcons = Array.ConvertAll(Enum.GetNames(typeof(MessageEntryType)), sprite);
        assets.ringSprites = Array.ConvertAll(new[] { "ring1", "ring2", "ring3", "ring4" }, sprite);

        assets.tilePF = prefab("Tile", null);
        assets.tilePF.AddComponent<TileBehaviour>();
        assets.tileOverlayPF = prefab("TileOverlay", "fog");
        assets.tileOverlayPF.tag = "Tile Overlay";
        assets.townPF = prefab("Town", null);
        assets.townPF.AddComponent<TownBehaviour>().townInfo = new TownInfo();
        assets.linePF = prefab("Line", "line");
        assets.warningLinePF = prefab("WarningLine", "warning_line");
        assets.selectionPF = prefab("Selection", null);
        assets.selectionPF.GetComponent<SpriteRenderer>().sprite = assets.ringSprites[0];
        assets.selectionPF.AddComponent<SelectionRingBehaviour>();
        assets.playerUnitPF = unitPrefab("PlayerUnit");
        assets.aiUnitPF = unitPrefab("AIUnit");
        assets.unitBannerPF = prefab("UnitBanner", null);
        assets.unitBannerPF.tag = "Unit Banner";
        assets.unitTextPF = GameObject.CreatePrefab("UnitText");
        assets.unitTextPF.AddComponent<MeshRenderer>();
        assets.unitTextPF.AddComponent<TextMesh>();

        assets.nameData = new[] { textAsset("towns"), textAsset("ai_names") };
        assets.overviewTxt = textAsset("overview");
        assets.helpTxt = textAsset("help");
    }

    static Sprite sprite(string name)
    {
        return new Sprite { name = name };
    }

    /// <summary>A sprite for each pair of first and second name parts, in lower case.</summary>
    static Sprite[] sprites(string[] firsts, string[] seconds, string separator)
    {
        return firsts.SelectMany(first => seconds.Select(second => sprite((first + separator + second).ToLower()))).ToArray();
    }

    /// <summary>A prefab drawn by a SpriteRenderer, with a sprite when one is named.</summary>
    static GameObject prefab(string name, string spriteName)
    {
        GameObject go = GameObject.CreatePrefab(name);
        SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
        if (spriteName != null)
        {
            renderer.sprite = sprite(spriteName);
        }
        return go;
    }

    static GameObject unitPrefab(string name)
    {
        GameObject go = prefab(name, null);
        go.AddComponent<UnitBehaviour>();
        go.AddComponent<CharacterController>();
        return go;
    }

    /// <summary>A text file embedded in this program under its own name.</summary>
    static TextAsset textAsset(string name)
    {
        using (StreamReader reader = new StreamReader(typeof(GameAssets).Assembly.GetManifestResourceStream(name)))
        {
            return new TextAsset(reader.ReadToEnd()) { name = name };
        }
    }
}
