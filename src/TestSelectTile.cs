/*
 * Checks what clicking a tile selects and which UI panels appear, using one test definition. Setup
 * gives the current player the town at (0,0) and the first AI player the town at (9,9), then
 * places a player unit on the (0,0) tile, a second player unit at (8,8) and an AI archer unit at
 * (8,9). The actions click, in order, a player unit in a town, a player unit in the open, an
 * unowned town, the AI town and the AI unit, moving the camera to each target first. Each click is
 * followed by asserts on UnitPanel, TownPanel, tile selection, SplitUnitBtn and unitToMove.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[IntegrationTest.DynamicTestAttribute("int_tests")]
public class TestSelectTile : TestStdIntBase
{
    private TileBehaviour startTile;
    private GameObject unit1;
    private GameObject unit2;
    private GameObject unit3;
    private GameObject aiTown;

    // Use this for initialization
    void Start()
    {
        test = new TestDefinition
        {
            setup = () =>
            {
                giveTownToPlayer(0, 0, context.playerManager.getCurrentPlayer());
                // getAIPlayers()[0] needs at least one AI player; Awake in TestStdIntBase sets
                // GameConf aiPlayers to 1 before the players are created.
                giveTownToPlayer(9, 9, context.playerManager.getAIPlayers()[0]);
                this.startTile = context.gridManager.getTileAtPos(0, 0).GetComponent<TileBehaviour>();
                this.aiTown = context.gridManager.getTileAtPos(9, 9).GetComponent<TileBehaviour>().getTown();
                // The tile coord holds floats, so it is cast to int for createPlayerUnit; the unit
                // ends up on startTile, inside the player's town.
                this.unit1 = createPlayerUnit((int)this.startTile.coord.x, (int)this.startTile.coord.y, "Infantry");
                this.unit2 = createPlayerUnit(8, 8, "Infantry");
                this.unit3 = createAIUnit(8, 9, "Archers");
            },
            actions = new List<Func<bool>>
            {
            () =>
            { // Click on player's unit
                Debug.Log("Checking unit1");
                context.uiManager.moveCameraTo(this.unit1.GetComponent<Transform>().position);
                clickTile(this.startTile);
                Assert(context.uiManager.getPanel("UnitPanel").activeSelf, "UnitPanel is not active");
                // Both panels are expected here because unit1 sits inside the player's own town at
                // (0,0).
                Assert(context.uiManager.getPanel("TownPanel").activeSelf, "TownPanel is not active");
                var unitLocation = this.unit1.GetComponent<UnitBehaviour>().getLocation();
                Assert(unitLocation.GetComponent<TileBehaviour>().isSelected(), "Clicked on tile is not selected");
                Assert(context.uiManager.getButton("SplitUnitBtn").activeSelf, "SplitUnitBtn is not visible");
                Assert(context.unitManager.unitToMove == this.unit1.GetComponent<UnitBehaviour>(), "Unit1 not selected for movement");
                // Selection is cleared at the end of each player-unit step so that the next click
                // starts with no unit chosen for movement.
                context.unitManager.clearUnitSelection();
                return true;
            },
            () =>
            { // Click on player's unit
                Debug.Log("Checking unit2");
                context.uiManager.moveCameraTo(this.unit2.GetComponent<Transform>().position);
                var unitLocation = this.unit2.GetComponent<UnitBehaviour>().getLocation();
                clickTile(unitLocation.GetComponent<TileBehaviour>());
                Assert(context.uiManager.getPanel("UnitPanel").activeSelf, "UnitPanel is not active");
                // The test expects no town at (8,8), so only UnitPanel should open.
                Assert(!context.uiManager.getPanel("TownPanel").activeSelf, "TownPanel is active");
                Assert(unitLocation.GetComponent<TileBehaviour>().isSelected(), "Clicked on tile is not selected");
                Assert(context.uiManager.getButton("SplitUnitBtn").activeSelf, "SplitUnitBtn is not visible");
                Assert(context.unitManager.unitToMove == this.unit2.GetComponent<UnitBehaviour>(), "Unit2 not selected for movement");
                context.unitManager.clearUnitSelection();
                return true;
            },
            () =>
            { // Click unowned town
                GameObject clickTown = null;
                // Picks the first town with no owner; cleanup in TestStdIntBase sets every town's
                // owner to null, so any town other than the two given away in setup qualifies. If
                // the loop finds none, clickTown stays null and the next line throws.
                foreach (GameObject town in context.townManager.towns)
                {
                    if(town.GetComponent<TownBehaviour>().owner == null) {
                        clickTown = town;
                        break;
                    }
                }
                context.uiManager.moveCameraTo(clickTown.GetComponent<Transform>().position);
                var townTile = clickTown.GetComponent<TownBehaviour>().getLocation().GetComponent<TileBehaviour>();
                clickTile(townTile);
                // An empty town opens only TownPanel, with no unit panel.
                Assert(!context.uiManager.getPanel("UnitPanel").activeSelf, "UnitPanel is active");
                Assert(context.uiManager.getPanel("TownPanel").activeSelf, "TownPanel is not active");
                var townLocation = clickTown.GetComponent<TownBehaviour>().getLocation();
                Assert(townLocation.GetComponent<TileBehaviour>().isSelected(), "Clicked on tile is not selected");
                return true;
            },
            () =>
            { // Click AI town
                var clickTown = this.aiTown;
                context.uiManager.moveCameraTo(clickTown.GetComponent<Transform>().position);
                var townTile = clickTown.GetComponent<TownBehaviour>().getLocation().GetComponent<TileBehaviour>();
                clickTile(townTile);
                // Clicking a town owned by another player still opens TownPanel, just as for the
                // unowned town.
                Assert(!context.uiManager.getPanel("UnitPanel").activeSelf, "UnitPanel is active");
                Assert(context.uiManager.getPanel("TownPanel").activeSelf, "TownPanel is not active");
                var townLocation = clickTown.GetComponent<TownBehaviour>().getLocation();
                Assert(townLocation.GetComponent<TileBehaviour>().isSelected(), "Clicked on tile is not selected");
                return true;
            },
            () =>
            { // Click AI unit
                context.uiManager.moveCameraTo(this.unit3.GetComponent<Transform>().position);
                var unitLocation = this.unit3.GetComponent<UnitBehaviour>().getLocation();
                clickTile(unitLocation.GetComponent<TileBehaviour>());
                Assert(context.uiManager.getPanel("UnitPanel").activeSelf, "UnitPanel is not active");
                Assert(!context.uiManager.getPanel("TownPanel").activeSelf, "TownPanel is active");
                Assert(unitLocation.GetComponent<TileBehaviour>().isSelected(), "Clicked on tile is not selected");
                // An enemy unit can be inspected through UnitPanel but must not become unitToMove,
                // and the split button stays hidden.
                Assert(context.unitManager.unitToMove == null, "Unit selected for movement");
                Assert(!context.uiManager.getButton("SplitUnitBtn").activeSelf, "SplitUnitBtn is visible");
                return true;
            }
            }
        };
    }
}
