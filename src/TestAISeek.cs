/*
 * Registers a batch of integration scenarios for how AI units move at the end of a turn. Each
 * scenario is built from a setup that hands out towns and places units on the sector grid, an
 * alwaysCheck, and an ordered list of actions. In every scenario the actions press the EndTurnBtn
 * button and then assert where the AI units ended up, and some also check unit strength, the AI's
 * town count or its unit count. The unit1 to unit3 and playerUnit1 fields carry the GameObjects
 * created in a setup over to that same scenario's assertions, so a scenario's setup has to run
 * before its actions read them. Start only fills the testList and skipTests collections and runs
 * nothing itself.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Both attributes come from Unity's IntegrationTest framework: the class is registered as a
/// dynamic test under "int_tests", and Timeout caps its run at 120.
/// </summary>
[IntegrationTest.DynamicTest("int_tests")]
[IntegrationTest.Timeout(120)]
public class TestAISeek : TestStdIntBase {

    /// <summary>
    /// Holds the first AI unit of whichever setup ran last. The assertion lambdas read this field
    /// when they run, not when they are built, so they see their own scenario's unit as long as no
    /// other setup has run in between.
    /// </summary>
    GameObject unit1;
    /// <summary>
    /// Second AI unit, reassigned only by the setups that need one; a scenario that doesn't set it
    /// also never reads it.
    /// </summary>
    GameObject unit2;
    /// <summary>
    /// Set only by the scenarios with three AI units, and read by just two of them; elsewhere it
    /// may still point at a unit from an earlier scenario.
    /// </summary>
    GameObject unit3;

    /// <summary>
    /// Keeps the one player unit whose strength is checked after combat. Other setups create player
    /// units without keeping the reference, because nothing reads them afterwards.
    /// </summary>
    GameObject playerUnit1;

    // Use this for initialization
    void Start () {

        // Player owns only (0,0); the AI unit has to choose between that player town and any
        // unowned town.
        testList.Add(new TestDefinition()
        {
            label = "Test AI favours neutral towns over player controlled towns",
            setup = () =>
            {
                // Giving (0,0) to the current player makes it the town the AI is expected to pass
                // over.
                giveTownToPlayer(0, 0, context.playerManager.getCurrentPlayer());
                unit1 = createAIUnit(1, 2, new Dictionary<string, int>() { { "Infantry", 30} });
                // Three moves cover the trip from (1,2) to (3,3), which is two columns and one row
                // away.
                unit1.GetComponent<UnitBehaviour>().setMovesRemaining(3);

            },
           
            alwaysCheck = () =>
            {
                // Returns false while context.endTurnInProgress is set, meaning the AI's
                // end-of-turn moves may still be running. The same check is repeated in every
                // scenario below.
                if (context.endTurnInProgress) {
                    return false;
                }

                return true;
            },

            actions = new List<System.Func<bool>>()
            {
                () =>
                {
                    // The AI moves under test happen as part of ending this turn, so the next
                    // action only inspects the outcome.
                    clickButton("EndTurnBtn");
                    return true;
                },

                 () =>
                {
                    // The expected sector is passed as a Vector2 of (x, y); ending at (3,3) shows
                    // the unit skipped the player's town at (0,0).
                    AssertUnitLoc(unit1, new Vector2(3f, 3f), "Unit targetted wrong town");
                    return true;
                },
            },

        });

        testList.Add(new TestDefinition()
        {
            label = "Test AI doesn't seek own town",
            setup = () =>
            {
                // This time the AI already owns (0,0) and the player owns (3,3) and (7,7), so the
                // unit's own town is not a valid target.
                giveTownToPlayer(0, 0, getAIPlayer(1));
                giveTownToPlayer(3, 3, context.playerManager.getCurrentPlayer());
                giveTownToPlayer(7, 7, context.playerManager.getCurrentPlayer());


                unit1 = createAIUnit(1, 2, new Dictionary<string, int>() { { "Infantry", 30 } });
                unit1.GetComponent<UnitBehaviour>().setMovesRemaining(3);

            },

            alwaysCheck = () =>
            {
                if (context.endTurnInProgress) {
                    return false;
                }

                return true;
            },

            actions = new List<System.Func<bool>>()
            {
                () =>
                {
                    clickButton("EndTurnBtn");
                    return true;
                },

                 () =>
                {
                    // Same expected end point as the first scenario, but here (3,3) is a player
                    // town rather than the player's (0,0) being the alternative.
                    AssertUnitLoc(unit1, new Vector2(3f, 3f), "Unit targetted wrong town");
                    return true;
                },
            },

        });

        testList.Add(new TestDefinition()
        {
            label = "Test unit will seek multiple targets in turn, if possible",
            setup = () =>
            {
                // Only (9,9) belongs to the player, so (3,3) and (0,0) are left for the AI to take
                // one after the other.
                giveTownToPlayer(9, 9, context.playerManager.getCurrentPlayer());

                unit1 = createAIUnit(4, 4, new Dictionary<string, int>() { { "Infantry", 30 } });
                // Six moves from (4,4) are enough to take (3,3) and then go on to (0,0). A unit
                // that stopped after one capture would fail the location check below.
                unit1.GetComponent<UnitBehaviour>().setMovesRemaining(6);

            },

            alwaysCheck = () =>
            {
                if (context.endTurnInProgress) {
                    return false;
                }

                return true;
            },

            actions = new List<System.Func<bool>>()
            {
                () =>
                {
                    clickButton("EndTurnBtn");
                    return true;
                },

                 () =>
                {
                    // Ending at (0,0) with two AI towns means the unit took (3,3) first and then
                    // kept going with its remaining moves.
                    AssertUnitLoc(unit1, new Vector2(0f, 0f), "Unit 1 in wrong sector");

                    // This setup gives the AI no towns, so a count of 2 matches the two captures
                    // traced above.
                    List<GameObject> aiTowns = context.townManager.getTownsForPlayer(getAIPlayer(1));
                    Assert(aiTowns.Count == 2, "Expected 2 captured towns for AI, but got " + aiTowns.Count);
                    return true;
                },
            },

        });

        testList.Add(new TestDefinition()
        {
            label = "Test enemy town can be targeted twice",
            setup = () =>
            {
                // The AI holds (0,0) and each other listed town is the player's, guarded by the
                // 100-strength player units created below.
                giveTownToPlayer(0, 0, getAIPlayer(1));
                giveTownToPlayer(3, 3, context.playerManager.getCurrentPlayer());
                giveTownToPlayer(7, 7, context.playerManager.getCurrentPlayer());
                giveTownToPlayer(9, 9, context.playerManager.getCurrentPlayer());


                // unit1 at (4,3) and unit2 at (2,3) sit on either side of the player's (3,3). Each
                // has one move, so both AI units can reach that same town in one move.
                unit1 = createAIUnit(4, 3, new Dictionary<string, int>() { { "Infantry", 100 } });
                unit1.GetComponent<UnitBehaviour>().setMovesRemaining(1);
                unit2 = createAIUnit(2, 3, new Dictionary<string, int>() { { "Infantry", 60 } });
                unit2.GetComponent<UnitBehaviour>().setMovesRemaining(1);
                // unit3 sits on the AI's own town with default moves; no assertion in this
                // scenario reads it.
                unit3 = createAIUnit(0, 0, new Dictionary<string, int>() { { "Infantry", 75 } });

                // Kept in playerUnit1 so its losses can be checked after combat; the defenders of
                // (7,7) and (9,9) are not referenced again.
                playerUnit1 = createPlayerUnit(3, 3, new Dictionary<string, int>() { { "Infantry", 100 } });
                createPlayerUnit(7, 7, new Dictionary<string, int>() { { "Infantry", 100 } });
                createPlayerUnit(9, 9, new Dictionary<string, int>() { { "Infantry", 100 } });
            },

            alwaysCheck = () =>
            {
                if (context.endTurnInProgress) {
                    return false;
                }

                return true;
            },

            actions = new List<System.Func<bool>>()
            {
                () =>
                {
                    clickButton("EndTurnBtn");
                    return true;
                },

                 () =>
                {
                    // Both attackers are expected to stay in their starting sectors rather than
                    // enter (3,3). Combat is confirmed by the strength checks instead of by
                    // position.
                    AssertUnitLoc(unit1, new Vector2(4f, 3f), "Unit 1 did not move to attack enemy");
                    AssertUnitLoc(unit2, new Vector2(2f, 3f), "Unit 2 did not move to attack enemy");
                    // totalUnitStr falls below the setup values of 100 and 60 only if the units
                    // lost strength, and the 100-strength defender is checked the same way.
                    Assert(unit1.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr() < 100, "Unit 1 suffered no losses - did combat occur?");
                    Assert(unit2.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr() < 60, "Unit 1 suffered no losses - did combat occur?");

                    Assert(playerUnit1.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr() < 100, "Player Unit 1 suffered no losses - did combat occur?");

                    return true;
                },
            },

        });

        testList.Add(new TestDefinition()
        {
            label = "Test unit doesn't seek second town after failing to reach first",
            setup = () =>
            {
                // The outer towns get 1000-strength defenders while (3,3) gets only 50, so (3,3)
                // is the most weakly held of the three player towns.
                giveTownToPlayer(0, 0, context.playerManager.getCurrentPlayer());
                giveTownToPlayer(3, 3, context.playerManager.getCurrentPlayer());
                giveTownToPlayer(9, 9, context.playerManager.getCurrentPlayer());

                createPlayerUnit(0, 0, new Dictionary<string, int>() { { "Infantry", 1000 } });
                playerUnit1 = createPlayerUnit(3, 3, new Dictionary<string, int>() { { "Infantry", 50 } });
                createPlayerUnit(9, 9, new Dictionary<string, int>() { { "Infantry", 1000 } });


                // Starting at (4,9) with six moves, the 30-strength unit is expected to stop at
                // (5,7) rather than carry on toward another town.
                unit1 = createAIUnit(4, 9, new Dictionary<string, int>() { { "Infantry", 30 } });
                unit1.GetComponent<UnitBehaviour>().setMovesRemaining(6);

            },

            alwaysCheck = () =>
            {
                if (context.endTurnInProgress) {
                    return false;
                }

                return true;
            },

            actions = new List<System.Func<bool>>()
            {
                () =>
                {
                    clickButton("EndTurnBtn");
                    return true;
                },

                 () =>
                {
                    AssertUnitLoc(unit1, new Vector2(5f, 7f), "Unit 1 in wrong sector");
                    return true;
                },
            },

        });

        testList.Add(new TestDefinition()
        {
            label = "Test two units don't seek same town unecessarily",
            setup = () =>
            {
                // The AI owns both (0,0) and (3,3), so neither counts as a target for the two
                // units.
                giveTownToPlayer(0, 0, getAIPlayer(1));
                giveTownToPlayer(3, 3, getAIPlayer(1));


                // Neither unit gets setMovesRemaining, so both use whatever move allowance
                // createAIUnit gives them.
                unit1 = createAIUnit(0, 8, new Dictionary<string, int>() { { "Infantry", 30 } });
                unit2 = createAIUnit(1, 7, new Dictionary<string, int>() { { "Infantry", 30 } });
 
            },

            alwaysCheck = () =>
            {
                if (context.endTurnInProgress) {
                    return false;
                }

                return true;
            },

            actions = new List<System.Func<bool>>()
            {
                () =>
                {
                    clickButton("EndTurnBtn");
                    return true;
                },

                 () =>
                {

                    // unit1 goes from (0,8) to (5,9) and unit2 from (1,7) to (6,7). Both move five
                    // columns, but they are expected on different rows rather than converging on
                    // one sector.
                    AssertUnitLoc(unit1, new Vector2(5f, 9f), "Unit 1 in wrong sector");
                    AssertUnitLoc(unit2, new Vector2(6f, 7f), "Unit 2 in wrong sector");
                    return true;
                },

            },

        });

        testList.Add(new TestDefinition()
        {
            label = "Test three units don't seek same towns unecessarily",
            setup = () =>
            {
                // (0,0) is the only town handed to the player here.
                giveTownToPlayer(0, 0, context.playerManager.getCurrentPlayer());
                
                // unit1 at (4,4) and unit2 at (7,6) each get one move, enough for the single step
                // to (3,3) and (7,7). unit3 at (6,5) keeps default moves and is expected to end up
                // somewhere else.
                unit1 = createAIUnit(4, 4, new Dictionary<string, int>() { { "Infantry", 30 } });
                unit1.GetComponent<UnitBehaviour>().setMovesRemaining(1);
                unit2 = createAIUnit(7, 6, new Dictionary<string, int>() { { "Infantry", 30 } });
                unit2.GetComponent<UnitBehaviour>().setMovesRemaining(1);
                unit3 = createAIUnit(6, 5, new Dictionary<string, int>() { { "Infantry", 30 } });

            },

            alwaysCheck = () =>
            {
                if (context.endTurnInProgress) {
                    return false;
                }

                return true;
            },

            actions = new List<System.Func<bool>>()
            {
                () =>
                {
                    clickButton("EndTurnBtn");
                    return true;
                },

                 () =>
                {

                    AssertUnitLoc(unit1, new Vector2(3f, 3f), "Unit 1 in wrong sector");
                    AssertUnitLoc(unit2, new Vector2(7f, 7f), "Unit 2 in wrong sector");
                    // With (3,3) and (7,7) taken by the one-move units, unit3 is expected at
                    // (1,1), diagonally next to the player's (0,0).
                    AssertUnitLoc(unit3, new Vector2(1f, 1f), "Unit 3 in wrong sector");
                    return true;
                },

            },

        });

        testList.Add(new TestDefinition()
        {
            label = "Test attacking units don't move more than once",
            setup = () =>
            {
                giveTownToPlayer(0, 0, context.playerManager.getCurrentPlayer());
                giveTownToPlayer(3, 3, context.playerManager.getCurrentPlayer());
                giveTownToPlayer(7, 7, context.playerManager.getCurrentPlayer());

                
                // A 5-strength defender at (3,3) faces the 200-strength AI unit next to it at
                // (4,3), while (0,0) and (7,7) remain as further player towns.
                playerUnit1 = createPlayerUnit(3, 3, new Dictionary<string, int>() { { "Infantry", 5 } });

                // No setMovesRemaining call, so unit1 has its default moves and could in principle
                // go on past (3,3).
                unit1 = createAIUnit(4, 3, new Dictionary<string, int>() { { "Infantry", 200 } });

                

            },

            alwaysCheck = () =>
            {
                if (context.endTurnInProgress) {
                    return false;
                }

                return true;
            },

            actions = new List<System.Func<bool>>()
            {
                () =>
                {
                    clickButton("EndTurnBtn");
                    return true;
                },

                 () =>
                {
                    // Ending on (3,3) despite default moves and two other player towns means the
                    // attack was the unit's only move this turn.
                    AssertUnitLoc(unit1, new Vector2(3f, 3f), "Unit 1 in wrong sector");
                    
                    return true;
                },
            },

        });

        testList.Add(new TestDefinition()
        {
            label = "Test overlapping targets, one unit has multiple targets",
            setup = () =>
            {
                // Only (9,9) is the player's; unit1 at (0,1) has default moves while unit2 at
                // (2,3) gets one move.
                giveTownToPlayer(9, 9, context.playerManager.getCurrentPlayer());
                unit1 = createAIUnit(0, 1, new Dictionary<string, int>() { { "Infantry", 30 } });
                unit2 = createAIUnit(2, 3, new Dictionary<string, int>() { { "Infantry", 30 } });
                unit2.GetComponent<UnitBehaviour>().setMovesRemaining(1);

            },

            alwaysCheck = () =>
            {
                if (context.endTurnInProgress) {
                    return false;
                }

                return true;
            },

            actions = new List<System.Func<bool>>()
            {
                () =>
                {
                    clickButton("EndTurnBtn");
                    return true;
                },

                 () =>
                {
                    // unit1 goes from (0,1) to (3,7) and unit2 from (2,3) to (3,3). The AI town
                    // count is checked as well, because positions alone don't show which towns
                    // were taken.
                    AssertUnitLoc(unit1, new Vector2(3f, 7f), "Unit 1 in wrong sector");
                    AssertUnitLoc(unit2, new Vector2(3f, 3f), "Unit 2 in wrong sector");

                    List<GameObject> aiTowns = context.townManager.getTownsForPlayer(getAIPlayer(1));
                    Assert(aiTowns.Count == 2, "Expected 2 captured towns for AI, but got " + aiTowns.Count);
                    return true;
                },

            },

        });

        testList.Add(new TestDefinition()
        {
            label = "Test overlapping targets, two units have multiple targets",
            setup = () =>
            {
                giveTownToPlayer(9, 9, context.playerManager.getCurrentPlayer());
                unit1 = createAIUnit(0, 1, new Dictionary<string, int>() { { "Infantry", 30 } });
                // Unlike the previous scenario, unit2 keeps its default moves, and a 1000-strength
                // player unit guards (9,9) below.
                unit2 = createAIUnit(2, 3, new Dictionary<string, int>() { { "Infantry", 30 } });
               
                createPlayerUnit(9, 9, new Dictionary<string, int>() { { "Infantry", 1000 } });

            },

            alwaysCheck = () =>
            {
                if (context.endTurnInProgress) {
                    return false;
                }

                return true;
            },

            actions = new List<System.Func<bool>>()
            {
                () =>
                {
                    clickButton("EndTurnBtn");
                    return true;
                },

                 () =>
                {
                    AssertUnitLoc(unit1, new Vector2(3f, 7f), "Unit 1 in wrong sector");
                    // With more moves, unit2 is expected past (3,3) at (5,7), while the AI still
                    // ends with two towns.
                    AssertUnitLoc(unit2, new Vector2(5f, 7f), "Unit 2 in wrong sector");

                    List<GameObject> aiTowns = context.townManager.getTownsForPlayer(getAIPlayer(1));
                    Assert(aiTowns.Count == 2, "Expected 2 captured towns for AI, but got " + aiTowns.Count);
                    return true;
                },
            },

        });

        testList.Add(new TestDefinition()
        {
            label = "Test overlapping targets, three units have multiple targets",
            setup = () =>
            {
                giveTownToPlayer(9, 9, context.playerManager.getCurrentPlayer());
                // unit1 and unit3 get six moves and unit2 gets one. unit2 starts at (1,0), a
                // single step from (0,0).
                unit1 = createAIUnit(0, 1, new Dictionary<string, int>() { { "Infantry", 30 } });
                unit1.GetComponent<UnitBehaviour>().setMovesRemaining(6);


                unit2 = createAIUnit(1, 0, new Dictionary<string, int>() { { "Infantry", 30 } });
                unit2.GetComponent<UnitBehaviour>().setMovesRemaining(1);


                unit3 = createAIUnit(0, 2, new Dictionary<string, int>() { { "Infantry", 30 } });
                unit3.GetComponent<UnitBehaviour>().setMovesRemaining(6);


            },

            alwaysCheck = () =>
            {
                if (context.endTurnInProgress) {
                    return false;
                }

                return true;
            },

            actions = new List<System.Func<bool>>()
            {
                () =>
                {
                    clickButton("EndTurnBtn");
                    return true;
                },

                 () =>
                {
                    // unit2 spends its one move on (0,0), and the two six-move units are expected
                    // in different sectors, (3,6) and (4,4).
                    AssertUnitLoc(unit1, new Vector2(3f, 6f), "Unit 1 in wrong sector");
                    AssertUnitLoc(unit2, new Vector2(0f, 0f), "Unit 2 in wrong sector");
                    AssertUnitLoc(unit3, new Vector2(4f, 4f), "Unit 3 in wrong sector");

                    List<GameObject> aiTowns = context.townManager.getTownsForPlayer(getAIPlayer(1));
                    Assert(aiTowns.Count == 2, "Expected 2 captured towns for AI, but got " + aiTowns.Count);
                    return true;
                },

            },

        });

        testList.Add(new TestDefinition()
        {
            label = "Move unit if no targets can be found",
            setup = () =>
            {
                // Every player town is held by a 1000-strength unit against the 30-strength AI
                // unit at (5,5).
                giveTownToPlayer(0, 0, context.playerManager.getCurrentPlayer());
                giveTownToPlayer(3, 3, context.playerManager.getCurrentPlayer());
                giveTownToPlayer(7, 7, context.playerManager.getCurrentPlayer());
                giveTownToPlayer(9, 9, context.playerManager.getCurrentPlayer());

                createPlayerUnit(0, 0, new Dictionary<string, int>() { { "Infantry", 1000 } });
                createPlayerUnit(3, 3, new Dictionary<string, int>() { { "Infantry", 1000 } });
                createPlayerUnit(7, 7, new Dictionary<string, int>() { { "Infantry", 1000 } });
                createPlayerUnit(9, 9, new Dictionary<string, int>() { { "Infantry", 1000 } });

                unit1 = createAIUnit(5, 5, new Dictionary<string, int>() { { "Infantry", 30 } });
            },

            alwaysCheck = () =>
            {
                if (context.endTurnInProgress) {
                    return false;
                }

                return true;
            },

            actions = new List<System.Func<bool>>()
            {
                () =>
                {
                    clickButton("EndTurnBtn");
                    return true;
                },

                 () =>
                {
                    // Even with every town heavily guarded, the AI unit is expected to leave (5,5)
                    // and end at (4,3).
                    AssertUnitLoc(unit1, new Vector2(4f, 3f), "Unit 1 was not moved");
                    return true;
                },
            },

        });


        testList.Add(new TestDefinition()
        {
            label = "Test AI will target enemy units",
            setup = () =>
            {
                giveTownToPlayer(0, 0, context.playerManager.getCurrentPlayer());
                giveTownToPlayer(3, 3, context.playerManager.getCurrentPlayer());
                giveTownToPlayer(7, 7, context.playerManager.getCurrentPlayer());

                // (0,0) gets a 100-strength defender and the other towns 1000. A separate
                // 30-strength player unit stands at (1,1), right next to the AI unit at (1,2).
                createPlayerUnit(0, 0, new Dictionary<string, int>() { { "Infantry", 100 } });
                createPlayerUnit(3, 3, new Dictionary<string, int>() { { "Infantry", 1000 } });
                createPlayerUnit(7, 7, new Dictionary<string, int>() { { "Infantry", 1000 } });

                createPlayerUnit(1, 1, new Dictionary<string, int>() { { "Infantry", 30 } });

                unit1 = createAIUnit(1, 2, new Dictionary<string, int>() { { "Infantry", 100 } });
            },

            alwaysCheck = () =>
            {
                if (context.endTurnInProgress) {
                    return false;
                }

                return true;
            },

            actions = new List<System.Func<bool>>()
            {
                () =>
                {
                    clickButton("EndTurnBtn");
                    return true;
                },

                 () =>
                {
                    // Ending on (1,1) means the AI unit went for the lone player unit rather than
                    // a town.
                    AssertUnitLoc(unit1, new Vector2(1f, 1f), "Unit didn't target enemy unit");
                    return true;
                },
            },

        });

        testList.Add(new TestDefinition()
        {
            label = "Test AI prefers to target towns over units",
            setup = () =>
            {
                giveTownToPlayer(0, 0, context.playerManager.getCurrentPlayer());
                giveTownToPlayer(3, 3, context.playerManager.getCurrentPlayer());
                giveTownToPlayer(7, 7, context.playerManager.getCurrentPlayer());

                // The only change from the previous scenario is that (0,0) is defended by 30
                // instead of 100, and the expected end point moves from (1,1) to (0,0).
                createPlayerUnit(0, 0, new Dictionary<string, int>() { { "Infantry", 30 } });
                createPlayerUnit(3, 3, new Dictionary<string, int>() { { "Infantry", 1000 } });
                createPlayerUnit(7, 7, new Dictionary<string, int>() { { "Infantry", 1000 } });

                createPlayerUnit(1, 1, new Dictionary<string, int>() { { "Infantry", 30 } });

                unit1 = createAIUnit(1, 2, new Dictionary<string, int>() { { "Infantry", 100 } });
            },

            alwaysCheck = () =>
            {
                if (context.endTurnInProgress) {
                    return false;
                }

                return true;
            },

            actions = new List<System.Func<bool>>()
            {
                () =>
                {
                    clickButton("EndTurnBtn");
                    return true;
                },

                 () =>
                {
                    AssertUnitLoc(unit1, new Vector2(0f, 0f), "Unit didn't target enemy town");
                    return true;
                },
            },

        });

        testList.Add(new TestDefinition()
        {
            label = "Test AI doesn't merge units unnecessarily",
            setup = () =>
            {
                // The AI owns (0,0), and the player's (7,7) and (9,9) are held by 90 and 50
                // strength respectively.
                giveTownToPlayer(0, 0, getAIPlayer(1));

                giveTownToPlayer(7, 7, getPlayer());
                giveTownToPlayer(9, 9, getPlayer());

                createPlayerUnit(7, 7, new Dictionary<string, int>() { { "Infantry", 90 } });
                createPlayerUnit(9, 9, new Dictionary<string, int>() { { "Infantry", 50 } });


                // unit1 has 100 strength at (2,0) with three moves; unit2 has 40 strength at (3,2)
                // with default moves.
                unit1 = createAIUnit(2, 0, new Dictionary<string, int>() { { "Infantry", 100 } });
                unit1.GetComponent<UnitBehaviour>().setMovesRemaining(3);
                unit2 = createAIUnit(3, 2, new Dictionary<string, int>() { { "Infantry", 40 } });

                // Recruitment is turned off so new AI units cannot change the unit count checked
                // below.
                context.DEBUG_doRecruitment = false;


            },

            alwaysCheck = () =>
            {
                if (context.endTurnInProgress) {
                    return false;
                }

                return true;
            },

            actions = new List<System.Func<bool>>()
            {
                () =>
                {
                    clickButton("EndTurnBtn");
                    return true;
                },

                 () =>
                {
                    // Two AI units after the turn means no merge happened. unit1 is expected on
                    // (3,2), the sector unit2 started in, which both assertions allow only because
                    // unit2 is expected to have moved on to (5,7).
                    AssertEqual(context.unitManager.getUnitsForPlayer(getAIPlayer(1)).Count, 2, "AI player has wrong number of units");
                    AssertUnitLoc(unit1, new Vector2(3f, 2f), "Unit1 in wrong loc");
                    AssertUnitLoc(unit2, new Vector2(5f, 7f), "Unit2 in wrong loc");

                    return true;
                }
            },

        });



        testList.Add(new TestDefinition()
        {
            label = "Test AI doesn't merge units unnecessarily 2",
            setup = () =>
            {
                // Differs from the previous scenario in that the AI also owns (3,3) and unit2 has
                // 60 strength instead of 40.
                giveTownToPlayer(0, 0, getAIPlayer(1));
                giveTownToPlayer(3, 3, getAIPlayer(1));

                giveTownToPlayer(7, 7, getPlayer());
                giveTownToPlayer(9, 9, getPlayer());


                unit1 = createAIUnit(2, 0, new Dictionary<string, int>() { { "Infantry", 100 } });
                unit1.GetComponent<UnitBehaviour>().setMovesRemaining(3);
                unit2 = createAIUnit(3, 2, new Dictionary<string, int>() { { "Infantry", 60 } });

                createPlayerUnit(7, 7, new Dictionary<string, int>() { { "Infantry", 90 } });
                createPlayerUnit(9, 9, new Dictionary<string, int>() { { "Infantry", 50 } });


                context.DEBUG_doRecruitment = false;


            },

            alwaysCheck = () =>
            {
                if (context.endTurnInProgress) {
                    return false;
                }

                return true;
            },

            actions = new List<System.Func<bool>>()
            {
                () =>
                {
                    clickButton("EndTurnBtn");
                    return true;
                },

                 () =>
                {
                    AssertEqual(context.unitManager.getUnitsForPlayer(getAIPlayer(1)).Count, 2, "AI player has wrong number of units");
                    // Here unit1 is expected at (2,1), one row from its start, instead of (3,2),
                    // and the unit count again shows no merge.
                    AssertUnitLoc(unit1, new Vector2(2f, 1f), "Unit1 in wrong location");
                    AssertUnitLoc(unit2, new Vector2(5f, 7f), "Unit2 in wrong location");
                    

                    return true;
                }
            },

        });

        testList.Add(new TestDefinition()
        {
            label = "Test AI movement take into account blocked sectors",
            setup = () =>
            {
                // (0,0) is the player's and is also occupied by a player unit created below.
                giveTownToPlayer(0, 0, context.playerManager.getCurrentPlayer());

                unit1 = createAIUnit(2, 2, new Dictionary<string, int>() { { "Infantry", 30 } });
                unit1.GetComponent<UnitBehaviour>().setMovesRemaining(3);

                // Player units stand at (3,1), (3,2), (2,3) and (2,4) around the AI unit at (2,2),
                // plus one on (0,0).
                createPlayerUnit(0, 0, new Dictionary<string, int>() { { "Cavalry", 70 } });
                createPlayerUnit(3, 1, new Dictionary<string, int>() { { "Cavalry", 70 } });
                createPlayerUnit(3, 2, new Dictionary<string, int>() { { "Archers", 100 } });
                createPlayerUnit(2, 3, new Dictionary<string, int>() { { "Archers", 100 } });
                createPlayerUnit(2, 4, new Dictionary<string, int>() { { "Infantry", 200 } });


            },

            alwaysCheck = () =>
            {
                if (context.endTurnInProgress)
                {
                    return false;
                }

                return true;
            },

            actions = new List<System.Func<bool>>()
            {
                () =>
                {
                    clickButton("EndTurnBtn");
                    return true;
                },

                 () =>
                {
                    // (1,5) lies beyond the player units at (2,3) and (2,4), so the three-move
                    // path expected here goes around the occupied sectors.
                    AssertUnitLoc(unit1, new Vector2(1f, 5f), "Unit 1 did not move around enemy units as expected");
                    return true;
                },
            },

        });


        testList.Add(new TestDefinition()
        {
            label = "Test AI seek calculations handle targets that can't be reached",
            setup = () =>
            {
                giveTownToPlayer(0, 0, context.playerManager.getCurrentPlayer());

                // The AI unit at (8,3) has default moves, and the only player town is (0,0).
                unit1 = createAIUnit(8, 3, new Dictionary<string, int>() { { "Infantry", 30 } });

                
                // Player units at (9,0) and (9,1) are the units this scenario's label calls
                // unreachable.
                createPlayerUnit(9, 0, new Dictionary<string, int>() { { "Cavalry", 70 } });
                createPlayerUnit(9, 1, new Dictionary<string, int>() { { "Infantry", 200 } });


            },

            alwaysCheck = () =>
            {
                if (context.endTurnInProgress)
                {
                    return false;
                }

                return true;
            },

            actions = new List<System.Func<bool>>()
            {
                () =>
                {
                    clickButton("EndTurnBtn");
                    return true;
                },

                 () =>
                {
                    // Expected at (4,3): four columns lower on the same row, away from the player
                    // units at x = 9.
                    AssertUnitLoc(unit1, new Vector2(4f, 3f), "Unit 1 did not move around enemy units as expected");
                    return true;
                },
            },

        });


        testList.Add(new TestDefinition()
        {
            label = "Test AI seek calculations handle targets that can't be reached (unallocted units/no target)",
            setup = () =>
            {
                giveTownToPlayer(0, 0, context.playerManager.getCurrentPlayer());

                // The AI unit starts at (9,0) with a 100-strength cavalry unit at (9,1) beside it.
                unit1 = createAIUnit(9, 0, new Dictionary<string, int>() { { "Infantry", 30 } });
                createPlayerUnit(9, 1, new Dictionary<string, int>() { { "Cavalry", 100 } });
            },

            alwaysCheck = () =>
            {
                if (context.endTurnInProgress)
                {
                    return false;
                }

                return true;
            },

            actions = new List<System.Func<bool>>()
            {
                () =>
                {
                    clickButton("EndTurnBtn");
                    return true;
                },

                 () =>
                {
                    // The unit is expected to stay at (9,0), covering the case where seeking
                    // leaves it with no target.
                    AssertUnitLoc(unit1, new Vector2(9f, 0f), "Unit 1 moved unexpectedly");
                    return true;
                },
            },

        });

        testList.Add(new TestDefinition()
        {
            label = "Test blocked sectors do no prevent AI units moving",
            setup = () =>
            {
                giveTownToPlayer(0, 0, context.playerManager.getCurrentPlayer());

                

                // Two AI units start at (9,0) and (9,1) with default moves, and this setup places
                // no player units.
                unit1 = createAIUnit(9, 0, new Dictionary<string, int>() { { "Infantry", 30 } });
                unit2 = createAIUnit(9, 1, new Dictionary<string, int>() { { "Infantry", 30 } });


            },

            alwaysCheck = () =>
            {
                if (context.endTurnInProgress)
                {
                    return false;
                }

                return true;
            },

            actions = new List<System.Func<bool>>()
            {
                () =>
                {
                    clickButton("EndTurnBtn");
                    return true;
                },

                 () =>
                {
                    // Both units are expected to leave their starting sectors: unit1 to (9,2) and
                    // unit2 to (8,3).
                    AssertUnitLoc(unit1, new Vector2(9f, 2f), "Unit 1 did not move to expected sector");
                    AssertUnitLoc(unit2, new Vector2(8f, 3f), "Unit 2 did not move to expected sector");
                    return true;
                },
            },

        });

        // By this point 20 scenarios are in testList, so 20 is both the zero-based index of the
        // scenario added next and the one-based position of the one just added.
        skipTests.Add(20);

        testList.Add(new TestDefinition()
        {
            label = "Test blocked sectors do no prevent AI units moving when first unit has no target",
            setup = () =>
            {
                // All four player towns get 200-strength defenders, and the AI's unit1 matches
                // them at 200 with seven moves.
                giveTownToPlayer(0, 0, context.playerManager.getCurrentPlayer());
                giveTownToPlayer(3, 3, context.playerManager.getCurrentPlayer());
                giveTownToPlayer(7, 7, context.playerManager.getCurrentPlayer());
                giveTownToPlayer(9, 9, context.playerManager.getCurrentPlayer());

                createPlayerUnit(0, 0, new Dictionary<string, int>() { { "Infantry", 200 } });
                createPlayerUnit(3, 3, new Dictionary<string, int>() { { "Infantry", 200 } });
                createPlayerUnit(7, 7, new Dictionary<string, int>() { { "Infantry", 200 } });
                createPlayerUnit(9, 9, new Dictionary<string, int>() { { "Infantry", 200 } });


                unit1 = createAIUnit(9, 0, new Dictionary<string, int>() { { "Infantry", 200 } });
                unit1.GetComponent<UnitBehaviour>().setMovesRemaining(7);


                // unit2 has 30 strength and default moves, starting right next to unit1.
                unit2 = createAIUnit(9, 1, new Dictionary<string, int>() { { "Infantry", 30 } });


            },

            alwaysCheck = () =>
            {
                if (context.endTurnInProgress)
                {
                    return false;
                }

                return true;
            },

            actions = new List<System.Func<bool>>()
            {
                () =>
                {
                    clickButton("EndTurnBtn");
                    return true;
                },

                 () =>
                {
                    // unit1 is expected to end on (9,1), the sector unit2 started in, which both
                    // assertions allow only because unit2 is expected at (8,3).
                    AssertUnitLoc(unit1, new Vector2(9f, 1f), "Unit 1 did not move to expected sector");
                    AssertUnitLoc(unit2, new Vector2(8f, 3f), "Unit 2 did not move to expected sector");
                    return true;
                },
            },

        });

    }

   

}
