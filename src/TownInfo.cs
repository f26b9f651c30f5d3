using System;

/// <summary>
/// A town's state, kept apart from its GameObject so it can be saved.
/// </summary>
[Serializable]
public class TownInfo
{
    public string name;
    public int population;
    // Troop type the town recruits; every town starts with Infantry (start units are made of it).
    public string recruiting = "Infantry";
    // Turns the town has been held.
    public int heldFor;
    // Number of the last player to own the town; null if it never had one.
    public int? ownerNum;
}
