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

    /// <summary>
    /// Sorts in place with a plain quicksort (middle pivot), the sort of the runtime the game was
    /// written for. The order it leaves equal items in decides the AI's and the bounce's choices
    /// between equal candidates; List.Sort on another runtime leaves them in another order.
    /// </summary>
    public static void QuickSort<T>(this List<T> list, System.Comparison<T> comparison)
    {
        quickSort(list, 0, list.Count - 1, comparison);
    }

    private static void quickSort<T>(List<T> list, int low0, int high0, System.Comparison<T> comparison)
    {
        if (low0 >= high0)
        {
            return;
        }
        int low = low0;
        int high = high0;
        T pivot = list[low + (high - low) / 2];
        while (true)
        {
            while (low < high0 && comparison(list[low], pivot) < 0)
            {
                low++;
            }
            while (high > low0 && comparison(pivot, list[high]) < 0)
            {
                high--;
            }
            if (low > high)
            {
                break;
            }
            T tmp = list[low];
            list[low] = list[high];
            list[high] = tmp;
            low++;
            high--;
        }
        quickSort(list, low0, high, comparison);
        quickSort(list, low, high0, comparison);
    }
}
