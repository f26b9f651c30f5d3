/*
 * Integration scenarios for how AI units gather before an attack. Every town in these setups
 * belongs to the player, so the AI has only its free units, and the weakest player unit is the
 * obvious target. Each scenario ends one or two turns by clicking EndTurnBtn and then counts the
 * AI player's units to see which of them merged. It also checks the sector of the merged unit and
 * its strength, which is capped at the sum of the units expected to join. alwaysCheck returns
 * false while context.endTurnInProgress is set, so checks are not judged mid-turn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[IntegrationTest.DynamicTestAttribute("int_tests")]
[IntegrationTest.Timeout(60)]
public class TestAIMergeForAttack : TestStdIntBase
{
	// AI units
	GameObject unit1;
	GameObject unit2;
	GameObject unit3;
	// Player units
	GameObject playerUnit1;



	public TestAIMergeForAttack() {}

	void Start() 
	{
		testList.Add(
			new TestDefinition
			{
				label = "Test merge for attack",
				setup = () =>
				{
					// The player holds all four towns. The unit at (3,3) has 200, far fewer than
					// the 1000 in each of the others.
					giveTownToPlayer(0,0,context.playerManager.getCurrentPlayer());
					giveTownToPlayer(3, 3, context.playerManager.getCurrentPlayer());

					giveTownToPlayer(7,7,context.playerManager.getCurrentPlayer());
					giveTownToPlayer(9,9,context.playerManager.getCurrentPlayer());

					createPlayerUnit(0, 0, new Dictionary<string, int>() { { "Infantry", 1000 } });
					playerUnit1 = createPlayerUnit(3, 3, new Dictionary<string, int>() { { "Infantry", 200 } });
					createPlayerUnit(7, 7, new Dictionary<string, int>() { { "Infantry", 1000 } });
					createPlayerUnit(9, 9, new Dictionary<string, int>() { { "Infantry", 1000 } });

					// Two AI units of 100 start at (3,6) and (0,3). The check expects them to meet
					// at (2,3).
					unit1 = createAIUnit(3, 6, new Dictionary<string, int>() { { "Infantry", 100 } });
					unit2 = createAIUnit(0, 3, new Dictionary<string, int>() { { "Infantry", 100 } });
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
						// End turn
						clickButton("EndTurnBtn");
						return true;
					},
					() =>
					{
						// Check units have merged when they should

						var unitMerged = getUnitAt(2,3);
						// The bounds accept anything from one unit's 100 up to both units' 200 in
						// the merged unit.
						Assert(unitMerged.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr() <= 200, "Merged unit has wrong strength");
						Assert(unitMerged.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr() >= 100, "Merged unit has wrong strength");

						// Count the units - we should only have one remaining for the AI
		                var unitsAI = context.unitManager.getUnitsForPlayer(getAIPlayer(1));
		                // A single AI unit left shows the two became one.
		                Assert(unitsAI.Count == 1, "Wrong number of units - merge didn't happen?"); 

						// Check player unit still exists and has correct strength, as we don't attack right now
						Assert(playerUnit1.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr() <= 200,"Attacked player unit has wrong strength");

						return true;
					}
				}
			}
		);
		testList.Add(
			new TestDefinition
			{
				label = "Test units more than 1 turn away will merge/attack over 2 turns",
				setup = () =>
				{
					giveTownToPlayer(0,0,context.playerManager.getCurrentPlayer());
					giveTownToPlayer(3, 3, context.playerManager.getCurrentPlayer());

					giveTownToPlayer(7,7,context.playerManager.getCurrentPlayer());
					giveTownToPlayer(9,9,context.playerManager.getCurrentPlayer());

					playerUnit1 = createPlayerUnit(0, 0, new Dictionary<string, int>() { { "Infantry", 200 } });
					createPlayerUnit(3, 3, new Dictionary<string, int>() { { "Infantry", 1000 } });
					createPlayerUnit(7, 7, new Dictionary<string, int>() { { "Infantry", 1000 } });
					createPlayerUnit(9, 9, new Dictionary<string, int>() { { "Infantry", 1000 } });

					// Three AI units of 70 are spread out. The label says they are more than one
					// turn apart, so two end-turn steps follow.
					unit1 = createAIUnit(0, 5, new Dictionary<string, int>() { { "Infantry", 70 } });
					unit2 = createAIUnit(7, 1, new Dictionary<string, int>() { { "Infantry", 70 } });
					unit3 = createAIUnit(6, 0, new Dictionary<string, int>() { { "Infantry", 70 } });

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
						// End turn
						clickButton("EndTurnBtn");
						return true;
					},
					() =>
					{
						// End turn
						clickButton("EndTurnBtn");
						return true;
					},
					() =>
					{
						// Check units have merged when they should

						var unitsAI = context.unitManager.getUnitsForPlayer(getAIPlayer(1));
						// After two turns all three must be one unit at (1,0), with at most 3 × 70
						// = 210.
						Assert(unitsAI.Count== 1, "Wrong number of units - merge didn't happen?");
						AssertUnitLoc(unitsAI[0].gameObject, new Vector2(1,0), "Unit 1 not in rendevous sector");
						Assert(unitsAI[0].unitInfo.totalUnitStr() <= 210, "Merged unit has wrong strength");

						return true;
					}
				}
			}
		);
		testList.Add(
			new TestDefinition
			{
				label = "Test merge for attack, exclude units more than 1 turn away",
				setup = () =>
				{
					giveTownToPlayer(0,0,context.playerManager.getCurrentPlayer());
					giveTownToPlayer(3, 3, context.playerManager.getCurrentPlayer());

					giveTownToPlayer(7,7,context.playerManager.getCurrentPlayer());
					giveTownToPlayer(9,9,context.playerManager.getCurrentPlayer());

					playerUnit1 = createPlayerUnit(0, 0, new Dictionary<string, int>() { { "Infantry", 200 } });
					createPlayerUnit(3, 3, new Dictionary<string, int>() { { "Infantry", 1000 } });
					createPlayerUnit(7, 7, new Dictionary<string, int>() { { "Infantry", 1000 } });
					createPlayerUnit(9, 9, new Dictionary<string, int>() { { "Infantry", 1000 } });

					// Two 120-strong units sit side by side at (4,2) and (4,1), and a 70 is
					// farther off at (7,0). The label says the farther unit must be left out.
					unit1 = createAIUnit(4, 2, new Dictionary<string, int>() { { "Infantry", 120 } });
					unit2 = createAIUnit(4, 1, new Dictionary<string, int>() { { "Infantry", 120 } });
					unit3 = createAIUnit(7, 0, new Dictionary<string, int>() { { "Infantry", 70 } });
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
						// End turn
						clickButton("EndTurnBtn");
						return true;
					},
					() =>
					{
						// Check units have merged when they should

						var unitsAI = context.unitManager.getUnitsForPlayer(getAIPlayer(1));
						// After one turn two AI units remain. The first entry in the list must be
						// the merged pair at (1,0), with at most 2 × 120 = 240.
						Assert(unitsAI.Count== 2, "Wrong number of units - merge didn't happen?");
						AssertUnitLoc(unitsAI[0].gameObject, new Vector2(1,0), "Unit not in rendevous sector");
						Assert(unitsAI[0].unitInfo.totalUnitStr() <= 240, "Merged unit has wrong strength");

						// unit3 must keep its full 70, showing it did not join the merge.
						Assert(unit3.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr() == 70, "Unmerged unit has wrong strength");

						return true;
					}
				}
			}
		);
	}
}
