using System;

/// <summary>
/// A map position. Compared by value, so it can key the board and the saved tile, town and unit
/// dictionaries.
/// </summary>
[Serializable]
public struct Point : IEquatable<Point>
{
    public int X;
    public int Y;

    public Point(int x, int y)
    {
        X = x;
        Y = y;
    }

    public bool Equals(Point other)
    {
        return X == other.X && Y == other.Y;
    }

    public override bool Equals(object obj)
    {
        return obj is Point && Equals((Point)obj);
    }

    public override int GetHashCode()
    {
        return X * 397 ^ Y;
    }

    public override string ToString()
    {
        return "(" + X + ", " + Y + ")";
    }
}
