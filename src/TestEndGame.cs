/*
 * Checks when the end-game panel appears and which message it shows. The winning definitions
 * destroy the remaining enemy pieces with 1000-strong Infantry. The losing definitions end the
 * turn while an AI stack of 1000 sits next to the player's lone Infantry. Every definition hides
 * EndGamePanel in teardown, so a panel left over from one definition cannot satisfy the next one's
 * visibility check. None of them sets alwaysCheck.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IntegrationTest;

[DynamicTest("int_tests")]
[Timeout(60f)]
public class TestEndGame : TestStdIntBase {

	GameObject unit1;
	GameObject unit2;

  void Awake(){
    base.Awake();
    createPlayers(2);
  }

	void Start(){

    testList.Add(new TestDefinition{
			label = "Test winning game",
      setup = () => {

        // The current player owns town 0,0, while the only enemy piece placed in this definition
        // is the single unit at 3,4, with no enemy town.
        giveTownToPlayer(0, 0, context.playerManager.getCurrentPlayer());
        unit2 = createPlayerUnit(3, 3, new Dictionary<string, int>{{"Infantry", 1000}});
        createAIUnit(3, 4, new Dictionary<string, int>{{"Infantry", 1}});

      },

      actions = new List<System.Func<bool>>{

        () => {
          clickTile(unit2.GetComponent<UnitBehaviour>().getLocation().GetComponent<TileBehaviour>());
          hoverTile(3,4);
          // Destroying that single unit is expected to end the game with a win.
          clickTile(3,4);

          return true;
        },

        () => {
          Assert(context.uiManager.getPanel("EndGamePanel").activeInHierarchy, "End Game Panel not visible");
          // The message is compared as exact text, so any change to its wording breaks this check.
          Assert(context.uiManager.getText("EndGameTxt").GetComponent<Text>().text == "You Win!", "Wrong end game message displayed");
          return true;
        },

      },
      teardown = () => {
        context.uiManager.hide("EndGamePanel");
      },

		});

    testList.Add(new TestDefinition{
			label = "Test losing game",
      setup = () => {

        giveTownToPlayer(0, 0, context.playerManager.getCurrentPlayer());
        giveTownToPlayer(3, 3, getAIPlayer(1));

        //create starting units
        createPlayerUnit(0, 0, new Dictionary<string, int>{{"Infantry", 1}});
        // The 1000-strong AI unit sits at 0,1, next to the player's only unit in its town at 0,0.
        unit2 = createAIUnit(0, 1, new Dictionary<string, int>{{"Infantry", 1000}});
        createAIUnit(3, 3, new Dictionary<string, int>{{"Infantry", 1000}});

      },

      actions = new List<System.Func<bool>>{

        //move turn to end
        () => {
          // The loss must come from what happens after EndTurnBtn is pressed; the player makes no
          // move.
          clickButton("EndTurnBtn");
          return true;
        },

        () => {
          Assert(context.uiManager.getPanel("EndGamePanel").activeInHierarchy, "End Game Panel not visible");
          Assert(context.uiManager.getText("EndGameTxt").GetComponent<Text>().text == "You Lose!", "Wrong end game message displayed");
				  return true;
        },

      },
      teardown = () => {
        context.uiManager.hide("EndGamePanel");
      },
		});

    testList.Add(new TestDefinition{
			label = "Test winning game, multiple AI opponents",
      setup = () => {
        giveTownToPlayer(0, 0, context.playerManager.getCurrentPlayer());
        createAIUnit(3, 4, new Dictionary<string, int>{{"Infantry", 1}});
        // AI player 2 holds town 7,7, and that keeps the first capture from winning the game.
        giveTownToPlayer(7, 7, getAIPlayer(2));
        unit1 = createPlayerUnit(3, 3, new Dictionary<string, int>{{"Infantry", 1000}});
        unit2 = createPlayerUnit(7, 6, new Dictionary<string, int>{{"Infantry", 1000}});
      },

      actions = new List<System.Func<bool>>{
        () => {
          clickTile(unit1.GetComponent<UnitBehaviour>().getLocation().GetComponent<TileBehaviour>());
          hoverTile(3,4);
          clickTile(3,4);

          return true;
        },

        //verify that we haven't won yet
        () => {
          // After the unit at 3,4 is beaten, AI 2 still holds 7,7, so the panel must stay hidden.
          Assert(!context.uiManager.getPanel("EndGamePanel").activeInHierarchy, "End Game Panel is visible");
          return true;
        },

        () => {
          clickTile(unit2.GetComponent<UnitBehaviour>().getLocation().GetComponent<TileBehaviour>());
          hoverTile(7,7);
          // unit2 starts at 7,6 and attacks the town at 7,7, which has no AI unit placed on it in
          // this setup.
          clickTile(7,7);

          return true;
        },

        //verify that we have won
        () => {
          Assert(context.uiManager.getPanel("EndGamePanel").activeInHierarchy, "End Game Panel not visible");
          Assert(context.uiManager.getText("EndGameTxt").GetComponent<Text>().text == "You Win!", "Wrong end game message displayed");
          return true;
        },

      },
      teardown = () => {
        context.uiManager.hide("EndGamePanel");
      },
		});

    testList.Add(new TestDefinition{
			label = "Test losing game, multiple AI opponents",
      setup = () => {
        giveTownToPlayer(0, 0, context.playerManager.getCurrentPlayer());
        giveTownToPlayer(3, 3, getAIPlayer(1));
        // This matches the single-opponent loss, with AI 2 also owning 7,7; the player loses even
        // though AI 2 is never engaged.
        giveTownToPlayer(7, 7, getAIPlayer(2));

        //create starting units
        createPlayerUnit(0, 0, new Dictionary<string, int>{{"Infantry", 1}});
        unit2 = createAIUnit(0, 1, new Dictionary<string, int>{{"Infantry", 1000}});
        createAIUnit(3, 3, new Dictionary<string, int>{{"Infantry", 1000}});

      },

      actions = new List<System.Func<bool>>{

        //move turn to end
        () => {
          clickButton("EndTurnBtn");
          return true;
        },

        () => {
          Assert(context.uiManager.getPanel("EndGamePanel").activeInHierarchy, "End Game Panel not visible");
          Assert(context.uiManager.getText("EndGameTxt").GetComponent<Text>().text == "You Lose!", "Wrong end game message displayed");
				  return true;
        },

      },
      teardown = () => {
        context.uiManager.hide("EndGamePanel");
      },
		});

    testList.Add(new TestDefinition{
			label = "Test game not won with uni-lateral ally",
      setup = () => {

        giveTownToPlayer(0, 0, context.playerManager.getCurrentPlayer());
        createAIUnit(3, 4, new Dictionary<string, int>{{"Infantry", 1}});
        giveTownToPlayer(7, 7, getAIPlayer(2));
        unit1 = createPlayerUnit(3, 3, new Dictionary<string, int>{{"Infantry", 1000}});

        // Only the player adds AI 2 as an ally, so AI 2 still counts as an opponent and its town
        // at 7,7 blocks the win.
        context.playerManager.getCurrentPlayer().addAlly( getAIPlayer(2));

      },

      actions = new List<System.Func<bool>>{

        () => {
          clickTile(unit1.GetComponent<UnitBehaviour>().getLocation().GetComponent<TileBehaviour>());
          hoverTile(3,4);
          clickTile(3,4);

          return true;
        },

        () => {
          Assert(!context.uiManager.getPanel("EndGamePanel").activeInHierarchy, "End Game Panel is visible");
          return true;
        },
      },
      teardown = () => {
        // The teardown still hides a panel that this definition expects never to be shown.
        context.uiManager.hide("EndGamePanel");
      },
		});

    testList.Add(new TestDefinition{
			label = "Test game won with bi-lateral ally",
      setup = () => {

        giveTownToPlayer(0, 0, context.playerManager.getCurrentPlayer());
        createAIUnit(3, 4, new Dictionary<string, int>{{"Infantry", 1}});
        giveTownToPlayer(7, 7, getAIPlayer(2));
        unit1 = createPlayerUnit(3, 3, new Dictionary<string, int>{{"Infantry", 1000}});

        context.playerManager.getCurrentPlayer().addAlly( getAIPlayer(2));
        // With AI 2 allying back, its town at 7,7 no longer blocks the win, and destroying the
        // unit at 3,4 is enough.
        getAIPlayer(2).addAlly( getPlayer());


      },

      actions = new List<System.Func<bool>>{

        () => {
          clickTile(unit1.GetComponent<UnitBehaviour>().getLocation().GetComponent<TileBehaviour>());
          hoverTile(3,4);
          clickTile(3,4);

          return true;
        },

        () => {
          Assert(context.uiManager.getPanel("EndGamePanel").activeInHierarchy, "End Game Panel not visible");
          Assert(context.uiManager.getText("EndGameTxt").GetComponent<Text>().text == "You Win!", "Wrong end game message displayed");
          return true;
        },
      },
      teardown = () => {
        context.uiManager.hide("EndGamePanel");
      },
		});

	}
}
