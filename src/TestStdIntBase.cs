using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Shared setup and teardown for these tests, so that each TestDefinition starts from the same map
/// and flags.
/// </summary>
public class TestStdIntBase : TestIntBase
{
    protected float moveSpeed = 2;

    protected void Awake()
    {
        // Recruitment debugging is switched on and fog of war off before players are created, so
        // the tiles are set up with these settings in force.
        context = GameManager.instance.context;
        context.DEBUG_doRecruitment = true;
        GameConf.instance.fogOfWar = false;
        // With one AI player, getAIPlayers()[0] in TestSelectTile has an entry to return.
        createPlayers(1);
    }

    protected override void startup()
    {
        PlayerPrefs.SetFloat("AIMoveSpeed", moveSpeed);
    }

    protected virtual void createPlayers(int playerCount)
    {
        GameConf.instance.aiPlayers = playerCount;
        context.playerManager.createPlayers();
        // Enable all tiles to avoid problems when clicking on empty tiles and seeing if something is selected
        // Every tile is reset to its starting visibility, so clicks on empty tiles reach selection
        // logic instead of being stopped by hidden tiles.
        var tileArr = context.gridManager.tiles;
        for (int row = 0; row < tileArr.GetLength(0); row++)
        {
            for (int col = 0; col < tileArr.GetLength(1); col++)
            {
                var tile = tileArr[row, col].GetComponent<TileBehaviour>();
                tile.initVisibilityState();
            }
        }
        // Starts the turn loop once the players and tiles are ready.
        StartCoroutine(TurnManager.execTurn());
    }

    protected override void cleanup()
    {
        // Destroy units
        var toDestroyList = new List<GameObject>(context.unitManager.units);
        foreach (GameObject unit in toDestroyList)
        {
            context.unitManager.markForDestruction(unit.GetComponent<UnitBehaviour>());
        }
        // markForDestruction only queues units; they are removed here, before the next test
        // creates its own.
        context.unitManager.execDestroyUnits();
        // Give town back to gaia
        foreach (GameObject town in context.townManager.towns)
        {
            // Every town is made unowned again, which the unowned-town step in TestSelectTile
            // relies on.
            town.GetComponent<TownBehaviour>().setOwner(null);
            town.GetComponent<SpriteRenderer>().color = Color.gray;
        }
        // Reset flags
        context.gameOver = false;
        context.endTurnInProgress = false;
        // Forced input and the fake random number generator are reset so that pressed keys and
        // random rolls don't carry into the next test.
        CustomInput.clearForce();
        RNG.resetFakeRng();
        // Cleanup tiles
        var tileArr = context.gridManager.tiles;
        for (int row = 0; row < tileArr.GetLength(0); row++)
        {
            for (int col = 0; col < tileArr.GetLength(1); col++)
            {
                var tile = tileArr[row, col].GetComponent<TileBehaviour>();
                tile.show(getPlayer());
                tile.initVisibilityState();
                tile.getOverlay().SetActive(false);
            }
        }
        GameConf.instance.mapRevealed = true;
        GameConf.instance.fogOfWar = false;
        // Records the current player as the last to move, so the turn state starts the same for
        // every test.
        TurnManager.lastPlayerToMove = context.playerManager.getCurrentPlayer();
    }
}
