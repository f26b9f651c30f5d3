/*
 * Drives frame-based integration tests: each Unity Update advances the current TestDefinition by
 * running its setup once, trying one action every waitSize frames until that action returns true,
 * and then running its teardown. Tests come either from testList, run in order with cleanup
 * between them and optional skipping or a single runOnly pick, or from the lone test field.
 * Subclasses fill the list or field and override startup and cleanup, while the protected helpers
 * simulate clicks and hovers, spawn units, hand out towns, count tiles and fail a test by
 * throwing.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestIntBase : MonoBehaviour {
	/// <summary>
	/// Game managers that every grid, unit, player and UI helper here reads through; nothing in
	/// this class assigns it.
	/// </summary>
	protected Context context;
	/// <summary>
	/// Tile last passed to hoverTile, kept so clearHoverTile can send it OnMouseExit.
	/// </summary>
	private GameObject hoverTileCurrent;

	/// <summary>
	/// Single test run when testList is empty; it also receives the runOnly pick from the list.
	/// </summary>
	protected TestDefinition test;
	protected List<TestDefinition> testList = new List<TestDefinition>();
	protected List<int> skipTests = new List<int>();
	/// <summary>
	/// Index into testList; when set, only that test runs, through the single-test path.
	/// </summary>
	protected int? runOnly = null;

	/// <summary>
	/// Calls counted since the current test began; 0 means its setup has not run yet.
	/// </summary>
	private int waitCount = 0;
	/// <summary>
	/// Calls between action attempts: with 20, actions are tried on calls 20, 40, 60 and so on.
	/// </summary>
	protected int waitSize = 20;
	/// <summary>
	/// Index of the next action in the current test, reset to 0 between list tests.
	/// </summary>
	private int testStep = 0;
	private int testListPos = 0;
	private bool startupRun = false;
	private string[] testListKeys;

	/// <summary>
	/// In list mode the message ends with the test index, e.g. "Bad count [test #2]", before the
	/// UnityException is thrown.
	/// </summary>
	protected void Assert(bool assertion, string error) {
		if (!assertion) {
			if (testList.Count != 0) {
				error += " [test #" + testListPos + "]";
			}
			throw new UnityException(error);
		}
	}

	/// <summary>
	/// Compares the coord of the unit's current tile with expectedLoc, and on a mismatch appends
	/// both to the message (or a default one).
	/// </summary>
	protected void AssertUnitLoc(GameObject unit, Vector2 expectedLoc, string error = null) {
		GameObject tile = unit.GetComponent<UnitBehaviour>().getLocation();

		if (tile.GetComponent<TileBehaviour>().coord != expectedLoc) {
			if (error == null) {
				error = "Unit not in expected location";
			}
			error += "; Expected: " + expectedLoc + "; Got: " + tile.GetComponent<TileBehaviour>().coord;
			Assert(false, error);
		}
	}

	protected void AssertUnitStr(GameObject unit, int expectedStr, string error = null) {
		AssertEqual(unit.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr(), expectedStr, error);
	}

	protected void AssertEqual(int actual, int expected, string error = null) {
		if (actual != expected) {
			if (error == null) {
				error = "Assertion Failed";
			}
			error += "; Expected " + expected + "; Got: " + actual;
			Assert(false, error);
		}
	}


	/// <summary>
	/// Calls startup on the first frame only, then advances exactly one test per frame.
	/// </summary>
	void Update() {
		if (!startupRun) {
			startup();

			startupRun = true;
		}

		// Moves the chosen entry into test and empties the list, so this branch fires once and
		// later frames take the single-test path, which passes on its own.
		if (runOnly != null && (testList.Count != 0)) {
			Debug.Log("Only running test #" + runOnly);

			test = testList[(int) runOnly];
			testList.Clear();
		}

		if (testList.Count != 0) {
			// If skipping reaches the end of the list, the whole run passes without running
			// anything more.
			while (skipTests.Contains(testListPos)) {
				Debug.Log("Skipping test #" + testListPos);
				testListPos += 1;

				if (testListPos == testList.Count) {
					IntegrationTest.Pass();
					return;
				}
			}

			// A finished test triggers cleanup and resets the counters so the next entry starts
			// with its setup.
			if (execTestActions(testList[testListPos])) {
				cleanup();
				waitCount = 0;
				testStep = 0;

				testListPos += 1;

				if (testListPos == testList.Count) {
					IntegrationTest.Pass();
				}
			}
		}
		else {
			execTestActions(test);
		}
	}

	/// <summary>
	/// Advances the test by at most one action per call and returns true only on the call that
	/// completes its last action.
	/// </summary>
	private bool execTestActions(TestDefinition test) {
		if (test == null) {
			throw new UnityException("Cannot find test!");
		}
		
		if (waitCount == 0) {
			if (test.setup != null) {
				test.setup();
			}

			string logStr = "---------- Running test ";
			if (testList.Count != 0) {
				logStr += "#" + testListPos + " ";
			}
			if (test.label != null) {
				logStr += test.label;
			}
			Debug.Log(logStr);
		}
		
		waitCount += 1;
		
		// Acts only on every waitSize-th call; with waitSize 20 and three actions that succeed at
		// once, they run on calls 20, 40 and 60.
		if ((waitCount % waitSize) == 0) {
			// A false alwaysCheck postpones the action to the next interval without advancing.
			if ((test.alwaysCheck != null) && !test.alwaysCheck()) {
				return false;
			}

			// An action that returns false is retried at the next interval; testStep stays put.
			if (test.actions[testStep]()) {
				testStep += 1;
				
				if (testStep == test.actions.Count) {
					if (test.teardown != null) {
						test.teardown();
					}

					Debug.Log("Test complete. Ran " + testStep + " actions.");

					// Only in single-test mode does completion pass the run; for lists Update does
					// it.
					if (testList.Count == 0) {
						IntegrationTest.Pass();
					}

					return true;
				}
			}
		}

		return false;
	}



	protected virtual void startup() {

	}
	protected virtual void cleanup() {

	}

	void OnDisable() {
		cleanup();
	}


	protected void pressKey(string key) {
		CustomInput.forceKeyPress = key;
	}

	protected void clickButton(string buttonName) {
		context.uiManager.clickButton(buttonName);
	}

	protected void clickTile(TileBehaviour tile) {
		// Records button 0 in CustomInput and then calls OnMouseUp directly, with no real mouse
		// event.
		CustomInput.forceMouseButton = 0;
		tile.OnMouseUp();
	}
	protected void clickTile(int x, int y) {
		GameObject tile = context.gridManager.getTileAtPos(x, y);

		CustomInput.forceMouseButton = 0;
		tile.GetComponent<TileBehaviour>().OnMouseUp();
	}

	protected void rightClickTile(int x, int y) {
		GameObject tile = context.gridManager.getTileAtPos(x, y);
		
		CustomInput.forceMouseButton = 1;
		tile.GetComponent<TileBehaviour>().OnMouseUp();
	}

	protected void hoverTile(TileBehaviour tile) {
		// Only the latest tile is remembered, and an earlier hovered tile gets no OnMouseExit
		// here.
		hoverTileCurrent = tile.gameObject;
		tile.OnMouseEnter();
	}
	protected void hoverTile(int x, int y) {
		GameObject tile = context.gridManager.getTileAtPos(x, y);
		hoverTile(tile.GetComponent<TileBehaviour>());
	}

	protected void clearHoverTile() {
		if (hoverTileCurrent != null) {
			hoverTileCurrent.GetComponent<TileBehaviour>().OnMouseExit();
		}
		hoverTileCurrent = null;
	}


	protected GameObject createPlayerUnit(int x, int y, Dictionary<string, int> numbers) {
		Player player = context.playerManager.getCurrentPlayer();
		return createUnit(x, y, player, null, numbers);
	}
	protected GameObject createPlayerUnit(int x, int y, string unitType) {
		Player player = context.playerManager.getCurrentPlayer();
		return createUnit(x, y, player, unitType, null);
	}
	protected GameObject createAIUnit(int x, int y, Dictionary<string, int> numbers) {
		return createUnit(x, y, getAIPlayer(1), null, numbers);
	}
	protected GameObject createAIUnit(int x, int y, string unitType) {
		return createUnit(x, y, getAIPlayer(1), unitType, null);
	}
	protected GameObject createAIUnit(int x, int y, int playerNum, string unitType) {
		return createUnit(x, y, getAIPlayer(playerNum), unitType, null);
	}
	protected GameObject createAIUnit(int x, int y, int playerNum, Dictionary<string, int> numbers) {
		return createUnit(x, y, getAIPlayer(playerNum), null, numbers);
	}
	
	/// <summary>
	/// A non-null unitType takes precedence and numbers is ignored; otherwise the unit is built
	/// from numbers, unit type mapped to count.
	/// </summary>
	protected GameObject createUnit(int x, int y, Player player, string unitType = null, Dictionary<string, int> numbers = null) {
		GameObject tile = context.gridManager.getTileAtPos(x, y);
		
		GameObject unit;
		
		if (unitType != null) {
			unit = context.unitManager.newUnit(tile, player, unitType);
		}
		else {
			unit = context.unitManager.createNewUnitWithNumbers(tile, player, numbers);
		}
		
		// reveal sector around unit if map is not revealed
		if (!GameConf.instance.mapRevealed) {
			unit.GetComponent<UnitBehaviour>().revealSectors(unit.GetComponent<UnitBehaviour>().getTile());
		}
		
		return unit;
	}

	protected GameObject getTownAt(int x, int y) {
		GameObject tile = context.gridManager.getTileAtPos(x, y);
		return tile.GetComponent<TileBehaviour>().getTown();
	}

	protected void giveTownToPlayer(int x, int y, Player player) {
		GameObject town = getTownAt(x, y);

		town.GetComponent<TownBehaviour>().setOwner(player);
		// Also tints the town sprite with the player's colour.
		town.GetComponent<SpriteRenderer>().color = player.color;
	}

	protected Player getPlayer() {
		return context.playerManager.getCurrentPlayer();
	}

	protected Player getAIPlayer(int playerNum = 1) {
		List<AIPlayer> aiPlayers = context.playerManager.getAIPlayers();
		// playerNum is 1-based: 1 picks index 0 of the AI list.
		return aiPlayers[playerNum-1];
	}

	protected GameObject getUnitAt(int x, int y) {
		return context.gridManager.getTileAtPos(x, y).GetComponent<TileBehaviour>().getUnit();
	}

	protected int revealedTileCount() {
		int count = 0;

		foreach(GameObject tile in context.gridManager.tiles) {
			// A tile counts as revealed when its Renderer is enabled.
			if (tile.GetComponent<Renderer>().enabled) {
				count += 1;
			}
		}

		return count;
	}

	protected int sightedTileCount() {
		int count = 0;
		
		foreach(GameObject tile in context.gridManager.tiles) {
			if (tile.GetComponent<TileBehaviour>().isSightedByCurrentPlayer()) {
				count += 1;
			}
		}
		
		return count;
	}
}
