/// <summary>
/// Fair town generation: how many towns each player gets, and how far away, in turns of travel
/// (10 move points each) from the start town and in tiles from other towns.
/// </summary>
public static class Config
{
    public const int fairTownCount = 3;
    public const int fairTownTurnMinFrom = 1;
    public const int fairTownTurnMaxFrom = 2;
    public const int fairTownMinDistance = 3;
}
