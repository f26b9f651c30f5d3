/*
 * Builds small boards in which AI player 1 faces the human player, lets the AI play one turn, then
 * checks where AI units ended up, how strong they are and which side owns key sectors. Each
 * TestDefinition places towns and units in setup. Its alwaysCheck returns false while
 * context.endTurnInProgress is set, and its actions run in order: the first clicks EndTurnBtn and
 * the second inspects the board. The unit fields carry GameObjects from a scenario's setup into
 * that scenario's checking step. All scenarios are queued in Start on testList, which is inherited
 * from TestStdIntBase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using IntegrationTest;

/// <summary>
/// DynamicTest puts this class in the "int_tests" group, and Timeout(60) sets the limit the test
/// runner applies to it.
/// </summary>
[DynamicTest("int_tests")]
[Timeout(60)]
public class TestAIDecision : TestStdIntBase
{
	/// <summary>
	/// Holds an AI unit made in setup so the checking step can find it again; some setups assign it
	/// several times, so only the last unit assigned in that setup is kept.
	/// </summary>
	private GameObject unit1;
	private GameObject unit2;
	private GameObject unit3;
	
	/// <summary>
	/// Unity calls Start once before the first frame, so every scenario is queued before the runner
	/// starts on testList.
	/// </summary>
	void Start()
  {
		// Both AI towns start with 100-strength defenders and one player unit of 100 stands next
		// to (0,0); afterwards each defender must be at 57 and the AI must have four units, up
		// from two, so 43 has left each defender.
		testList.Add(new TestDefinition() {
			label = "Test max defence requirements are honoured",
			setup = () => {
				//AI #1 town
				giveTownToPlayer(0, 0, getAIPlayer(1));
				//AI #1 town
				giveTownToPlayer(3, 3, getAIPlayer(1));
				//AI Defender #1
				unit1 = createAIUnit(0, 0, new Dictionary<string, int> {
					{ "Infantry" , 100 },
				});
				//AI Defender #2
				unit3 = createAIUnit(3, 3, new Dictionary<string, int> {
					{ "Infantry" , 100 },
				});
				//Attack force #1
				createPlayerUnit(0, 1, new Dictionary<string, int> {
					{ "Infantry" , 100 },
				});
				// The expected strengths and counts below assume no recruitment this turn, so the
				// flag is switched off here.
				context.DEBUG_doRecruitment = false;
			},
			alwaysCheck =	() => {
				// Returning false while an end of turn is still running keeps the checks from
				// reading a board the AI is still changing.
				if (context.endTurnInProgress) 
					return false;
				return true;
			},
			actions = new List<Func<bool>> { 
				() => {
					// Ends the human turn so that AI player 1 takes its turn before the next
					// action runs.
					clickButton("EndTurnBtn");		
					return true;
				}, () => {					
					// getUnitAt returns the GameObject now in that sector, not the unit made in
					// setup, so the unit's strength is read fresh.
					GameObject newUnit = getUnitAt(0, 0);
					Assert(
						newUnit.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr() == 57,
						"Expected def unit 1 strength of 57 but got " + newUnit.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr()
					);
					
					newUnit = getUnitAt(3, 3);
					Assert(
						newUnit.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr() == 57,
						"Expected def unit 2 strength of 57 but got " + newUnit.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr()
					);
					
					// Four units means two new units were split off during the turn, since
					// recruitment is off and the AI began with two.
					int count = context.unitManager.getUnitsForPlayer(getAIPlayer(1)).Count;
					AssertEqual(count, 4, "Wrong number of units");
					 
					return true;
				}
			}
		});
		
		// AI towns (0,0) and (9,9) hold 100 each, AI town (7,7) is empty, and the player's town
		// (3,3) has only 2 infantry while 98 infantry threaten (0,0); the AI is expected to send
		// 25 from (0,0), leaving 75 there.
		testList.Add(new TestDefinition() {
			label = "Test AI prefers attack over defence",
			setup = () => {
				//AI #1 town
				giveTownToPlayer(0, 0, getAIPlayer(1));
				//AI #1 town
				giveTownToPlayer(7, 7, getAIPlayer(1));
				//AI #1 town
				giveTownToPlayer(9, 9, getAIPlayer(1));
				//Towns belonging to player one, with their units
				giveTownToPlayer(3, 3, context.playerManager.getCurrentPlayer());
				

				//AI Defender #1
				unit1 = createAIUnit(0, 0, new Dictionary<string, int> {
					{ "Infantry" , 100 },
				});
				//AI Defender #2
				unit1 = createAIUnit(9, 9, new Dictionary<string, int> {
					{ "Infantry" , 100 },
				});
				
				//Attack force #1
				createPlayerUnit(0, 1, new Dictionary<string, int> {
					{ "Infantry" , 98 },
				});
				//Defence force #1
				createPlayerUnit(3, 3, new Dictionary<string, int> {
					{ "Infantry" , 2 },
				});
				
				context.DEBUG_doRecruitment = false;
			},
			alwaysCheck =	() => {
				if (context.endTurnInProgress) 
					return false;
				return true;
			},
			actions = new List<Func<bool>> { 
				//End AI #1 turn
				() => {
					clickButton("EndTurnBtn");		
					return true;
				}, () => {					
					GameObject newUnit = getUnitAt(0, 0);					
					Assert(
						newUnit.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr() == 75,
						"Expected def unit 1 strength of 75 but got " + newUnit.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr()
					);
					
					// Whatever unit now occupies the player's town must have 25 or less, which
					// matches the 100 − 75 = 25 split off from (0,0).
					newUnit = getUnitAt(3, 3);
					Assert(
						newUnit.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr() <= 25,
						"Expected def unit 2 strength of 25 but got " + newUnit.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr()
					);
					
					// Three units, up from two, means exactly one detachment was created.
					int count = context.unitManager.getUnitsForPlayer(getAIPlayer(1)).Count;
					Assert(count == 3, "Wrong number of units");
					 
					return true;
				}
			}
		});
		
		
		
		// AI towns (0,0) and (3,3) hold 20 each, and an AI field unit of 110 sits at (3,5); the
		// player has 100 next to (0,0), 20 in town (7,7) and 80 in town (9,9).
		testList.Add(new TestDefinition() {
			label = "Test reinforcements not sent for defence when attack is needed",
			setup = () => {
				//Towns belonging to AI player 1, with their units
				giveTownToPlayer(0, 0, getAIPlayer(1));
				giveTownToPlayer(3, 3, getAIPlayer(1));
				//Player 1 towns
				giveTownToPlayer(7, 7, context.playerManager.getCurrentPlayer()); 
				giveTownToPlayer(9, 9, context.playerManager.getCurrentPlayer());
				
				unit1 = createAIUnit(0, 0, new Dictionary<string, int> {
					{ "Infantry" , 20 },
				});
				unit1 = createAIUnit(3, 3, new Dictionary<string, int> {
					{ "Infantry" , 20 },
				});
				unit1 = createAIUnit(3, 5, new Dictionary<string, int> {
					{ "Infantry" , 110 },
				});
				//Player units
				createPlayerUnit(0, 1, new Dictionary<string, int> {
					{ "Infantry" , 100 },
				});
				createPlayerUnit(7, 7, new Dictionary<string, int> {
					{ "Infantry" , 20 },
				});
				createPlayerUnit(9, 9, new Dictionary<string, int> {
					{ "Infantry" , 80 },
				});
				context.DEBUG_doRecruitment = false;
			},
			alwaysCheck =	() => {
				if (context.endTurnInProgress) 
					return false;
				return true;
			},
			actions = new List<Func<bool>> { 
				//End AI #1 turn
				() => {
					clickButton("EndTurnBtn");		
					return true;
				}, () => {					
					// Each AI town must rise from 20 to 40, a total of 40 taken from the 110 unit.
					GameObject newUnit = getUnitAt(0, 0);					
					Assert(
						newUnit.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr() == 40,
						"Expected def unit 1 strength of 40 but got " + newUnit.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr()
					);
					
					newUnit = getUnitAt(3, 3);
					Assert(
						newUnit.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr() == 40,
						"Expected def unit 2 strength of 40 but got " + newUnit.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr()
					);
					
					// The unit in the player's weakly held town (7,7), which had 20, must now
					// belong to AI player 1.
					newUnit = getUnitAt(7, 7);
					Assert(
						newUnit.GetComponent<UnitBehaviour>().owner == getAIPlayer(1),
						"AI player has captured town"
					);
					
					// With the count still three, the AI units are the two town defenders and the
					// one unit at (7,7).
					int count = context.unitManager.getUnitsForPlayer(getAIPlayer(1)).Count;
					Assert(count == 3, "Wrong number of units");					
					return true;
				}
			}
		});

		// The AI holds (0,0) with 20 and has a field unit of 80 at (2,2); the player holds town
		// (3,3) with 20 and has 150 next to (0,0).
		testList.Add(new TestDefinition() {
			label = "Test reinforcements are sent even when attack is possible",
			setup = () => {
				//Towns belonging to AI player 1, with their units
				giveTownToPlayer(0, 0, getAIPlayer(1));
				giveTownToPlayer(7, 7, getAIPlayer(1));
				giveTownToPlayer(9, 9, getAIPlayer(1));
				//Towns belonging to player one, with their units
				giveTownToPlayer(3, 3, context.playerManager.getCurrentPlayer());
				
				unit1 = createAIUnit(0, 0, new Dictionary<string, int> {
					{ "Infantry" , 20 },
				});
				unit1 = createAIUnit(2, 2, new Dictionary<string, int> {
					{ "Infantry" , 80 },
				});
				createPlayerUnit(0, 1, new Dictionary<string, int> {
					{ "Infantry" , 150 },
				});
				createPlayerUnit(3, 3, new Dictionary<string, int> {
					{ "Infantry" , 20 },
				});
				context.DEBUG_doRecruitment = false;
			},
			alwaysCheck =	() => {
				if (context.endTurnInProgress) 
					return false;
				return true;
			},
			actions = new List<Func<bool>> { 
				//End AI #1 turn
				() => {
					clickButton("EndTurnBtn");		
					return true;
				}, () => {					
					// 68 means the defender at (0,0) gained 48 from the 80 unit, which leaves 32
					// for the move on (3,3), within the 40 limit checked next.
					GameObject newUnit = getUnitAt(0, 0);					
					Assert(
						newUnit.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr() == 68,
						"Expected def unit 1 strength of 68 but got " + newUnit.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr()
					);
					
					newUnit = getUnitAt(3, 3);
					Assert(
						newUnit.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr() <= 40,
						"Expected def unit 2 strength of <= 40 but got " + newUnit.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr()
					);
										
					// Two units means the reinforcement merged into the defender at (0,0) and one
					// other unit remains.
					int count = context.unitManager.getUnitsForPlayer(getAIPlayer(1)).Count;
					Assert(count == 2, "Wrong number of units");					
					return true;
				}
			}
		});
		
		// The AI has 100 at its town (0,0) and 30 at (1,3), and a player unit of 100 stands at
		// (3,5); recruitment is not switched off in this scenario.
		testList.Add(new TestDefinition() {
			label = "Test AI doesn't leave newly captured town undefended",
			setup = () => {
				//Towns belonging to AI player 1, with their units
				giveTownToPlayer(0, 0, getAIPlayer(1));
				//Towns belonging to player one, with their units
				giveTownToPlayer(9, 9, context.playerManager.getCurrentPlayer());
				
				unit1 = createAIUnit(1, 3, new Dictionary<string, int> {
					{ "Infantry" , 30 },
				});
				unit2 = createAIUnit(0, 0, new Dictionary<string, int> {
					{ "Infantry" , 100 },
				});
				createPlayerUnit(3, 5, new Dictionary<string, int> {
					{ "Infantry" , 100 },
				});
			},
			alwaysCheck =	() => {
				if (context.endTurnInProgress) 
					return false;
				return true;
			},
			actions = new List<Func<bool>> { 
				//End AI #1 turn
				() => {
					clickButton("EndTurnBtn");		
					return true;
				}, () => {					
					// The 30-strength unit must end its turn at (3,3).
					AssertUnitLoc(unit1, new Vector2(3, 3), "Unit is not defending newly captured town");				
					return true;
				}
			}
		});
		
		// AI town (0,0) is empty, AI unit 100 is at (1,2), and a player unit of 200 stands at
		// (2,0) beside that town.
		testList.Add(new TestDefinition() {
			label = "Test AI captures neutral town where necessary",
			setup = () => {
				//Towns belonging to AI player 1, with their units
				giveTownToPlayer(0, 0, getAIPlayer(1));
				//Towns belonging to player one, with their units
				giveTownToPlayer(9, 9, context.playerManager.getCurrentPlayer());
				
				unit1 = createAIUnit(1, 2, new Dictionary<string, int> {
					{ "Infantry" , 100 },
				});
				createPlayerUnit(2, 0, new Dictionary<string, int> {
					{ "Infantry" , 200 },
				});
			},
			alwaysCheck =	() => {
				if (context.endTurnInProgress) 
					return false;
				return true;
			},
			actions = new List<Func<bool>> { 
				//End AI #1 turn
				() => {
					clickButton("EndTurnBtn");		
					return true;
				}, () => {	
					// A count of two, up from the single town given in setup, shows the AI gained
					// a town this turn.
					List<GameObject> towns = context.townManager.getTownsForPlayer(getAIPlayer(1));
					AssertEqual(towns.Count, 2, "AI player did not capture neutral town");

					// The 100 unit must return to guard (0,0) from the nearby 200-strength player
					// unit, while a split-off unit must be holding (3,3).
					AssertUnitLoc(unit1, new Vector2(0, 0), "Unit 1 did not move to defend town");
					
					GameObject newUnit = getUnitAt(3, 3);					
					Assert(
						newUnit.GetComponent<UnitBehaviour>().owner == getAIPlayer(1),
						"AI did not split off unit to target neutral town"
					);
					return true;
				}
			}
		});
		
		// The AI owns no town here; its 30-strength unit at (2,2) is ringed by player units at
		// (3,1), (3,2), (2,3) and (2,4).
		testList.Add(new TestDefinition() {
			label = "Test AI decisions take into account blocked sectors",
			setup = () => {
				//Towns belonging to player one, with their units
				giveTownToPlayer(9, 9, context.playerManager.getCurrentPlayer());
				
				//Create an AI unit in range of neutral towns 
				unit1 = createAIUnit(2, 2, new Dictionary<string, int> {
					{ "Infantry" , 30 },
				});
				//Make sure the unit is blocked by nearby sectors
				unit1.GetComponent<UnitBehaviour>().setMovesRemaining(3);
				
				createPlayerUnit(3, 1, new Dictionary<string, int> {
					{ "Cavalry" , 70 },
				});
				createPlayerUnit(3, 2, new Dictionary<string, int> {
					{ "Archers" , 100 },
				});
				createPlayerUnit(2, 3, new Dictionary<string, int> {
					{ "Archers" , 100 },
				});
				createPlayerUnit(2, 4, new Dictionary<string, int> {
					{ "Infantry" , 200 },
				});
				
			},
			alwaysCheck =	() => {
				if (context.endTurnInProgress) 
					return false;
				return true;
			},
			actions = new List<Func<bool>> { 
				//End AI #1 turn
				() => {
					clickButton("EndTurnBtn");		
					return true;
				}, () => {	
					// With only three moves and the nearby sectors occupied, the unit must pick
					// (0,0) as its target.
					AssertUnitLoc(unit1, new Vector2(0, 0), "Unit 1 did not seek best town");					
					return true;
				}
			}
		});
		
		// Strengths run into the thousands: AI unit1 of 11000 at (0,1) sits next to the player's
		// town (0,0), which holds 10000, while AI towns (3,3) and (7,7) hold 14000 and 3500 and
		// face 8000-strength player units.
		testList.Add(new TestDefinition() {
			label = "Test AI prefers nearby towns, even if heavily defended (so long as they are beatable)",
			setup = () => {
				//Towns belonging to AI player 1, with their units
				giveTownToPlayer(3, 3, getAIPlayer(1));
				giveTownToPlayer(7, 7, getAIPlayer(1));
				//Towns belonging to player one, with their units
				giveTownToPlayer(0, 0, getPlayer());
				giveTownToPlayer(9, 9, getPlayer());
				
				unit1 = createAIUnit(0, 1, new Dictionary<string, int> {
					{ "Infantry" , 11000 },
				});
				createAIUnit(3, 3, new Dictionary<string, int> {
					{ "Infantry" , 14000 },
				});
				createAIUnit(7, 7, new Dictionary<string, int> {
					{ "Infantry" , 3500 },
				});
				
				// Keeps the player's town defender so the check can see whether it lost strength.
				unit2 = createPlayerUnit(0, 0, new Dictionary<string, int> {
					{ "Infantry" , 10000 },
				});
				createPlayerUnit(7, 6, new Dictionary<string, int> {
					{ "Infantry" , 8000 },
				});
				createPlayerUnit(2, 3, new Dictionary<string, int> {
					{ "Infantry" , 8000 },
				});
			},
			alwaysCheck =	() => {
				if (context.endTurnInProgress) 
					return false;
				return true;
			},
			actions = new List<Func<bool>> { 
				//End AI #1 turn
				() => {
					clickButton("EndTurnBtn");		
					return true;
				}, () => {	
					List<GameObject> towns = context.townManager.getTownsForPlayer(getAIPlayer(1));
					
					// unit1 must still be at (0,1) after the turn.
					AssertUnitLoc(unit1, new Vector2(0, 1), "Unit 1 still in same sector");
					
					// Both sides must end below their start (11000 to under 9000, 10000 to under
					// 8000), which shows that unit1 fought the defender of (0,0).
					Assert(unit1.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr() < 9000,
						"Unit1 was not in combat");
					Assert(unit2.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr() < 8000,
						"Unit2 was not in combat");					
					return true;
				}
			}
		});
	}
}
