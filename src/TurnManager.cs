/*
 * Drives turn order through static state. execTurn, a coroutine, hands control to each player
 * after the last one to move. It runs AI turns in place and stops at the first human player so
 * input can resume. Wrapping past the end of the list triggers doNewTurn's upkeep and raises the
 * counter. Context must be set before execTurn, and reset clears it for a new game.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class TurnManager
{
    public static Context context;

    public static Player lastPlayerToMove;

    public static int turnCounter = 1;

    static Vector3 currentPlayerCameraPos;

    public static void reset()
    {
        TurnManager.turnCounter = 1;
        TurnManager.context = null;
        TurnManager.lastPlayerToMove = null;
    }

    public static IEnumerator execTurn()
    {
        context.endTurnInProgress = true;
        // Saved here and restored when control reaches a human player, so they get back the view
        // they had at turn end.
        currentPlayerCameraPos = context.uiManager.getCameraPos();

        while (true)
        {
            //unless the current player is the last to move,
            //the turn wont begin!
            Player player = getNextPlayer();

            if (player == null)
            {
                doNewTurn();
                player = getNextPlayer(true);
            }

            //only show move message if player is not the current player
            if (player != context.playerManager.getCurrentPlayer())
            {
                context.uiManager.addMessage(player.colouredName() + " is moving", MessageEntryType.Notify);
            }

            lastPlayerToMove = player;

            if (!player.isAI())
            {
                context.uiManager.moveCameraTo(currentPlayerCameraPos);

                context.endTurnInProgress = false;
                //force user input
                break;
                //break to not wait for ai behaviour
            }

            AIPlayer aiPlayer = (AIPlayer)player;
            yield return GameManager.instance.StartCoroutine(aiPlayer.execTurn());

            if (context.gameOver)
            {
                break;
            }
        }

        yield return null;
    }

    /// <summary>
    /// Returns the player after lastPlayerToMove, or the first player when none has moved yet. At
    /// the end of the list it returns null unless newTurn is set, which is how execTurn knows to
    /// start a new turn before wrapping. For example, with 3 players and the last at index 2, it
    /// returns null, then players[0] after doNewTurn.
    /// </summary>
    static Player getNextPlayer(bool newTurn = false)
    {
        List<Player> players = context.playerManager.players;

        //if this is the first turn, lastPlayerToMove wont be set yet
        if (TurnManager.lastPlayerToMove == null)
        {
            return players[0];
        }

        int indexOfLast = players.IndexOf(TurnManager.lastPlayerToMove);

        if (indexOfLast + 1 == players.Count)
        {
            if (!newTurn)
            {
                return null;
            }

            return players[0];
        }

        return players[indexOfLast + 1];
    }

    /// <summary>
    /// The counter rises before the message, so the message announces the turn now starting.
    /// </summary>
    static void doNewTurn()
    {
        context.townManager.doRecruitment();
        context.unitManager.refreshMovement();
        context.unitManager.execDestroyUnits();
        turnCounter++;
        context.uiManager.addMessage("Turn <b>" + turnCounter + "</b> begins", MessageEntryType.Notify);
        context.uiManager.updateScores();
        SoundManager.instance.playSound("NewTurn");
    }
}
