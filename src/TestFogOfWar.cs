/*
 * Checks how many tiles the human player can see with fog of war turned on. Each definition places
 * player units, reads sightedTileCount() and compares it with a fixed number. Some definitions
 * then move or destroy a unit and read the count again. The createPlayers override switches
 * fogOfWar on after the base class creates players, and cleanup sets the same flag after its base
 * call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IntegrationTest;

[DynamicTest("int_tests")]
[Timeout(60f)]
public class TestFogOfWar : TestStdIntBase {
    GameObject unit1;

  protected override void createPlayers(int playerCount){
    base.createPlayers(playerCount);
    // This runs after the base call, so the flag is on once the players exist.
    GameConf.instance.fogOfWar = true;
  }

  protected override void cleanup(){
    base.cleanup();
    GameConf.instance.fogOfWar = true;
  }

	void Start(){
    testList.Add(new TestDefinition{
			label = "Test fog of war, basic",
      setup = () => {
        giveTownToPlayer(9, 9, getAIPlayer(1));

        unit1 = createPlayerUnit(0, 0, "Infantry");

      },
      alwaysCheck = () => {
        if (context.unitManager.unitMoving != null)
          return false;
        return true;
      },
      actions = new List<System.Func<bool>>{

        () => {
          // An Infantry unit at 0,0 gives a count of 7.
          AssertEqual(sightedTileCount(), 7, "Correct sighted tile count");
          return true;
        },
        () => {
          //Move unit
          clickTile(0, 0);
          hoverTile(4,5);
          clickTile(4,5);
          return true;
        },
        () => {
          // After the move to 4,5 the count is 19, and the starting tile 0,0 must no longer be
          // sighted, so sight follows the unit.
          AssertEqual(sightedTileCount(), 19, "Correct sighted tile count");
          TileBehaviour tile = context.gridManager.getTileAtPos(0, 0).GetComponent<TileBehaviour>();
          Assert(!tile.isSightedByCurrentPlayer(), "0,0 is sighted, but shouldn't be");
          return true;
        },
      }
		});

    testList.Add(new TestDefinition{
			label = "Test fog of war, longer range for cavalry",
      setup = () => {
        giveTownToPlayer(9, 9, getAIPlayer(1));

        unit1 = createPlayerUnit(0, 0, "Cavalry");

      },
      alwaysCheck = () => {
        if (context.unitManager.unitMoving != null)
          return false;
        return true;
      },
      actions = new List<System.Func<bool>>{
        () => {
          // Cavalry at the same 0,0 corner gives 19, against 7 for Infantry there.
          AssertEqual(sightedTileCount(), 19, "Correct sighted tile count");
          return true;
        },
      }
    });

    testList.Add(new TestDefinition{
      label = "Test fog of war, multiple units",
      setup = () => {
        giveTownToPlayer(0, 0, getAIPlayer(1));

        createPlayerUnit(7, 7, "Infantry");
        createPlayerUnit(9, 9, "Infantry");
      },
      alwaysCheck = () => {
        if (context.unitManager.unitMoving != null)
          return false;
        return true;
      },
      actions = new List<System.Func<bool>>{
        () => {
          // Two Infantry units at 7,7 and 9,9 give 20 sighted tiles in total.
          AssertEqual(sightedTileCount(), 18+2, "Correct sighted tile count");
          return true;
        },
      }
    });

    testList.Add(new TestDefinition{
			label = "Test fog of war, unit destroyed",
      setup = () => {
        giveTownToPlayer(0, 0, getAIPlayer(1));

        unit1 = createPlayerUnit(9, 9, "Infantry");
      },
      alwaysCheck = () => {
        if (context.unitManager.unitMoving != null)
          return false;
        return true;
      },
      actions = new List<System.Func<bool>>{
        () => {
          AssertEqual(sightedTileCount(), 7, "Correct sighted tile count");
          return true;
        },
        () => {
          unit1.GetComponent<UnitBehaviour>().markForDestruction();
          // The count is read in the same action as markForDestruction and must already be 0, so
          // sight is dropped as soon as the unit is marked.
          AssertEqual(sightedTileCount(), 0, "Correct sighted tile count");
          return true;
        },
      }
		});

    testList.Add(new TestDefinition{
			label = "Test fog of war, unit destroyed overlapping",
      setup = () => {
        giveTownToPlayer(0, 0, getAIPlayer(1));

        unit1 = createPlayerUnit(7, 7, "Infantry");
        createPlayerUnit(9, 9, "Infantry");
      },
      alwaysCheck = () => {
        if (context.unitManager.unitMoving != null)
          return false;
        return true;
      },
      actions = new List<System.Func<bool>>{
        () => {
          AssertEqual(sightedTileCount(), 20, "Correct sighted tile count");
          return true;
        },
        () => {
          unit1.GetComponent<UnitBehaviour>().markForDestruction();
          // The expected 7 matches the count for the lone unit at 9,9 in the previous definition,
          // so tiles seen by both units stay sighted after unit1 goes.
          AssertEqual(sightedTileCount(), 7, "Correct sighted tile count");
          return true;
        },
      }
		});
	}
}
