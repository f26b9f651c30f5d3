/*
 * Copies a Player's saveable fields into plain serializable values: the colour as four floats, the
 * start town as a grid Point, and the allies as player numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A player as stored in a save game; allies are kept as player numbers.
/// </summary>
[Serializable]
public class PlayerData
{
    [Serializable]
    public struct ColorData
    {
        public float r;
        public float g;
        public float b;
        public float a;
    }

    public bool isAI;
    public string colorName;
    public ColorData color;
    public string name;
    public int number;
    public Point startTownPoint;
    public List<int> allies;

    public PlayerData(Player player)
    {
        isAI = player.isAI();
        colorName = player.colorName;
        // Unity's Color is copied component by component into ColorData, alpha included.
        color = new ColorData { r = player.color.r, g = player.color.g, b = player.color.b, a = player.color.a };
        name = player.name;
        number = player.number;
        // The float start point is cast to int, which truncates any fraction, so (3.9, 7.2)
        // becomes (3, 7).
        startTownPoint = new Point((int)player.startPoint.x, (int)player.startPoint.y);
        // One-sided alliances are kept as they are. Only players this one has added appear,
        // whether or not they added it back.
        allies = player.allies.Select(p => p.number).ToList();
    }
}
