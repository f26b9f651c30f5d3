/*
 * Builds random names from a text listing of word parts. The constructor reads sets opened by a
 * "__NAME" line and closed by a blank line. A "__GENRULE" set holds "chance,name" lines that give
 * each set its inclusion chance. generateName rolls once per set, appends a random part from each
 * set that passes, and capitalises every word.
 */
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class NameGenerator
{
    // Dictionary mapping parts list to vars 
    private Dictionary<string, List<string>> data = new Dictionary<string, List<string>>();
    /// <summary>
    /// Set name to inclusion chance; generateName looks up an entry for every set in data and
    /// throws when one is missing.
    /// </summary>
    private Dictionary<string, int> genRules = new Dictionary<string, int>();

    public NameGenerator(string dataText)
    {
        // Regex to split string into lines
        string[] lines = Regex.Split(dataText, @"\r?\n");
        string currentSetName = string.Empty;
        foreach (string line in lines)
        {
            Match setBegins = Regex.Match(line, "^__(.+)$");
            if (setBegins.Success)
            {
                string setName = setBegins.Groups[1].Value;
                if (setName == "GENRULE")
                {
                    currentSetName = "genrule";
                }
                else
                {
                    currentSetName = setName;
                }
            }
            else if (line == string.Empty)
            {
                currentSetName = string.Empty;
            }
            else if (currentSetName == "genrule")
            {
                string[] split = line.Split(',');
                if (split.Length != 2)
                {
                    throw new Exception("Cannot parse genrule line: " + line);
                }
                // A line such as "40,first" stores chance 40 for set first; a non-numeric chance
                // makes Convert.ToInt32 throw.
                genRules[split[1]] = Convert.ToInt32(split[0]);
            }
            else if (currentSetName != string.Empty)
            {
                if (!data.ContainsKey(currentSetName))
                {
                    data[currentSetName] = new List<string>();
                }
                data[currentSetName].Add(line);
            }
        }
    }

    public string generateName()
    {
        System.Random random = new System.Random();
        string name = string.Empty;
        foreach (var pair in data)
        {
            string key = pair.Key;
            // Check genrule
            int genChance = genRules[key];
            // Next(1, 100) yields 1 to 99, so chance 40 passes on 39 of 99 rolls, 100 always
            // passes and 1 or less never does.
            int rand = random.Next(1, 100);
            if (rand < genChance)
            {
                // Parts are joined with no separator, so any spaces between words must come from
                // the data lines.
                name = name + pair.Value[random.Next(0, pair.Value.Count)];
            }
        }
        // Capitalise each word
        name = Regex.Replace(name, @"(^\w)|(\s\w)", m => m.Value.ToUpper());
        return name;
    }
}
