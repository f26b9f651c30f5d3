/*
 * Handles the end-turn button. It clears the unit selection, then starts a coroutine that
 * auto-merges the current player's units, yields ten frames, and then runs TurnManager.execTurn to
 * completion.
 */
using UnityEngine;
using System.Collections;



public class EndTurnBehaviour : PanelState
{

    public void endTurn()
    {
        context.unitManager.clearUnitSelection();
        Logging.Log("Endturn Clicked");
        StartCoroutine(endTurnCoro());
    }

    public IEnumerator endTurnCoro()
    {
        context.unitManager.endOfTurnAutoMerge(context.playerManager.getCurrentPlayer());
        // Waits ten frames after the merge before execTurn starts.
        for (int i = 0; i < 10; i++)
            yield return null;
        yield return StartCoroutine(TurnManager.execTurn());
    }
}
