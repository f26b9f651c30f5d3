/*
 * Checks recruitment end to end: setup hands the town at tile (0,0) to the current player and runs
 * one recruitment pass. A single action then looks up that player's units and asserts that the
 * only one stands on a town tile, that the town belongs to the player and that the unit does too.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[IntegrationTest.DynamicTestAttribute("int_tests")]
public class TestRecruit : TestStdIntBase
{
    // Use this for initialization
    void Start()
    {
        test = new TestDefinition
        {
            setup = () =>
            {
                // setup player 1 town to recruit
                giveTownToPlayer(0, 0, context.playerManager.getCurrentPlayer());
                context.townManager.doRecruitment();
            },
            actions = new List<Func<bool>>
            {
            () =>
            {
                var playerUnits = context.unitManager.getUnitsForPlayer(context.playerManager.getCurrentPlayer());
                // Any count other than exactly one returns false before the asserts run.
                if (playerUnits.Count != 1) { return false; }
                var playerUnit = playerUnits[0];
                var unitLocation = playerUnit.getLocation();
                var town = unitLocation.GetComponent<TileBehaviour>().getTown();
                Assert(town != null, "Unit is not in a town");
                Assert(town.GetComponent<TownBehaviour>().owner == context.playerManager.getCurrentPlayer(), "Unit not created in town owned by player");
                Assert(playerUnit.owner == context.playerManager.getCurrentPlayer(), "Unit owned by wrong player");
                return true;
            }
            }
        };
    }
}
