/*
 * Checks where an attacking unit ends up when its attack on the AI town at 0,0, held by 100
 * Infantry, fails to take the tile. The first definition attacks from an adjacent tile and expects
 * losses and a return to 0,1. The other two start at 1,2, with AI player 2, a mutual ally,
 * occupying 0,1 and then also 1,0, and check which tile the unit lands on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IntegrationTest;

[DynamicTest("int_tests")]
[Timeout(60f)]
public class TestCombatBounce : TestStdIntBase {

	GameObject unit1;

  GameObject unit2;
  GameObject unit3;

  void Awake(){
    base.Awake();
    createPlayers(2);
  }

	void Start(){
    testList.Add(new TestDefinition{
			label = "Basic combat bounce",
      setup = () => {
        unit1 = createPlayerUnit(0, 1, new Dictionary<string, int>{{"Infantry", 100}});
        createAIUnit(0, 0, new Dictionary<string, int>{{"Infantry", 100}});
        
        giveTownToPlayer(0,0, getAIPlayer(1));

      },
      alwaysCheck = () => {
        if (context.unitManager.unitMoving != null)
          return false;
        return true;
      },
      actions = new List<System.Func<bool>>{

        () => {
          clickTile(unit1.GetComponent<UnitBehaviour>().getLocation().GetComponent<TileBehaviour>());
          hoverTile(0, 0);
          clickTile(0, 0);
          Assert(unit1.GetComponent<UnitBehaviour>().IsMoving, "Unit is not moving");

          return true;
        },

        () => {
          Assert(unit1.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr() < 100, "Unit did not take losses");
          // The unit must end on the tile it attacked from.
          AssertUnitLoc(unit1, new Vector2(0,1), "Unit did not bounce");
          return true;
        },
      }
		});

    testList.Add(new TestDefinition{
			label = "Combat bounce with ally",
      setup = () => {
        unit1 = createPlayerUnit(1, 2, new Dictionary<string, int>{{"Infantry", 100}});

        // The extra argument 2 matches getAIPlayer(2), whose alliance with the player is set up
        // below.
        createAIUnit(0, 1, 2, new Dictionary<string, int>{{"Infantry", 100}});

        createAIUnit(0, 0, new Dictionary<string, int>{{"Infantry", 100}});
        
        giveTownToPlayer(0,0, getAIPlayer(1));
        // Both sides add each other, which makes the alliance mutual.
        getPlayer().addAlly( getAIPlayer(2));
        getAIPlayer(2).addAlly( getPlayer());

      },
      alwaysCheck = () => {
        if (context.unitManager.unitMoving != null)
          return false;
        return true;
      },
      actions = new List<System.Func<bool>>{

        () => {
          clickTile(unit1.GetComponent<UnitBehaviour>().getLocation().GetComponent<TileBehaviour>());
          hoverTile(0, 0);
          clickTile(0, 0);
          // Unlike the first definition, this action does not assert that the unit started moving.
          return true;
        },

        () => {
          //Unit can take losses or not
          Assert(unit1.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr() <= 100, "Unit did not take losses");
          // With the ally on 0,1, the unit is expected at 1,0 rather than back at its 1,2 start.
          AssertUnitLoc(unit1, new Vector2(1,0), "Unit did not bounce to correct location");
          return true;
        },
      }
		});

    testList.Add(new TestDefinition{
			label = "Combat bounce with ally, double block",
      setup = () => {
        unit1 = createPlayerUnit(1, 2, new Dictionary<string, int>{{"Infantry", 100}});

        createAIUnit(0, 1, 2, new Dictionary<string, int>{{"Infantry", 100}});
        // This second allied unit is the only difference from the previous definition.
        createAIUnit(1, 0, 2, new Dictionary<string, int>{{"Infantry", 100}});

        createAIUnit(0, 0, new Dictionary<string, int>{{"Infantry", 100}});

        giveTownToPlayer(0,0, getAIPlayer(1));
        getPlayer().addAlly( getAIPlayer(2));
        getAIPlayer(2).addAlly( getPlayer());

      },
      alwaysCheck = () => {
        if (context.unitManager.unitMoving != null)
          return false;
        return true;
      },
      actions = new List<System.Func<bool>>{

        () => {
          clickTile(unit1.GetComponent<UnitBehaviour>().getLocation().GetComponent<TileBehaviour>());
          hoverTile(0, 0);
          clickTile(0, 0);
          return true;
        },

        () => {
          //Unit can take losses or not
          Assert(unit1.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr() <= 100, "Unit did not take losses");
          // With both 0,1 and 1,0 held by the ally, the expected tile is the 1,2 start.
          AssertUnitLoc(unit1, new Vector2(1,2), "Unit did not bounce to correct location");
          return true;
        },
      }
		});
	}
}
