using UnityEngine;

/// <summary>
/// Random numbers for the game. Values put in fakeRng are handed out first, in order, so checks
/// can fix the rolls; after them the numbers are random again.
/// </summary>
public static class RNG
{
    private static int[] fakeValues;
    private static int fakePos;

    public static int[] fakeRng
    {
        get { return fakeValues; }
        set
        {
            fakeValues = value;
            fakePos = 0;
        }
    }

    public static void resetFakeRng()
    {
        fakeRng = null;
    }

    /// <summary>
    /// 1 to sides.
    /// </summary>
    public static int rollDice(int sides)
    {
        return next() ?? Random.Range(1, sides + 1);
    }

    /// <summary>
    /// min to max - 1.
    /// </summary>
    public static int randomRange(int min, int max)
    {
        return next() ?? Random.Range(min, max);
    }

    private static int? next()
    {
        if (fakeValues == null || fakePos >= fakeValues.Length)
        {
            return null;
        }
        return fakeValues[fakePos++];
    }
}
