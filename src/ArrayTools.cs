/*
 * Totals an int array with LINQ's Sum, which throws on overflow.
 */
using System.Linq;

public static class ArrayTools
{
    public static int sum(int[] values)
    {
        return values.Sum();
    }
}
