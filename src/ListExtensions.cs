using System.Collections.Generic;
using UnityEngine;

public static class ListExtensions
{
    public static void Shuffle<T>(this List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }

    /// <summary>
    /// Removes and returns the first item.
    /// </summary>
    public static T Shift<T>(this List<T> list)
    {
        T item = list[0];
        list.RemoveAt(0);
        return item;
    }

    public static string Dump<T>(this List<T> list)
    {
        return "[" + string.Join(", ", list) + "]";
    }

    /// <summary>
    /// Every non-empty subset, items kept in list order.
    /// </summary>
    public static List<List<T>> GetAllCombos<T>(this List<T> list)
    {
        List<List<T>> combos = new List<List<T>>();
        for (int mask = 1; mask < (1 << list.Count); mask++)
        {
            List<T> combo = new List<T>();
            for (int i = 0; i < list.Count; i++)
            {
                if ((mask & (1 << i)) != 0)
                {
                    combo.Add(list[i]);
                }
            }
            combos.Add(combo);
        }
        return combos;
    }
}
