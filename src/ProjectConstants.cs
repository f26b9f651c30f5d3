using System.IO;
using UnityEngine;

public static class ProjectConstants
{
    /// <summary>
    /// Folder of the save games, ending with a separator so a file name can be appended. A
    /// sub-folder, so nothing else kept in the data folder shows up as a save.
    /// </summary>
    public static string saveGameDir
    {
        get { return Path.Combine(Application.persistentDataPath, "SaveGames") + Path.DirectorySeparatorChar; }
    }
}
