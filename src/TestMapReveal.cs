/*
 * Checks map reveal with the map hidden: player creation and each cleanup hide every tile from
 * every player, then three list tests place units and compare revealed tile counts, displayed path
 * segments, end positions and moves left. Each test waits in alwaysCheck while any unit is moving,
 * so checks made after a move see where it ended.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[IntegrationTest.DynamicTestAttribute("int_tests")]
[IntegrationTest.Timeout(60)]
public class TestMapReveal : TestStdIntBase {
	private GameObject unit1;

	/// <summary>
	/// Hides the map right after players exist, before any test setup creates units.
	/// </summary>
	protected override void createPlayers(int playerCount) {
		base.createPlayers(playerCount);
		hideMap();
	}
	
	private void hideMap() {
		// Clearing the global flag makes createUnit reveal sectors around each new unit.
		GameConf.instance.mapRevealed = false;
		
		foreach(GameObject tile in context.gridManager.tiles) {
			foreach(Player player in context.playerManager.players) {
				tile.GetComponent<TileBehaviour>().hide(player);
			}
		}
	}

	/// <summary>
	/// Re-hides the map after each test so tiles revealed by one test do not carry into the next
	/// count.
	/// </summary>
	protected override void cleanup() {
		base.cleanup();
		hideMap();
	}


	// Use this for initialization
	void Start () {
		testList.Add(new TestDefinition() {
			setup = delegate() {
				giveTownToPlayer(0, 0, getAIPlayer(1));
				unit1 = createPlayerUnit(9, 9, "Infantry");
			},
			alwaysCheck = delegate () {
				if (context.unitManager.unitMoving != null) {
					return false;
				}
				
				return true;
			},
			actions = new List<Func<bool>>() {
				delegate() {
					// Counts tiles shown before any move; moving one tile to (9,8) is expected to
					// raise it to 11.
					AssertEqual(revealedTileCount(), 7, "Correct revealed tile count");
					
					return true;
				},
				delegate() {
					// Select the unit, hover the target to build a path, then click the target to
					// move.
					clickTile(9, 9);
					hoverTile(9, 8);
					clickTile(9, 8);
					
					return true;
				},
				
				delegate() {
					AssertEqual(revealedTileCount(), 11, "Correct revealed tile count");
					
					return true;
				},
			}
		});
		
		testList.Add(new TestDefinition() {
			label = "Movement cost through hidden sectors considered 1",
			setup = delegate() {
				giveTownToPlayer(0, 0, getAIPlayer(1));
				createPlayerUnit(1, 6, "Infantry");
				unit1 = createPlayerUnit(6, 9, "Infantry");
			},
			alwaysCheck = delegate () {
				if (context.unitManager.unitMoving != null) {
					return false;
				}
				
				return true;
			},
			actions = new List<Func<bool>>() {
				delegate() {
					AssertEqual(revealedTileCount(), 28, "Correct revealed tile count");
					
					return true;
				},
				delegate() {
					// Hovering the far target should show 7 line segments; the unit then stops at
					// (3,5) with no moves left.
					clickTile(6, 9);
					hoverTile(1, 5);
					
					GameObject lines = GameObject.Find("Lines");
					AssertEqual(lines.transform.childCount, 7, "Incorrect number of line segments displayed");

					return true;
				},
				delegate() {
					clickTile(1, 5);
					
					return true;
				},
				
				delegate() {
					AssertUnitLoc(unit1, new Vector2(3, 5), "Unit moved to wrong location");
					AssertEqual(unit1.GetComponent<UnitBehaviour>().movesRemaining(), 0, "unit has wrong number of moves remaining");
					
					return true;
				},
			}
		});
		
		testList.Add(new TestDefinition() {
			label = "Movement into hidden water handled properly",
			setup = delegate() {
				giveTownToPlayer(0, 0, getAIPlayer(1));
				unit1 = createPlayerUnit(5, 1, "Infantry");
			},
			alwaysCheck = delegate () {
				if (context.unitManager.unitMoving != null) {
					return false;
				}
				
				return true;
			},
			actions = new List<Func<bool>>() {
				delegate() {
					// The path to (8,1) shows 3 segments, yet the unit is expected to end at (7,1)
					// with 4 moves left, as the label describes.
					clickTile(5, 1);
					hoverTile(8, 1);
					
					GameObject lines = GameObject.Find("Lines");
					AssertEqual(lines.transform.childCount, 3, "Incorrect number of line segments displayed");
					
					return true;
				},
				delegate() {
					clickTile(8, 1);
					
					return true;
				},
				
				delegate() {
					AssertUnitLoc(unit1, new Vector2(7, 1), "Unit moved to wrong location");
					AssertEqual(unit1.GetComponent<UnitBehaviour>().movesRemaining(), 4, "unit has wrong number of moves remaining");
					
					return true;
				},
			}
		});
	}
}
