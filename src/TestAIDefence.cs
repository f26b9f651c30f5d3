/*
 * Integration scenarios for how the AI defends its towns. Start adds one TestDefinition per
 * scenario to testList. Each setup lambda places towns and infantry units on the map for the AI
 * side, getAIPlayer(1), and for the current human player. The first action ends the turn by
 * clicking EndTurnBtn, and the second checks where AI units stand, what orders they hold and their
 * total strength. Each check also counts the AI player's units, because a merge lowers that count
 * and a split raises it. The alwaysCheck lambdas return false while context.endTurnInProgress is
 * set, which marks the state as not ready until the turn has finished.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Registered in the int_tests group with a timeout of 60.
/// </summary>
[IntegrationTest.DynamicTestAttribute("int_tests")]
[IntegrationTest.Timeout(60)]
public class TestAIDefence : TestStdIntBase
{
	// AI units
	GameObject unit1;
	/// <summary>
	/// Set in each scenario's setup and read back in its checks. Where a merge is expected, the
	/// checks look the unit up by sector with getUnitAt instead, since any one of the merged
	/// objects could be the one left standing.
	/// </summary>
	GameObject unit2;
	GameObject unit3;

	// Player units
	GameObject playerUnit1;
	GameObject playerUnit2;

	public TestAIDefence() {}

	/// <summary>
	/// Only registers the scenarios, in the order they are listed. Nothing in this class runs them,
	/// and the fields are reassigned by each setup.
	/// </summary>
	void Start() 
	{
		testList.Add(
			new TestDefinition
			{
				label = "Test reinforcements are sent to town where necessary",
				setup = () =>
				{
					// The AI owns only the town at (0,0). Its units of 10, 30 and 30 infantry
					// total 70, and every player town nearby holds 1000, so the check expects all
					// 70 gathered at (0,0).
					giveTownToPlayer(0,0,getAIPlayer(1));
					// Create some AI units nearby, of differing strengths, and 
					// one from the opposition
					// Give some towns to the player
					// Create opposition units nearby
					unit1 = createAIUnit(0, 0, new Dictionary<string, int>() { { "Infantry", 10 } });
					unit2 = createAIUnit(3, 4, new Dictionary<string, int>() { { "Infantry", 30 } });
					unit3 = createAIUnit(3, 2, new Dictionary<string, int>() { { "Infantry", 30 } });

					giveTownToPlayer(3, 3, context.playerManager.getCurrentPlayer());
					giveTownToPlayer(7,7,context.playerManager.getCurrentPlayer());
					giveTownToPlayer(9,9,context.playerManager.getCurrentPlayer());

					createPlayerUnit(3, 3, new Dictionary<string, int>() { { "Infantry", 1000 } });
					createPlayerUnit(7, 7, new Dictionary<string, int>() { { "Infantry", 1000 } });
					createPlayerUnit(9, 9, new Dictionary<string, int>() { { "Infantry", 1000 } });

					// Turned off so that the exact counts and strengths asserted after the turn
					// are not changed by newly recruited units. Every scenario in this file does
					// the same.
					context.DEBUG_doRecruitment = false;
				},
				alwaysCheck = () =>
				{
					// Returning false while the end-turn flag is set keeps the assertions from
					// being judged part-way through the AI's turn.
					if(context.endTurnInProgress) return false;
					return true;
				},
				actions = new List<Func<bool>>
				{
					() =>
					{
						// Returning true marks this step as done at once. The wait for the turn to
						// finish comes from alwaysCheck, not from this action.
						clickButton("EndTurnBtn");
						return true;
					},
					() =>
					{
						// unit1 should be merged with unit2 & unit3 & given defend town order

						var unitAI = getUnitAt(0, 0);
						// Expects 10 + 30 + 30 = 70 in one unit at (0,0) with the DefendTown
						// order. The count of 1 below shows unit2 and unit3 were absorbed, not
						// just moved beside it.
						AssertUnitLoc(unitAI, new Vector2(0,0), "Unit 2 in wrong sector");
						Assert(unitAI.GetComponent<UnitBehaviour>().aiState.currentOrder == UnitAIState.Order.DefendTown,"Unit 2 has incorrect orders");
						Assert(unitAI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr()==70,"Expected Unit 2 strength of 70 but got "+unitAI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr());

                        // Check there are no excess units
                        var unitsAI = context.unitManager.getUnitsForPlayer(getAIPlayer(1));
                        Assert(unitsAI.Count == 1, "Wrong number of units - units not merged?");

						return true;
					}
				}
			}
		);
		testList.Add(
			new TestDefinition
			{
				label = "Test reinforcements are split out before sending to town",
				setup = () =>
				{
					// This time, we add a general dump town to test splitting from
					giveTownToPlayer(0,0,getAIPlayer(1));
					// (3,3) is now also an AI town. It already holds the 100-strong unit created
					// below, and the other AI units bring 10, 200 and 30, so the AI has 340 in
					// all. The only player unit near an AI town is the 100 placed at (0,1).
					giveTownToPlayer(3,3,getAIPlayer(1));
					// Create some AI units nearby, of differing strengths, and 
					// one from the opposition
					// Give some towns to the player
					// Create opposition units nearby
					unit1 = createAIUnit(0, 0, new Dictionary<string, int>() { { "Infantry", 10 } });
					unit2 = createAIUnit(3, 4, new Dictionary<string, int>() { { "Infantry", 200 } });
					unit3 = createAIUnit(3, 2, new Dictionary<string, int>() { { "Infantry", 30 } });
					createAIUnit(3, 3, new Dictionary<string, int>() { { "Infantry", 100 } });

					playerUnit1 = createPlayerUnit(0, 1, new Dictionary<string, int>() { { "Infantry", 100 } });

					giveTownToPlayer(7,7,context.playerManager.getCurrentPlayer());
					giveTownToPlayer(9,9,context.playerManager.getCurrentPlayer());

					createPlayerUnit(7, 7, new Dictionary<string, int>() { { "Infantry", 1000 } });
					createPlayerUnit(9, 9, new Dictionary<string, int>() { { "Infantry", 1000 } });

					context.DEBUG_doRecruitment = false;
				},
				alwaysCheck = () =>
				{
					if(context.endTurnInProgress) return false;
					return true;
				},
				actions = new List<Func<bool>>
				{
					() =>
					{
						clickButton("EndTurnBtn");
						return true;
					},
					() =>
					{
						// Both towns must end at exactly 100 with DefendTown. With three AI units
						// in total, 340 − 100 − 100 = 140 is held by the third unit, which the
						// count below shows was split off rather than merged in.
						var unit1AI = getUnitAt(0, 0);
						Assert(unit1AI.GetComponent<UnitBehaviour>().aiState.currentOrder == UnitAIState.Order.DefendTown,"Def unit has incorrect orders");
						Assert(unit1AI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr()==100,"Expected def unit strength of 100 but got "+unit1AI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr());
	                    var unit2AI = getUnitAt(3, 3);
						Assert(unit2AI.GetComponent<UnitBehaviour>().aiState.currentOrder == UnitAIState.Order.DefendTown,"Def unit has incorrect orders");
						Assert(unit2AI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr()==100,"Expected def unit 2 strength of 100 but got "+unit2AI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr());
                        
                        // Check there are no excess units
                        var unitsAI = context.unitManager.getUnitsForPlayer(getAIPlayer(1));
                        Assert(unitsAI.Count == 3, "Wrong number of units - units not merged/split?");
						return true;
					}
				}
			}
		);
		testList.Add(
			// As the def town is a small size, we will one unit of it eventually
			// Make sure we're actually left some troops over rather than splitting a town entirely out
			new TestDefinition
			{
				label = "Test split out reinforcments are above the minimum split amount",
				setup = () =>
				{
					// One AI town, with a free unit of 40 at (2,2) facing a player unit of only 19
					// at (0,1).
					giveTownToPlayer(0,0,getAIPlayer(1));
					unit1 = createAIUnit(2, 2, new Dictionary<string, int>() { { "Infantry", 40 } });

					playerUnit1 = createPlayerUnit(0, 1, new Dictionary<string, int>() { { "Infantry", 19 } });

					giveTownToPlayer(7,7,context.playerManager.getCurrentPlayer());
					giveTownToPlayer(9,9,context.playerManager.getCurrentPlayer());

					createPlayerUnit(7, 7, new Dictionary<string, int>() { { "Infantry", 200 } });
					createPlayerUnit(9, 9, new Dictionary<string, int>() { { "Infantry", 200 } });

					context.DEBUG_doRecruitment = false;
				},
				alwaysCheck = () =>
				{
					if(context.endTurnInProgress) return false;
					return true;
				},
				actions = new List<Func<bool>>
				{
					() =>
					{
						clickButton("EndTurnBtn");
						return true;
					},
					() =>
					{
						// The unit count of 2 below means the 40 was divided, with one part
						// holding (0,0) and another part elsewhere.
						var unit1AI = getUnitAt(0, 0);
						// An assignment smaller than the split minimum counts as a failure.
						Assert((unit1AI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr() >= AIController.minUnitSplitSize),"Defending unit is less than minUnitSplitSize");

                        // Check there are no excess units
                        var unitsAI = context.unitManager.getUnitsForPlayer(getAIPlayer(1));
                        Assert(unitsAI.Count == 2, "Wrong number of units - units not merged/split?");
						return true;
					}
				}
			}
		);
		testList.Add(
			new TestDefinition
			{
				label = "Test correct troop numbers set to defend if enemy threatens multiple targets",
				setup = () =>
				{
					// Two AI towns, each holding 50, and a free unit of 200 at (3,2), against a
					// 200-strong player unit at (0,1), beside (0,0).
					giveTownToPlayer(0,0,getAIPlayer(1));
					giveTownToPlayer(3,3,getAIPlayer(1));

					unit1 = createAIUnit(0, 0, new Dictionary<string, int>() { { "Infantry", 50 } });
					unit2 = createAIUnit(3, 3, new Dictionary<string, int>() { { "Infantry", 50 } });
					unit3 = createAIUnit(3, 2, new Dictionary<string, int>() { { "Infantry", 200 } });

					playerUnit1 = createPlayerUnit(0, 1, new Dictionary<string, int>() { { "Infantry", 200 } });

					giveTownToPlayer(7,7,context.playerManager.getCurrentPlayer());
					giveTownToPlayer(9,9,context.playerManager.getCurrentPlayer());

					createPlayerUnit(7, 7, new Dictionary<string, int>() { { "Infantry", 1000 } });
					createPlayerUnit(9, 9, new Dictionary<string, int>() { { "Infantry", 1000 } });

					context.DEBUG_doRecruitment = false;
				},
				alwaysCheck = () =>
				{
					if(context.endTurnInProgress) return false;
					return true;
				},
				actions = new List<Func<bool>>
				{
					() =>
					{
						clickButton("EndTurnBtn");
						return true;
					},
					() =>
					{
						// The 300 in total must end up as 100 at (0,0) and 200 at (3,3), the
						// second with DefendTown. Only 2 AI units remain, so the free 200 is fully
						// spread into the two garrisons.
						var unit1AI = getUnitAt(0, 0);
						Assert(unit1AI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr()==100,"Expected Def unit 1 strength of 100 but got "+unit1AI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr());
						var unit2AI = getUnitAt(3, 3);
						Assert(unit2AI.GetComponent<UnitBehaviour>().aiState.currentOrder == UnitAIState.Order.DefendTown,"Unit has incorrect orders");
						Assert(unit2AI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr()==200,"Expected Unit strength of 200 but got "+unit2AI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr());

						// Check there are no excess units
						var unitsAI = context.unitManager.getUnitsForPlayer(getAIPlayer(1));
						Assert(unitsAI.Count == 2, "Wrong number of units - units not merged/split?");
							
						return true;
					}
				}
			}
		);
		testList.Add(
			new TestDefinition
			{
				label = "Test higher value town gets more reinforcements",
				setup = () =>
				{
					giveTownToPlayer(0,0,getAIPlayer(1));
					giveTownToPlayer(3, 3, getAIPlayer(1));

					// Neither AI town has a garrison, and the single free unit of 180 at (3,2) is
					// all the AI can share out.
					unit1 = createAIUnit(3, 2, new Dictionary<string, int>() { { "Infantry", 180 } });

					playerUnit1 = createPlayerUnit(0, 1, new Dictionary<string, int>() { { "Infantry", 100 } });

					giveTownToPlayer(7,7,context.playerManager.getCurrentPlayer());
					giveTownToPlayer(9,9,context.playerManager.getCurrentPlayer());

					createPlayerUnit(7, 7, new Dictionary<string, int>() { { "Infantry", 1000 } });
					createPlayerUnit(9, 9, new Dictionary<string, int>() { { "Infantry", 1000 } });

					context.DEBUG_doRecruitment = false;
				},
				alwaysCheck = () =>
				{
					if(context.endTurnInProgress) return false;
					return true;
				},
				actions = new List<Func<bool>>
				{
					() =>
					{
						clickButton("EndTurnBtn");
						return true;
					},
					() =>
					{
						// The 180 must be divided as 80 for (0,0) and 100 for (3,3), so (3,3),
						// named the higher-value town in the label, receives the larger part.
						var unit1AI = getUnitAt(0, 0);
						Assert(unit1AI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr()==80,"Expected Def unit 1 strength of 75 but got "+unit1AI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr());
						var unit2AI = getUnitAt(3, 3);
						Assert(unit2AI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr()==100,"Expected Unit strength of 105 but got "+unit2AI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr());

						// Check there are no excess units
						var unitsAI = context.unitManager.getUnitsForPlayer(getAIPlayer(1));
						Assert(unitsAI.Count == 2, "Wrong number of units");
						return true;
					}
				}
			}
		);
		testList.Add(
			new TestDefinition 
			{
				label = "Test higher value gets excess units from lower value town",
				setup = () =>
				{
					giveTownToPlayer(0,0,getAIPlayer(1));
					giveTownToPlayer(3,3,getAIPlayer(1));

					// (0,0) starts with 100 and (3,3) with 75, against a player unit of 100 at
					// (0,1).
					unit1 = createAIUnit(0, 0, new Dictionary<string, int>() { { "Infantry", 100 } });
					unit2 = createAIUnit(3, 3, new Dictionary<string, int>() { { "Infantry", 75 } });

					playerUnit1 = createPlayerUnit(0, 1, new Dictionary<string, int>() { { "Infantry", 100 } });

					giveTownToPlayer(7,7,context.playerManager.getCurrentPlayer());
					giveTownToPlayer(9,9,context.playerManager.getCurrentPlayer());

					createPlayerUnit(7, 7, new Dictionary<string, int>() { { "Infantry", 1000 } });
					createPlayerUnit(9, 9, new Dictionary<string, int>() { { "Infantry", 1000 } });
				
					context.DEBUG_doRecruitment = false;
				},
				alwaysCheck = () =>
				{
					if(context.endTurnInProgress) return false;
					return true;
				},
				actions = new List<Func<bool>>
				{
					() =>
					{
						clickButton("EndTurnBtn");
						return true;
					},
					() =>
					{
						// The garrisons swap sizes: (0,0) ends with 75 and (3,3) with 100. With
						// the 175 total and the unit count of 2 unchanged, that means 25 moved
						// from (0,0) to (3,3).
						var unit1AI = getUnitAt(0, 0);
						Assert(unit1AI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr()==75,"Expected Def unit 1 strength of 75 but got "+unit1AI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr());
						var unit2AI = getUnitAt(3, 3);
						Assert(unit2AI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr()==100,"Expected Unit strength of 100 but got "+unit2AI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr());

						// Check there are no excess units
						var unitsAI = context.unitManager.getUnitsForPlayer(getAIPlayer(1));
						Assert(unitsAI.Count == 2, "Wrong number of units");
						return true;
					}
				}
			}
		);
		testList.Add(
			new TestDefinition
			{
				label = "Test reinforcements not sent if some are available in the town",
				setup = () =>
				{
					giveTownToPlayer(0,0,getAIPlayer(1));
					giveTownToPlayer(3,3,getAIPlayer(1));

					// (0,0) already holds 100 against the 100 at (0,1), and (3,3) holds 100, so
					// the 25 at (0,3) is the only spare strength.
					unit1 = createAIUnit(0, 0, new Dictionary<string, int>() { { "Infantry", 100 } });
					unit2 = createAIUnit(0, 3, new Dictionary<string, int>() { { "Infantry", 25 } });
					unit3 = createAIUnit(3, 3, new Dictionary<string, int>() { { "Infantry", 100 } });

					playerUnit1 = createPlayerUnit(0, 1, new Dictionary<string, int>() { { "Infantry", 100 } });

					giveTownToPlayer(7,7,context.playerManager.getCurrentPlayer());
					giveTownToPlayer(9,9,context.playerManager.getCurrentPlayer());

					createPlayerUnit(7, 7, new Dictionary<string, int>() { { "Infantry", 1000 } });
					createPlayerUnit(9, 9, new Dictionary<string, int>() { { "Infantry", 1000 } });
				
					context.DEBUG_doRecruitment = false;
				},
				alwaysCheck = () =>
				{
					if(context.endTurnInProgress) return false;
					return true;
				},
				actions = new List<Func<bool>>
				{
					() =>
					{
						clickButton("EndTurnBtn");
						return true;
					},
					() =>
					{
						// The fields are used directly because no merge is expected. unit1 stays
						// at (0,0) with its 100, and unit2 keeps its 25 but ends at (5,7), in
						// neither AI town. The count of 3 confirms all three units still exist.
						AssertUnitLoc(unit1, new Vector2(0,0), "Unit 1 in wrong sector");
						Assert(unit1.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr()==100,"Expected unit 1 strength of 100 but got "+unit1.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr());
						AssertUnitLoc(unit2, new Vector2(5,7), "Unit 2 in wrong sector");
						Assert(unit2.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr()==25,"Expected Unit 2 strength of 25 but got "+unit2.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr());

						// Check there are no excess units
						var unitsAI = context.unitManager.getUnitsForPlayer(getAIPlayer(1));
						Assert(unitsAI.Count == 3, "Wrong number of units");
						return true;
					}
				}
			}
		);
		testList.Add(
			new TestDefinition
			{
				label = "Test reinforcements min reinforcements sent to highest value town",
				setup = () =>
				{
					giveTownToPlayer(0,0,getAIPlayer(1));
					giveTownToPlayer(3, 3, getAIPlayer(1));

					// Both towns hold 50, and a free 25 sits at (1,2). Only (0,0) has a player
					// unit of 100 beside it.
					unit1 = createAIUnit(0, 0, new Dictionary<string, int>() { { "Infantry", 50 } });
					unit2 = createAIUnit(3, 3, new Dictionary<string, int>() { { "Infantry", 50 } });
					unit3 = createAIUnit(1, 2, new Dictionary<string, int>() { { "Infantry", 25 } });

					playerUnit1 = createPlayerUnit(0, 1, new Dictionary<string, int>() { { "Infantry", 100 } });

					giveTownToPlayer(7,7,context.playerManager.getCurrentPlayer());
					giveTownToPlayer(9,9,context.playerManager.getCurrentPlayer());

					createPlayerUnit(7, 7, new Dictionary<string, int>() { { "Infantry", 1000 } });
					createPlayerUnit(9, 9, new Dictionary<string, int>() { { "Infantry", 1000 } });
				
					context.DEBUG_doRecruitment = false;
				},
				alwaysCheck = () =>
				{
					if(context.endTurnInProgress) return false;
					return true;
				},
				actions = new List<Func<bool>>
				{
					() =>
					{
						clickButton("EndTurnBtn");
						return true;
					},
					() =>
					{
						// (0,0) stays at 50 and (3,3) rises from 50 to 75. The whole 25 went to
						// (3,3), not to the threatened town, and the count of 2 shows it merged
						// there.
						var unit1AI = getUnitAt(0, 0);
						Assert(unit1AI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr()==50,"Expected def unit 1 strength of 50 but got "+unit1AI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr());
						var unit2AI = getUnitAt(3, 3);
						Assert(unit2AI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr()==75,"Expected Unit 2 strength of 75 but got "+unit2AI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr());

						// Check there are no excess units
						var unitsAI = context.unitManager.getUnitsForPlayer(getAIPlayer(1));
						Assert(unitsAI.Count == 2, "Wrong number of units");

						return true;
					}
				}
			}
		);
		testList.Add(
			new TestDefinition
			{
				label = "Test town with large defecit is considered low value",
				setup = () =>
				{
					giveTownToPlayer(0,0,getAIPlayer(1));
					giveTownToPlayer(3, 3, getAIPlayer(1));

					// (3,3) is an AI town with no garrison. (0,0) has 50 against the player's 100
					// at (0,1), a shortfall of 50, and a free 25 waits at (1,2).
					unit1 = createAIUnit(0, 0, new Dictionary<string, int>() { { "Infantry", 50 } });
					unit3 = createAIUnit(1, 2, new Dictionary<string, int>() { { "Infantry", 25 } });

					createPlayerUnit(0, 1, new Dictionary<string, int>() { { "Infantry", 100 } });

					giveTownToPlayer(7,7,context.playerManager.getCurrentPlayer());
					giveTownToPlayer(9,9,context.playerManager.getCurrentPlayer());

					createPlayerUnit(7, 7, new Dictionary<string, int>() { { "Infantry", 1000 } });
					createPlayerUnit(9, 9, new Dictionary<string, int>() { { "Infantry", 1000 } });

					context.DEBUG_doRecruitment = false;
				},
				alwaysCheck = () =>
				{
					if(context.endTurnInProgress) return false;
					return true;
				},
				actions = new List<Func<bool>>
				{
					() =>
					{
						clickButton("EndTurnBtn");
						return true;
					},
					() =>
					{
						// (0,0) is left at 50 and the free 25 becomes the garrison of (3,3). The
						// town short by 50 gets nothing, and the empty town is filled instead.
						var unit1AI = getUnitAt(0, 0);
						Assert(unit1AI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr()==50,"Expected def unit 1 strength of 75 but got "+unit1AI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr());
						var unit2AI = getUnitAt(3, 3);
						Assert(unit2AI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr()==25,"Expected def unit 2 strength of 25 but got "+unit2AI.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr());

						// Check there are no excess units
						var unitsAI = context.unitManager.getUnitsForPlayer(getAIPlayer(1));
						Assert(unitsAI.Count == 2, "Wrong number of units");
						return true;
					}
				}
			}
		);

		testList.Add(
			new TestDefinition{
				label = "Test excess defence units are split off",
				setup = () =>
				{
					// Create an AI town, and dump a large number of units at it
					// which would be far more than enough to defend it (enough for
					// a full redistribution), then check excess are split out and
					// sent on (e.g. to another town needing them)

					giveTownToPlayer(0, 0, getAIPlayer(1));

					// Create some AI units nearby, of 1 large unit
					unit1 = createAIUnit(0, 0, new Dictionary<string, int>{
						{"Infantry", 300}
					});

					// The only player unit near the AI town is this 100, which sets the defence
					// need that unit1's 300 far exceeds.
					playerUnit1 = createPlayerUnit(0, 1, new Dictionary<string, int>{
						{"Infantry", 100}
					});

					// Give some towns to the player
					giveTownToPlayer(7,7,context.playerManager.getCurrentPlayer());
					// The two distant player towns are each guarded by 1000, as in every scenario
					// here.
					giveTownToPlayer(9,9,context.playerManager.getCurrentPlayer());

					// Create player units nearby
					createPlayerUnit(7, 7, new Dictionary<string, int>{
						{"Infantry", 1000}
					});
					createPlayerUnit(9, 9, new Dictionary<string, int>{
						{"Infantry", 1000}
					});
				
					// Recruitment is off, so the unit and town counts checked below change only
					// through splits, moves and captures during the turn.
					context.DEBUG_doRecruitment = false;
				},
				alwaysCheck = () =>
				{
					// The checks below wait on this until the end-turn flag clears.
					if(context.endTurnInProgress) return false;
					return true;
				},
				actions = new List<Func<bool>>
				{
					() =>
					{
						// End turn
						clickButton("EndTurnBtn");
						// One turn is enough for the split to be expected.
						return true;
					},
					() =>
					{
						// Check units are split out properly and have sensible numbers

						AssertUnitLoc(unit1, new Vector2(0,0), "Unit 1 in wrong sector");
						// unit1 itself must remain the garrison at (0,0), with DefendTown and
						// exactly 100, so 200 of its 300 has left it.
						Assert(unit1.GetComponent<UnitBehaviour>().aiState.currentOrder == UnitAIState.Order.DefendTown,"Unit 1 has incorrect orders");
						Assert(unit1.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr()==100,"Expected Unit 1 strength of 100 but got "+unit1.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr());

						// Count the units and towns AI has
						var unitsAI = context.unitManager.getUnitsForPlayer(getAIPlayer(1));
						// Three AI units means the excess 200 was split into two new units, not
						// kept as one.
						Assert(unitsAI.Count == 3, "Wrong number of units - new unit not split off?");

						// The AI's town count must rise from the one given in setup to 2, so one
						// of the split-off units gained a town during the turn.
						var townsAI = context.townManager.getTownsForPlayer(getAIPlayer(1));
						Assert(townsAI.Count == 2, "Expected 2 captured towns for AI, but got "+townsAI.Count);

						// Returning true ends the scenario once all assertions have passed.
						return true;
					}
				}
			}
		);
	}
}
