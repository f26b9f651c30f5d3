/*
 * Tests unit merging: three list tests move one unit onto another with PathFinder and StartMoving,
 * and one ends the turn with two units sharing a tile. The checks compare the surviving unit's
 * location, unit counts, total strength and moves remaining. The first three tests have no
 * alwaysCheck, so their single action returns false and is retried every waitSize frames until the
 * player has one unit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[IntegrationTest.DynamicTestAttribute("int_tests")]
public class TestMergeUnit : TestStdIntBase {
	/// <summary>
	/// Unit counts the merged unit should have, keyed by unit type.
	/// </summary>
	private Dictionary<string, int> expectedUnitNumbers;
	private GameObject unit1;
	private GameObject unit2;
	
	// Use this for initialization
	void Start () {
		testList.Add(new TestDefinition() {
			label = "Merge basic",
			setup = delegate() {
				unit1 = createPlayerUnit(1, 1, "Infantry");
				unit2 = createPlayerUnit(1, 4, "Archers");
				// A copy of unit1's numbers, so adding Archers leaves the unit itself as it is.
				expectedUnitNumbers = new Dictionary<string, int>(unit1.GetComponent<UnitBehaviour>().unitInfo.unitNumbers);
				expectedUnitNumbers["Archers"] = unit2.GetComponent<UnitBehaviour>().unitInfo.unitNumbers["Archers"];
				
				// Path from unit1's tile to unit2's; moving unit1 along it onto the occupied tile
				// is the merge under test.
				Path<Tile> path = PathFinder.FindPath(unit1.GetComponent<UnitBehaviour>().getTile(), unit2.GetComponent<UnitBehaviour>().getTile(), null, null);
				unit1.GetComponent<UnitBehaviour>().StartMoving(path.GetAsList());
			},
			actions = new List<Func<bool>>() {
				delegate() {
					List<UnitBehaviour> units = context.unitManager.getUnitsForPlayer(context.playerManager.getCurrentPlayer());
					
					// Still two units means the move has not finished; returning false retries at
					// the next interval.
					if (units.Count != 1) {
						return false;
					}
					
					// Looks the tile up by its GameObject name to check that the tile and the unit
					// manager agree on the merged unit.
					GameObject tile = GameObject.Find("tile-1-4");
					GameObject unit = tile.GetComponent<TileBehaviour>().getUnit();
					Assert(unit == units[0].gameObject, "Unit in pos does not match unit in unitManager");
					UnitBehaviour unitBehaviour = unit.GetComponent<UnitBehaviour>();
					
					Assert(unitBehaviour.unitInfo.unitNumbers["Infantry"] == expectedUnitNumbers["Infantry"], "New unit has incorrect number of infantry");
					Assert(unitBehaviour.unitInfo.unitNumbers["Archers"] == expectedUnitNumbers["Archers"], "New unit has incorrect number of archers");
					
					return true;
				},
			}
		});

		testList.Add(new TestDefinition() {
			label = "Merge moves remaining 1",
			setup = delegate() {
				unit1 = createPlayerUnit(2, 2, new Dictionary<string, int>() 
				                         {     
					{ "Infantry", 30 },
				});
				
				unit2 = createPlayerUnit(0, 1, new Dictionary<string, int>() 
				                         {     
					{ "Infantry", 30 },
				});
				// The stationary target has no moves left, and the merged unit is expected to keep
				// 0.
				unit2.GetComponent<UnitBehaviour>().setMovesRemaining(0);

				Path<Tile> path = PathFinder.FindPath(unit1.GetComponent<UnitBehaviour>().getTile(), unit2.GetComponent<UnitBehaviour>().getTile(), null, null);
				unit1.GetComponent<UnitBehaviour>().StartMoving(path.GetAsList());
			},
			actions = new List<Func<bool>>() {
				delegate() {
					List<UnitBehaviour> units = context.unitManager.getUnitsForPlayer(context.playerManager.getCurrentPlayer());

					if (units.Count != 1) {
						return false;
					}
					AssertUnitLoc(units[0].gameObject, new Vector2(0, 1), "Merged unit is in wrong location");
					// Two 30-Infantry units should total strength 60.
					AssertUnitStr(units[0].gameObject, 60, "Merged unit has wrong strength");
					Assert(units[0].movesRemaining() == 0, "Unit has incorrect moves remaining");
					
					return true;
				},
			}
		});
		
		testList.Add(new TestDefinition() {
			label = "Merge moves remaining 2",
			setup = delegate() {
				unit1 = createPlayerUnit(2, 2, new Dictionary<string, int>() 
				                         {     
					{ "Infantry", 30 },
				});
				// The mover starts with 4 moves; after merging into the Cavalry unit, 2 are
				// expected, at strength 120.
				unit1.GetComponent<UnitBehaviour>().setMovesRemaining(4);

				unit2 = createPlayerUnit(0, 1, new Dictionary<string, int>() 
				                         {     
					{ "Cavalry", 30 },
				});

				Path<Tile> path = PathFinder.FindPath(unit1.GetComponent<UnitBehaviour>().getTile(), unit2.GetComponent<UnitBehaviour>().getTile(), null, null);
				unit1.GetComponent<UnitBehaviour>().StartMoving(path.GetAsList());
			},
			actions = new List<Func<bool>>() {
				delegate() {
					List<UnitBehaviour> units = context.unitManager.getUnitsForPlayer(context.playerManager.getCurrentPlayer());
					
					if (units.Count != 1) {
						return false;
					}
					AssertUnitLoc(units[0].gameObject, new Vector2(0, 1), "Merged unit is in wrong location");
					AssertUnitStr(units[0].gameObject, 120, "Merged unit has wrong strength");
					Assert(units[0].movesRemaining() == 2, "Unit has incorrect moves remaining");
					
					return true;
				},
			}
		});

		testList.Add(new TestDefinition() {
			label = "End of turn auto-merge",
			setup = delegate() {
				unit1 = createPlayerUnit(5, 5, new Dictionary<string, int>() 
				                         {     
					{ "Infantry", 50 },
					{ "Archers", 50 },
				});
				// Second unit on unit1's tile; only End Turn is expected to merge them.
				createPlayerUnit(5, 5, new Dictionary<string, int>() 
				                         {     
					{ "Infantry", 50 },
				});
				giveTownToPlayer(9, 9, getAIPlayer(1));
			},
			alwaysCheck = delegate () {
				// Holds off the next action while end-of-turn processing is running.
				if (context.endTurnInProgress) {
					return false;
				}
				
				return true;
			},
			actions = new List<Func<bool>>() {
				delegate() {
					clickButton("EndTurnBtn");					
					return true;
				},
				delegate() {
					List<UnitBehaviour> units = context.unitManager.getUnitsForPlayer(context.playerManager.getCurrentPlayer());
					// One unit should remain and it is unit1, with Infantry 50+50=100 and Archers
					// 50.
					Assert(units.Count == 1, "Units not merged");

					UnitBehaviour unit = unit1.GetComponent<UnitBehaviour>();
					Assert(unit.unitInfo.unitNumbers["Infantry"] == 100, "New unit has incorrect number of infantry");
					Assert(unit.unitInfo.unitNumbers["Archers"] == 50, "New unit has incorrect number of archers");
					
					return true;
				},
			}
		});
	}
}
