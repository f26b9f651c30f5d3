/*
 * Runs one multi-step movement test through the single test field, so the base class passes the
 * run after its last action. Five player units and one AI unit are placed, and each step selects a
 * unit, hovers targets and checks the overlay tile count, the number of path segments under the
 * "Lines" object, or the unit's position and moves left after a move. alwaysCheck holds every step
 * while a unit is moving.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[IntegrationTest.DynamicTestAttribute("int_tests")]
[IntegrationTest.Timeout(60)]
public class TestMovement : TestStdIntBase {
	private GameObject unit1;
	private GameObject unit2;
	private GameObject unit3;
	private GameObject unit4;
	private TileBehaviour startTile;
	
	// Use this for initialization
	void Start () {
		test = new TestDefinition() {
			setup = delegate() {
				unit1 = createPlayerUnit(5, 2, "Infantry");
				unit2 = createPlayerUnit(0, 0, "Infantry");
				createAIUnit(0, 1, "Infantry");
				unit3 = createPlayerUnit(9, 0, "Infantry");
				unit4 = createPlayerUnit(2, 3, "Infantry");
				giveTownToPlayer(3, 3, getAIPlayer(1));
			},
			alwaysCheck = delegate () {
				if (context.unitManager.unitMoving != null) {
					return false;
				}
				
				return true;
			},
			actions = new List<Func<bool>>() {
				delegate() {
					clickTile(unit1.GetComponent<UnitBehaviour>().getLocation().GetComponent<TileBehaviour>());
					GameObject[] overlayTiles = GameObject.FindGameObjectsWithTag("Tile Overlay");
					// Selecting unit1 should overlay 36 tiles tagged "Tile Overlay".
					AssertEqual(overlayTiles.Length, 36, "Incorrect number of tiles overlaid");

					return true;
				},
				delegate() {
					hoverTile(2, 2);

					GameObject lines = GameObject.Find("Lines");
					AssertEqual(lines.transform.childCount, 3, "Incorrect number of line segments displayed");
					
					clearHoverTile();
					
					return true;
				},
				delegate() {
					// This hover stays active across the click below and is cleared only after the
					// move completes.
					hoverTile(4, 3);
					
					GameObject lines = GameObject.Find("Lines");
					AssertEqual(lines.transform.childCount, 1, "Incorrect number of line segments displayed");
					
					return true;
				},
				delegate() {
					clickTile(4, 3);
					// Checked right after the click, so the unit must start moving within
					// clickTile; alwaysCheck then delays the next step until it stops.
					Assert(unit1.GetComponent<UnitBehaviour>().IsMoving, "Unit is not moving");
					
					return true;
				},
				delegate() {
					clearHoverTile();
					
					// The first move, to (4,3), should leave 8 moves; the second, to (2,8), uses
					// the rest.
					AssertEqual(unit1.GetComponent<UnitBehaviour>().movesRemaining(), 8, "Unit moves remaining is wrong");
					AssertUnitLoc(unit1, new Vector2(4, 3), "Unit is in wrong sector");
					
					return true;
				},
				delegate() {
					clickTile(unit1.GetComponent<UnitBehaviour>().getLocation().GetComponent<TileBehaviour>());
					hoverTile(2, 8);
					
					GameObject lines = GameObject.Find("Lines");
					AssertEqual(lines.transform.childCount, 5, "Incorrect number of line segments displayed");
					
					return true;
				},
				
				delegate() {
					clickTile(2, 8);
					
					Assert(unit1.GetComponent<UnitBehaviour>().IsMoving, "Unit is not moving");
					
					return true;
				},
				delegate() {
					clearHoverTile();
					
					AssertEqual(unit1.GetComponent<UnitBehaviour>().movesRemaining(), 0, "Unit moves remaining is wrong");
					AssertUnitLoc(unit1, new Vector2(2, 8), "Unit is in wrong sector");
					
					return true;
				},
				delegate() {
					// unit2 starts at (0,0) beside the AI unit at (0,1); the path to (0,3) should
					// show 4 segments.
					clickTile(unit2.GetComponent<UnitBehaviour>().getLocation().GetComponent<TileBehaviour>());
					hoverTile(0, 3);
					
					GameObject lines = GameObject.Find("Lines");
					AssertEqual(lines.transform.childCount, 4, "Incorrect number of line segments displayed");
					clearHoverTile();
					return true;
				},
				delegate() {
					clickTile(unit3.GetComponent<UnitBehaviour>().getLocation().GetComponent<TileBehaviour>());
					hoverTile(8, 0);
					
					GameObject lines = GameObject.Find("Lines");
					// (8,0), next to unit3, shows no segments; the same lines object is then
					// rechecked for (9,2), expecting 2.
					AssertEqual(lines.transform.childCount, 0, "Incorrect number of line segments displayed");
					
					clearHoverTile();
					hoverTile(9, 2);
					
					AssertEqual(lines.transform.childCount, 2, "Incorrect number of line segments displayed");
					
					clearHoverTile();
					
					return true;
				},
				delegate() {
					// unit4 at (2,3) hovers (4,3), the tile unit1 has since left, and expects 3
					// segments.
					clickTile(unit4.GetComponent<UnitBehaviour>().getLocation().GetComponent<TileBehaviour>());
					hoverTile(4, 3);
					
					GameObject lines = GameObject.Find("Lines");
					AssertEqual(lines.transform.childCount, 3, "Incorrect number of line segments displayed");
					clearHoverTile();
					
					return true;
				},
				
			}
		};
	}
}
