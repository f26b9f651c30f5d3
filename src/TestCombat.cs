/*
 * Runs four attack scenarios in which the player's Infantry at 5,5 attacks an AI Infantry unit at
 * 5,4, then checks the resulting strengths. Each setup fixes RNG.fakeRng before creating units, so
 * the asserted numbers are tied to that sequence. Each first action selects the unit, previews the
 * target, clicks it and expects the unit to start moving. The second action checks the outcome;
 * alwaysCheck returns true only when no unit is moving.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IntegrationTest;

[DynamicTest("int_tests")]
[Timeout(60f)]
public class TestCombat : TestStdIntBase {

	GameObject unit1;
	GameObject unit2;

	void Start(){
    testList.Add(new TestDefinition{
			label = "Test combat basic",
      setup = () => {
				// The expected 73 and 47 below hold only for this sequence together with 100
				// versus 80 Infantry.
				RNG.fakeRng = new int[]{10, 10};

        unit1 = createPlayerUnit(5, 5, new Dictionary<string, int>{{"Infantry", 100}});
        unit2 = createAIUnit(5, 4, new Dictionary<string, int>{{"Infantry", 80}});
        
        giveTownToPlayer(0,0, getAIPlayer(1));
        // Both sides keep a town, so destroying unit2 in the low-number definitions still leaves
        // the AI a town, unlike the winning setup in TestEndGame.
        giveTownToPlayer(9,9, getPlayer());
      },
      alwaysCheck = () => {
        if (context.unitManager.unitMoving != null)
          return false;
        return true;
      },
      actions = new List<System.Func<bool>>{
        () => {
          clickTile(unit1.GetComponent<UnitBehaviour>().getLocation().GetComponent<TileBehaviour>());
          hoverTile(5, 4);
          clickTile(5, 4);
          // IsMoving is checked in the same action as the click, so this asserts that the move
          // began, not where it ended.
          Assert(unit1.GetComponent<UnitBehaviour>().IsMoving, "Unit is not moving");

          return true;
        },

        () => {
          AssertUnitStr(unit1, 73, "Unit 1 strength is incorrect");
          AssertUnitStr(unit2, 47, "Unit 2 strength is incorrect");
          return true;
        },
      }
    });

    testList.Add(new TestDefinition{
      label = "Test combat equal numbers",
      setup = () => {
        //setup fake RNG
        RNG.fakeRng = new int[]{10, 10, 1};

        unit1 = createPlayerUnit(5, 5, new Dictionary<string, int>{{"Infantry", 100}});
        unit2 = createAIUnit(5, 4, new Dictionary<string, int>{{"Infantry", 100}});

        giveTownToPlayer(0,0, getAIPlayer(1));
        giveTownToPlayer(9,9, getPlayer());
      },
      alwaysCheck = () => {
        if (context.unitManager.unitMoving != null)
          return false;
        return true;
      },
      actions = new List<System.Func<bool>>{
        () => {
          clickTile(unit1.GetComponent<UnitBehaviour>().getLocation().GetComponent<TileBehaviour>());
          hoverTile(5, 4);
          clickTile(5, 4);
          Assert(unit1.GetComponent<UnitBehaviour>().IsMoving, "Unit is not moving");

          return true;
        },

        () => {
          AssertUnitStr(unit1, 66, "Unit 1 strength is incorrect");
          // From equal starts of 100 each, the attacker is expected to end at 66 and the defender
          // at 67.
          AssertUnitStr(unit2, 67, "Unit 2 strength is incorrect");
          return true;
        },
      }
    });

    testList.Add(new TestDefinition{
			label = "Test combat with low unit numbers",
      setup = () => {
        RNG.fakeRng = new int[]{10, 10};

        unit1 = createPlayerUnit(5, 5, new Dictionary<string, int>{{"Infantry", 2}});
        unit2 = createAIUnit(5, 4, new Dictionary<string, int>{{"Infantry", 1}});
        
        giveTownToPlayer(0,0, getAIPlayer(1));
        giveTownToPlayer(9,9, getPlayer());
      },
      alwaysCheck = () => {
        if (context.unitManager.unitMoving != null)
          return false;
        return true;
      },
      actions = new List<System.Func<bool>>{
        () => {
          clickTile(unit1.GetComponent<UnitBehaviour>().getLocation().GetComponent<TileBehaviour>());
          hoverTile(5, 4);
          clickTile(5, 4);
          Assert(unit1.GetComponent<UnitBehaviour>().IsMoving, "Unit is not moving");

          return true;
        },

        () => {
          // The attacker must keep both of its men while the single defender is wiped out. unit2
          // stays referenced after the fight so its destroyed flag can still be read.
          AssertUnitStr(unit1, 2, "Unit took unexpected losses");
          Assert(unit2.GetComponent<UnitBehaviour>().destroyed, "Enemy was not wiped out");
          return true;
        },
      }
    });
    testList.Add(new TestDefinition{
			label = "Test combat with equal low unit numbers",
      setup = () => {
        //setup fake RNG
        RNG.fakeRng = new int[]{10, 10, 2};

        unit1 = createPlayerUnit(5, 5, new Dictionary<string, int>{{"Infantry", 1}});
        unit2 = createAIUnit(5, 4, new Dictionary<string, int>{{"Infantry", 1}});
        
        giveTownToPlayer(0,0, getAIPlayer(1));
        giveTownToPlayer(9,9, getPlayer());
      },
      alwaysCheck = () => {
        if (context.unitManager.unitMoving != null)
          return false;
        return true;
      },
      actions = new List<System.Func<bool>>{
        () => {
          clickTile(unit1.GetComponent<UnitBehaviour>().getLocation().GetComponent<TileBehaviour>());
          hoverTile(5, 4);
          clickTile(5, 4);
          Assert(unit1.GetComponent<UnitBehaviour>().IsMoving, "Unit is not moving");

          return true;
        },

        () => {
          // With 1 against 1 and the sequence ending in 2, the attacker is expected to survive at
          // full strength.
          AssertUnitStr(unit1, 1, "Unit took unexpected losses");
          Assert(unit2.GetComponent<UnitBehaviour>().destroyed, "Enemy was not wiped out");
          return true;
        },
      }
    });

	}
}
