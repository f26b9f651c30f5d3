/**
 * Data class to represent result of some combat
 */
public class CombatResult
{
    public UnitBehaviour loser;
    public bool loserDestroyed;
    public string combatMessage;

    public CombatResult(UnitBehaviour loser, bool loserDestroyed, string combatMessage)
    {
        this.loser = loser;
        this.loserDestroyed = loserDestroyed;
        this.combatMessage = combatMessage;
    }
}
