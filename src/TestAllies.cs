/*
 * Checks alliance rules from the human player's side. After the current player names AI player 2
 * as an ally, the selected unit's path preview must not reach the ally's unit, and clicking the
 * ally's town must not start a move. The single definition is assigned to test rather than added
 * to testList, and its four actions run in order against one setup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IntegrationTest;

[DynamicTest("int_tests")]
[Timeout(60f)]
// Make sure ally'ed players cannot attack eachother
public class TestAllies : TestStdIntBase {

  TileBehaviour startTile;

	GameObject unit1;
	GameObject unit2;
	GameObject unit3;

  void Awake(){
    base.Awake();
    createPlayers(2);
  }

	void Start(){

    test = new TestDefinition{
      setup = () => {
        unit2 = createPlayerUnit(0, 0, "Infantry");
        createAIUnit(0, 1, "Infantry");
        createUnit(1, 0, getAIPlayer(2), "Infantry", null);
  
        // The alliance is one-way here: only the current player adds AI 2, and AI 2 does not add
        // the player back.
        context.playerManager.getCurrentPlayer().addAlly(getAIPlayer(2));

        giveTownToPlayer(3,3, getAIPlayer(2));
      },
      alwaysCheck = () => {
        if (context.unitManager.unitMoving != null)
          return false;
        return true;
      },
      actions = new List<System.Func<bool>>{

        () => {
          clickTile(unit2.GetComponent<UnitBehaviour>().getLocation().GetComponent<TileBehaviour>());
          GameObject[] markers = GameObject.FindGameObjectsWithTag("Tile Overlay");
          // The expected 50 depends on the test map, the unit type and the units placed in setup,
          // so moving any of them changes this count.
          AssertEqual(markers.Length, 50, "Incorrect number of tiles overlaid");

          return true;
        },

        () => {
          hoverTile(2, 2);
          GameObject lines = GameObject.Find("Lines");
          Assert(lines.GetComponent<Transform>().childCount == 3, "Incorrect number of line segments displayed");
          clearHoverTile();
          return true;
        },

        () => {
          hoverTile(1, 0);
          GameObject lines = GameObject.Find("Lines");
          // Zero segments means no path is drawn to the tile under the ally's unit.
          Assert(lines.GetComponent<Transform>().childCount == 0, "Shouldn't be allowed to move onto ally unit");
          clearHoverTile();
          return true;
        },

        () => {
          clickTile(unit2.GetComponent<UnitBehaviour>().getLocation().GetComponent<TileBehaviour>());
          hoverTile(3, 3);
          clickTile(3, 3);
          Assert(!unit2.GetComponent<UnitBehaviour>().IsMoving, "Unit is moving towards allied town");

          return true;
        },

      }
		};
	}
}
