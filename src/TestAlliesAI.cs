/*
 * Checks that an AI player does not move a unit onto a sector held by the human player it has
 * allied with once the human ends the turn. Each definition places AI 2's unit near the player's
 * unit at 0,1 and gives both AI players towns. It then presses EndTurnBtn and asserts the tile the
 * unit ends on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IntegrationTest;

[DynamicTest("int_tests")]
[Timeout(60f)]
public class TestAlliesAI : TestStdIntBase {
  TileBehaviour startTile;

	GameObject unit1;
	GameObject unit2;
	GameObject unit3;

  void Awake(){
    base.Awake();
    createPlayers(2);
  }

	void Start(){

    testList.Add(new TestDefinition{
			label = "AI shouldn't move onto ally's sector",
      setup = () => {
        unit1 = createPlayerUnit(0, 1, "Infantry");
        unit2 = createAIUnit(1, 2, 2, "Infantry");
        // Limits the unit to one move, so the check at 1,2 covers a single-step decision.
        unit2.GetComponent<UnitBehaviour>().setMovesRemaining(1);

        unit3 = createAIUnit(3, 3, 2, new Dictionary<string, int>{{"Infantry", 20}});


        giveTownToPlayer(0, 0, getAIPlayer(1));
        giveTownToPlayer(3, 3, getAIPlayer(2));

        //Insurance: need an extra unit for AI1
        createAIUnit(0, 0, 1, new Dictionary<string, int>{{"Infantry", 10}});

        // Here the alliance is mutual; the second definition sets only AI 2's side.
        getAIPlayer(2).addAlly(getPlayer());
        getPlayer().addAlly(getAIPlayer(2));

      },
      alwaysCheck = () => {
        if (context.unitManager.unitMoving != null)
          return false;
        return true;
      },
      actions = new List<System.Func<bool>>{
        () => {
          clickButton("EndTurnBtn");
          return true;
        },

        () => {
          AssertUnitLoc(unit2, new Vector2(1,2), "AI unit moved to wrong sector");
          return true;
        },

      }
		});

    testList.Add(new TestDefinition{
			label = "AI shouldn't move onto ally's sector (with moves remaining)",
      setup = () => {
        unit1 = createPlayerUnit(0, 1, "Infantry");
        unit2 = createAIUnit(1, 3, 2, new Dictionary<string, int>{{"Archers", 20}});
        createAIUnit(3, 3, 2, new Dictionary<string, int>{{"Archers", 5}});
        // The unit starts at 1,3 with two moves and is expected at 1,2, so it may move but must
        // stop short of the player's unit at 0,1.
        unit2.GetComponent<UnitBehaviour>().setMovesRemaining(2);

        giveTownToPlayer(0, 0, getAIPlayer(1));
        giveTownToPlayer(7, 7, getAIPlayer(1));
        giveTownToPlayer(3, 3, getAIPlayer(2));

        //Insurance: need an extra unit for AI1
        unit3 = createAIUnit(0, 0, 1, "Infantry");

        getAIPlayer(2).addAlly(getPlayer());

        context.DEBUG_doRecruitment = false;
      },
      alwaysCheck = () => {
        if (context.unitManager.unitMoving != null)
          return false;
        return true;
      },
      actions = new List<System.Func<bool>>{
        () => {
          clickButton("EndTurnBtn");
          return true;
        },

        () => {
          // This is the same expected tile as in the first definition, although this unit starts
          // at 1,3.
          AssertUnitLoc(unit2, new Vector2(1,2), "AI unit moved to wrong sector");
          return true;
        },

      }
		});
	}
}
