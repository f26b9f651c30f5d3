/*
 * Plays one computer player's turn as a Unity coroutine. The AI controller reviews alliances and
 * tactics, then supplies units one at a time until it returns null. For each live unit not
 * defending a town, orders from the unit's AI state become paths. Each path is trimmed to the
 * unit's remaining moves and walked while the coroutine waits. Same-tile units are merged at the
 * end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIPlayer : Player
{
    /// <summary>
    /// Created once in the constructor; execTurn uses it to review alliances, choose tactics and
    /// get the next unit to move.
    /// </summary>
    public AIController aiController;


    public AIPlayer(Context context) : base(context)
    {

        aiController = new AIController(this);
    }
    public override bool isAI()
    {
        return true;
    }
	/*
	 * Carries out all actions and movements for a turn across all
	 * units and towns controlled by this player
	 * Uses coroutines to handle delays
	 */
	public IEnumerator execTurn()
    {
        aiController.checkAlliances();
        aiController.selectTactics();

        UnitBehaviour unitToMove = aiController.getUnitToMove();
        while (unitToMove != null)
        {
            // gameOver can be set while units move; breaking here skips the remaining units but
            // still runs the end-of-turn merge below.
            if (context.gameOver)
            {
                break;
            }
			// Could have been destroyed by e.g. an AI barbarian
            if (unitToMove.destroyed)
            {
				unitToMove = aiController.getUnitToMove();
				continue;
            }

            // Set before the skip below, so a unit defending a town or with no usable order is
            // still flagged as handled.
            unitToMove.aiState.ordersExecutedThisTurn = true;
            if (unitToMove.aiState.currentOrder == UnitAIState.Order.DefendTown)
            {
                unitToMove = aiController.getUnitToMove();
                continue;
            }
            if (unitToMove.getLocation().GetComponent<TileBehaviour>().isSightedByCurrentPlayer())
            {
                unitToMove.centreCamera();
            }
            UnitOrder nextOrder;
            // Each break in this loop drops the unit's remaining orders for the turn: no target,
            // already there, no path, or nothing left to walk.
            while ((nextOrder = unitToMove.aiState.getNextOrder()) != null)
            {
                Tile unitTile = unitToMove.getTile();
                GameObject target = nextOrder.target;
                if (target == null)
                {
                    break;
                }
                Tile targetTile = nextOrder.getTargetTile();
                Vector2 targetCoord = nextOrder.getTargetCoord();

                if (unitTile == targetTile)
                {
					break;
				}

                Path<Tile> path = context.gridManager.generatePathForPlayer(
                      unitTile,
                      targetTile,
                      this,
                      false, false, null, null
                    );

                if (path == null)
                {
					break;
				}
                List<Tile> pathAsList = unitTile.truncatePathToMoveLength(path, unitToMove.movesRemaining());
                // Leading tiles are dropped while the first one holds this owner's unit that
                // refuses a merge, or any allied unit or town.
                while (pathAsList.Count > 0)
                {
                    TileBehaviour nextTileB = Context.instance.gridManager.getTileFromMovementTile(pathAsList[0]).GetComponent<TileBehaviour>();
                    GameObject nextTileUnit = nextTileB.getPlayerUnit(unitToMove.owner);
                    bool nextTilePlayerUnitCannotMerge = false;
                    if (nextTileUnit != null)
                    {
                        nextTilePlayerUnitCannotMerge = !nextTileUnit.GetComponent<UnitBehaviour>().aiState.canMergeOnto();
                    }

                    if (nextTilePlayerUnitCannotMerge || nextTileB.hasAlliedUnitOrTown(this))
                    {
                        pathAsList.Shift();
                    }
                    else
                    {
                        break;
                    }
                }
                //if 1st move tile is destination, no moving needed
                if (pathAsList.Count <= 1)
                {
                    break;
                }
                Logging.Log("Doing move of " + unitToMove.unitInfo.name + " from " + unitToMove.getMapCoord() + " to " + targetCoord);
                unitToMove.StartMoving(pathAsList);
                yield return unitToMove.StartCoroutine(unitToMove.waitForMove());
                // AIMoveSpeed 0, or unset, gives a 0.5 second pause; 0.5 gives 0.25; 1 gives none.
                float delay = 0.5f - PlayerPrefs.GetFloat("AIMoveSpeed") / 2;
                if (unitToMove.getLocation().GetComponent<TileBehaviour>().isSightedByCurrentPlayer())
                {
                    yield return new WaitForSeconds(delay);
                }
			}
            unitToMove = aiController.getUnitToMove();
        }
        // Several of this player's units may now share a tile; they are folded together here.
        context.unitManager.endOfTurnAutoMerge(this);
    }
}
