/*
 * Produces names for each type key, with one generator per text asset loaded at construction. It
 * keeps every name handed out for each type, so no name repeats within that type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class NameGenManager
{
    private Dictionary<string, NameGenerator> dataFiles = new Dictionary<string, NameGenerator>();

    private Dictionary<string, List<string>> namesGen = new Dictionary<string, List<string>>();

    public NameGenManager()
    {
        foreach (TextAsset asset in AssetManager.instance.nameData)
        {
            dataFiles[asset.name] = new NameGenerator(asset.text);
        }
    }

    public string generateName(string type)
    {
        if (!dataFiles.ContainsKey(type))
        {
            throw new UnityException("Unknown name gen type: " + type);
        }

        if (!namesGen.ContainsKey(type))
        {
            namesGen[type] = new List<string>();
        }

        List<string> existingNames = namesGen[type];

        string name;

        // Draws again until the generator yields a name not yet given for this type; the accepted
        // name is then recorded so later calls skip it.
        do
        {
            name = dataFiles[type].generateName();
        } while (existingNames.Contains(name));

        namesGen[type].Add(name);

        return name;
    }
}
