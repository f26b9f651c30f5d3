/*
 * Tests splitting a unit in two through three test definitions: one uses the split panel and its
 * sliders, and two use the quick split hotkey. Each setup places a player unit at (5,5) built from
 * a dictionary of troop counts, and the actions select it by clicking its tile before splitting.
 * After a split the player's unit list is expected to hold the original unit at index 0 and the
 * new one at index 1, with the new one selected for movement. expectedOldInfantry and
 * expectedOldArchers carry values computed in one action into the checks of a later one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[IntegrationTest.DynamicTestAttribute("int_tests")]
[IntegrationTest.TimeoutAttribute(20.0f)]
public class TestSplitUnit : TestStdIntBase
{
    private GameObject unit1;
    /// <summary>
    /// Computed while the panel is open from the unit's counts before the split and read after
    /// ExecSplitUnitBtn; for example, 50 infantry minus a slider at 30 gives 20.
    /// </summary>
    private int expectedOldInfantry;
    private int expectedOldArchers;


    // Use this for initialization
    void Start()
    {
        testList.Add(new TestDefinition
        {
            label = "Split unit via panel",
            setup = () =>
            {
                // The unit has Infantry 50 and Archers 50 with no Cavalry entry, so the panel
                // should offer no cavalry to move.
                unit1 = createPlayerUnit(5, 5,
                                         new Dictionary<string, int>() {
                                             { "Infantry", 50 },
                                             { "Archers", 50 }
                                         });
            },
            actions = new List<Func<bool>>
            {
            () =>
            { // Click unit location to select
                // Clicking the unit's tile selects it, which the SplitUnitBtn step below relies
                // on.
                clickTile(5, 5);
                return true;
            },
            () =>
            { // Click splitUnitBtn
                clickButton("SplitUnitBtn");
                // activeInHierarchy is checked, so the panel counts as hidden if any parent is
                // inactive.
                Assert(context.uiManager.getPanel("SplitUnitPanel").activeInHierarchy, "Split unit panel not visible");
                return true;
            },
            () =>
            { // Adjust sliders, check totals update correctly
                // Adjust infantry and archers
                context.uiManager.getSlider("InfantrySlider").GetComponent<Slider>().value = 30.0f;
                context.uiManager.getSlider("ArchersSlider").GetComponent<Slider>().value = 40.0f;
                // Assigning Slider.value raises the slider's onValueChanged event, and the texts
                // are read straight after in the same action, so they are expected to show the new
                // unit's 30 and 40 already.
                Assert(context.uiManager.getText("SplitNewUnitInfantryTxt").GetComponent<Text>().text == "30", "New Unit Infantry text not set correctly");
                Assert(context.uiManager.getText("SplitNewUnitArchersTxt").GetComponent<Text>().text == "40", "New Unit Archers text not set correctly");
                // The old unit keeps what the sliders leave: 50 - 30 = 20 infantry and 50 - 40 =
                // 10 archers, read from the still unsplit unit.
                expectedOldInfantry = unit1.GetComponent<UnitBehaviour>().unitInfo.unitNumbers["Infantry"] - 30;
                expectedOldArchers = unit1.GetComponent<UnitBehaviour>().unitInfo.unitNumbers["Archers"] - 40;
                Assert(context.uiManager.getText("SplitOldUnitInfantryTxt").GetComponent<Text>().text == expectedOldInfantry.ToString(), "Old Unit Infantry text not set correctly");
                Assert(context.uiManager.getText("SplitOldUnitArchersTxt").GetComponent<Text>().text == expectedOldArchers.ToString(), "Old Unit Archers text not set correctly");
                // Check other slider isn't interactable
                Assert(!context.uiManager.getSlider("CavalrySlider").GetComponent<Slider>().interactable, "Cavlary Slider is interactable, when it shouldn't be");
                return true;
            },
            () =>
            { // Click execSplitUnitBtn
                clickButton("ExecSplitUnitBtn");
                // Executing the split is expected to close the panel at once.
                Assert(!context.uiManager.getPanel("SplitUnitPanel").activeInHierarchy, "Split unit panel still visible");
                return true;
            },
            () =>
            { // Check new units are created, and new units are correct
                var playerUnits = context.unitManager.getUnitsForPlayer(context.playerManager.getCurrentPlayer());
                Assert(playerUnits.Count == 2, "Player doesn't have 2 units");
                // Index 0 is taken as the original and index 1 as the new unit, so the test
                // depends on getUnitsForPlayer returning units in creation order.
                Dictionary<string, int> oldUnitNumbers = playerUnits[0].unitInfo.unitNumbers;
                Dictionary<string, int> newUnitNumbers = playerUnits[1].unitInfo.unitNumbers;
                Assert(oldUnitNumbers["Infantry"] == expectedOldInfantry, "Wrong number of infantry units in old unit");
                Assert(oldUnitNumbers["Archers"] == expectedOldArchers, "Wrong number of archer units in old unit");
                // Absent types must stay absent: a Cavalry key, even with a count of 0, fails this
                // check.
                Assert(!oldUnitNumbers.ContainsKey("Cavalry"), "Wrong number of cavalry units in old unit");
                Assert(context.unitManager.unitToMove == playerUnits[1], "New unit is not selected");
                Assert(newUnitNumbers["Infantry"] == 30, "Wrong number of infantry units in new unit");
                // The new unit's counts match the slider values exactly: 30 infantry and 40
                // archers.
                Assert(newUnitNumbers["Archers"] == 40, "Wrong number of archer units in new unit");
                Assert(!newUnitNumbers.ContainsKey("Cavalry"), "Wrong number of cavalry units in new unit");
                return true;
            },
            }
        });
        testList.Add(new TestDefinition
        {
            label = "Quick split",
            setup = () =>
            {
                // This is the same 50/50 unit as in the panel test, so halving gives whole
                // numbers.
                unit1 = createPlayerUnit(5, 5,
                                         new Dictionary<string, int>() {
                                             { "Infantry", 50 },
                                             { "Archers", 50 }
                                         });
            },
            actions = new List<Func<bool>>
            {
            () =>
            { // Press quick split hotkey without selected unit
                // The hotkey is pressed before anything is selected, so it must do nothing and the
                // count stays at one.
                pressKey("q");
                return true;
            },
            () =>
            { // Check unit count remains the same after the above
                var playerUnits = context.unitManager.getUnitsForPlayer(context.playerManager.getCurrentPlayer());
                Assert(playerUnits.Count == 1, "Unit count incorrect after quick split press without selection");
                return true;
            },
            () =>
            { // Click unit location to select
                // Selecting the unit now gives the same hotkey something to act on.
                clickTile(5, 5);
                return true;
            },
            () =>
            { // Press quick split hotkey
                pressKey("q");
                return true;
            },
            () =>
            { // Check new units are created, and new units are correct, the same as if you'd pressed execSplitUnitBtn
                var playerUnits = context.unitManager.getUnitsForPlayer(context.playerManager.getCurrentPlayer());
                // The layout matches the panel split: two units, with the original first.
                Assert(playerUnits.Count == 2, "Player doesn't have 2 units after quick split");
                Dictionary<string, int> oldUnitNumbers = playerUnits[0].unitInfo.unitNumbers;
                Dictionary<string, int> newUnitNumbers = playerUnits[1].unitInfo.unitNumbers;
                // Quick split halves each count: 50 / 2 = 25 for both infantry and archers in each
                // unit.
                AssertEqual(oldUnitNumbers["Infantry"], 25, "Wrong number of infantry units in old unit");
                AssertEqual(oldUnitNumbers["Archers"], 25, "Wrong number of archer units in old unit");
                Assert(!oldUnitNumbers.ContainsKey("Cavalry"), "Wrong number of cavalry units in old unit");
                AssertEqual(newUnitNumbers["Infantry"], 25, "Wrong number of infantry units in new unit");
                AssertEqual(newUnitNumbers["Archers"], 25, "Wrong number of archer units in new unit");
                Assert(!newUnitNumbers.ContainsKey("Cavalry"), "Wrong number of cavalry units in new unit");
                Assert(context.unitManager.unitToMove == playerUnits[1], "New unit is not selected");
                return true;
            },
            }
        });
        testList.Add(new TestDefinition
        {
            label = "Quick split",
            setup = () =>
            {
                // Every count here is even (220, 80, 30), so the halves 110, 40 and 15 are exact
                // and no rounding case is covered.
                unit1 = createPlayerUnit(5, 5,
                                         new Dictionary<string, int>() {
                                             { "Infantry", 220 },
                                             { "Archers", 80 },
                                             { "Cavalry", 30 }
                                         });
            },
            actions = new List<Func<bool>>
            {
            () =>
            { // Click unit location to select
                clickTile(5, 5);
                return true;
            },
            () =>
            { // Press quick split hotkey
                pressKey("q");
                return true;
            },
            () =>
            { // Check new units are created, and new units are correct, the same as if you'd pressed execSplitUnitBtn
                var playerUnits = context.unitManager.getUnitsForPlayer(context.playerManager.getCurrentPlayer());
                Assert(playerUnits.Count == 2, "Player doesn't have 2 units after quick split");
                Dictionary<string, int> oldUnitNumbers = playerUnits[0].unitInfo.unitNumbers;
                Dictionary<string, int> newUnitNumbers = playerUnits[1].unitInfo.unitNumbers;
                // Both halves must report the same totalUnitStr of 235; the value comes from
                // UnitInfo, not from summing the counts here.
                AssertEqual(playerUnits[0].unitInfo.totalUnitStr(), 235, "Total old unit strength incorrect");
                AssertEqual(oldUnitNumbers["Infantry"], 110, "Wrong number of infantry units in old unit");
                AssertEqual(oldUnitNumbers["Archers"], 40, "Wrong number of archer units in old unit");
                AssertEqual(oldUnitNumbers["Cavalry"], 15, "Wrong number of cavalry units in old unit");
                AssertEqual(playerUnits[1].unitInfo.totalUnitStr(), 235, "Total new unit strength incorrect");
                AssertEqual(newUnitNumbers["Infantry"], 110, "Wrong number of infantry units in new unit");
                AssertEqual(newUnitNumbers["Archers"], 40, "Wrong number of archer units in new unit");
                AssertEqual(newUnitNumbers["Cavalry"], 15, "Wrong number of cavalry units in new unit");
                // As with the panel split, the new unit at index 1 is left selected.
                Assert(context.unitManager.unitToMove == playerUnits[1], "New unit is not selected");
                return true;
            },
            }
        });
    }
}
