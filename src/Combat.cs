/*
 * Resolves a fight between two units. Each side's strength is its troop total plus a
 * RNG.rollDice(20) roll, and calculateLosses splits a loss pool by the opposing side's share. The
 * side with more losses is the loser. The winner's losses are capped so it keeps a troop, and a
 * loser whose losses reach its whole strength counts as wiped out and gets no applyLosses call.
 * The result carries the loser, the wiped-out flag and a summary message.
 */
using UnityEngine;

public static class Combat
{
    const float strengthDivider = 3f;

	public static CombatResult execute(UnitBehaviour unit1, UnitBehaviour unit2)
    {

		int unit1StrengthRoll = RNG.rollDice(20);
		int unit2StrengthRoll = RNG.rollDice(20);


        float unit1Str = unit1.unitInfo.totalUnitStr() + unit1StrengthRoll;
        float unit2Str = unit2.unitInfo.totalUnitStr() + unit2StrengthRoll;

        Logging.Log("unit1 owner: " + unit1.owner);
        Logging.Log("unit2 owner: " + unit2.owner);
		Logging.Log("unit1str: " + unit1Str + "; unit2Str: " + unit2Str);
		int[] losses = calculateLosses(unit1Str, unit2Str, unit1.unitInfo.totalUnitStr(), unit2.unitInfo.totalUnitStr());
		
		int unit1Losses = losses[0];
    	int unit2Losses = losses[1];

        // Losses are never equal here because calculateLosses breaks ties, so winner and loser are
        // always distinct.
        var loser = (unit1Losses > unit2Losses) ? unit1 : unit2;
        var winner = (unit1 == loser) ? unit2 : unit1;

        // The side with fewer losses always keeps at least one troop; only the other side can be wiped out.
        if (winner == unit1)
            unit1Losses = System.Math.Min(unit1Losses, unit1.unitInfo.totalUnitStr() - 1);
        else
            unit2Losses = System.Math.Min(unit2Losses, unit2.unitInfo.totalUnitStr() - 1);

        bool loserWipedOut = false;
        // For example, a loser with 4 troops and 4 losses is wiped out, while 3 losses would leave
        // it standing.
        if (unit2 == loser && unit2Losses >= unit2.unitInfo.totalUnitStr())
            loserWipedOut = true;
        else if (unit1 == loser && unit1Losses >= unit1.unitInfo.totalUnitStr())
            loserWipedOut = true;
        

        Logging.Log("unit1Losses: " + unit1Losses + "; unit2Losses: " + unit2Losses);
        // The winner always has its losses applied; the loser only when it was not wiped out.
        if (!loserWipedOut || loser != unit1)
		    unit1.applyLosses(unit1Losses);
        
        if (!loserWipedOut || loser != unit2)
		    unit2.applyLosses(unit2Losses);

        var winnerLosses = (unit1 == winner) ? unit1Losses : unit2Losses;
        var loserLosses = (unit1 == loser) ? unit1Losses : unit2Losses;

        var wipedOutStr = loserWipedOut ? " wiped out " : " defeated ";
        var msg = winner.nameWithPlayer() + wipedOutStr +  loser.nameWithPlayer() + ", losing " + winnerLosses + " troops";
        if (!loserWipedOut)
        {
            msg += " and killing " + loserLosses;
        }

		return new CombatResult(loser, loserWipedOut, msg);
    }

    
	public static int[] calculateLosses(float unit1Str, float unit2Str, int unit1OrigStr, int unit2OrigStr)
    {
		// The pool is a third of the combined base strength. For example, bases 10 and 5 give a
		// total of 5; with rolled strengths of 20 and 10 the ratios are 2/3 and 1/3. That yields
		// raw losses of 1.67 for unit1 and 3.33 for unit2, which round to 2 and 3.
		float total = (unit1OrigStr + unit2OrigStr) / strengthDivider;
		float unit1Ratio = unit1Str / (unit1Str + unit2Str);
		float unit2Ratio = unit2Str / (unit1Str + unit2Str);

		    
		//Losses depend on the strength of the *other* army, hence I use the opposite ratio
		float rawUnit1Losses = (total * unit2Ratio);
	    float rawUnit2Losses = (total * unit1Ratio);
	    
	    // Math.Round defaults to round-half-to-even, so 2.5 becomes 2 and 3.5 becomes 4.
	    int unit1Losses = (int)System.Math.Round(rawUnit1Losses);
        int unit2Losses = (int)System.Math.Round(rawUnit2Losses);


        // On a tie one side, chosen by a two-sided roll, takes an extra loss so that execute can
        // always name a loser.
        if (unit1Losses == unit2Losses)
        {
            if (RNG.rollDice(2) == 1)
                unit1Losses += 1;
            else
                unit2Losses += 1;
        }
        
        Logging.Log("Losses calc: total: " + total + "; unit1Ratio " + unit1Ratio + "; unit2Ratio "+ unit2Ratio+ "; rawUnit1Losses " + rawUnit1Losses+"; rawUnit2Losses "+ rawUnit2Losses);
	    return new int[]{unit1Losses, unit2Losses};
	}
}
