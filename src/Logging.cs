using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Log lines go to Debug.Log. Profile data sums timings (in ms) under a name, such as PathFinder's
/// searches, until ResetProfileData.
/// </summary>
public static class Logging
{
    // name -> { calls, total ms, longest ms }
    private static Dictionary<string, double[]> profileData = new Dictionary<string, double[]>();

    public static void Log(string msg)
    {
        Debug.Log(msg);
    }

    public static void Log(string msg, string level)
    {
        Debug.Log("[" + level + "] " + msg);
    }

    public static void ResetProfileData()
    {
        profileData.Clear();
    }

    public static void AddProfileData(string name, double ms)
    {
        if (!profileData.ContainsKey(name))
        {
            profileData[name] = new double[3];
        }
        double[] data = profileData[name];
        data[0] += 1;
        data[1] += ms;
        data[2] = Math.Max(data[2], ms);
    }

    public static void LogProfileData(string title)
    {
        Debug.Log(title);
        foreach (var entry in profileData)
        {
            Debug.Log(entry.Key + ": " + entry.Value[0] + " calls, " + entry.Value[1].ToString("0.00") + " ms in all, " +
                      entry.Value[2].ToString("0.00") + " ms at most");
        }
    }
}
