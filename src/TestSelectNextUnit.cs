/*
 * Exercises the select-next-unit button through six test definitions added to testList, each with
 * its own setup and an ordered list of actions. The three unit fields are shared by all of them
 * and are overwritten by whichever setup runs, so an action only refers to units from its own
 * test. Most actions either click SelNextUnitBtn or assert which unit
 * context.unitManager.unitToMove now holds, alternating so that each click's effect is checked
 * before the next. The expected cycle follows the order the units were created in, skipping units
 * with no moves left or marked done and wrapping back to the start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[IntegrationTest.DynamicTestAttribute("int_tests")]
[IntegrationTest.TimeoutAttribute(20.0f)]
public class TestSelectNextUnit : TestStdIntBase
{
    /// <summary>
    /// Set by each setup; unit3 is left untouched by the two tests that create fewer than three
    /// units, and those tests never read it.
    /// </summary>
    private UnitBehaviour unit1;
    private UnitBehaviour unit2;
    private UnitBehaviour unit3;


    // Use this for initialization
    void Start()
    {
        testList.Add(new TestDefinition
        {
            label = "Select next unit rotates through units",
            setup = () =>
            {
                // Units are created on distinct tiles (5,5), (4,4) and (3,3), and the asserts
                // below expect them to be cycled in this creation order.
                this.unit1 = createPlayerUnit(5, 5, "Infantry").GetComponent<UnitBehaviour>();
                this.unit2 = createPlayerUnit(4, 4, "Infantry").GetComponent<UnitBehaviour>();
                this.unit3 = createPlayerUnit(3, 3, "Infantry").GetComponent<UnitBehaviour>();
            },
            actions = new List<Func<bool>>
            {
            () =>
            { // Click selectNextUnitBtn for first unit
                // The first press is expected to land on unit1, the first unit created.
                clickButton("SelNextUnitBtn");
                return true;
            },
            () =>
            { // Assert [0] is selected
                // The click and its check sit in separate actions, and this one only reads the
                // current selection.
                Assert(context.unitManager.unitToMove == this.unit1, "Wrong unit selected");
                return true;
            },
            () =>
            { // Click selectNextUnitBtn for second unit
                clickButton("SelNextUnitBtn");
                return true;
            },
            () =>
            { // Assert [1] is selected
                Assert(context.unitManager.unitToMove == this.unit2, "Wrong unit selected");
                return true;
            },
            () =>
            { // Click selectNextUnitBtn for third unit
                clickButton("SelNextUnitBtn");
                return true;
            },
            () =>
            { // Assert [2] is selected
                Assert(context.unitManager.unitToMove == this.unit3, "Wrong unit selected");
                return true;
            },
            () =>
            { // Click selectNextUnitBtn, expect wrap
                // This is the fourth press with three units, so the cycle is expected to wrap from
                // unit3 back to unit1 rather than stop or clear the selection.
                clickButton("SelNextUnitBtn");
                return true;
            },
            () =>
            { // Assert [0] is selected
                Assert(context.unitManager.unitToMove == this.unit1, "Wrong unit selected");
                return true;
            }
            }
        });
        testList.Add(new TestDefinition
        {
            label = "Select next unit ignores units that can't move",
            setup = () =>
            {
                this.unit1 = createPlayerUnit(5, 5, "Infantry").GetComponent<UnitBehaviour>();
                this.unit2 = createPlayerUnit(4, 4, "Infantry").GetComponent<UnitBehaviour>();
                // With zero moves remaining unit2 is not eligible, so the cycle should run unit1,
                // unit3, unit1.
                this.unit2.setMovesRemaining(0);
                this.unit3 = createPlayerUnit(2, 3, "Infantry").GetComponent<UnitBehaviour>();
            },
            actions = new List<Func<bool>>
            {
            () =>
            { // Click selectNextUnitBtn for first unit
                clickButton("SelNextUnitBtn");
                return true;
            },
            () =>
            { // Assert unit1 is selected
                // unit1 is picked first since it is eligible and was created first.
                Assert(context.unitManager.unitToMove == this.unit1, "Wrong unit selected");
                return true;
            },
            () =>
            { // Click selectNextUnitBtn for second unit
                clickButton("SelNextUnitBtn");
                return true;
            },
            () =>
            { // Assert unit3 is selected
                // unit2 is passed over here because setMovesRemaining(0) was applied to it in
                // setup.
                Assert(context.unitManager.unitToMove == this.unit3, "Wrong unit selected");
                return true;
            },
            () =>
            { // Click selectNextUnitBtn, expect wrap
                clickButton("SelNextUnitBtn");
                return true;
            },
            () =>
            { // Assert unit1 is selected
                Assert(context.unitManager.unitToMove == this.unit1, "Wrong unit selected");
                return true;
            }
            }
        });
        testList.Add(new TestDefinition
        {
            label = "Select next unit ignores units marked as done moving",
            setup = () =>
            {
                // These are the same three eligible units as in the first test; here done-marking
                // is driven through the UI buttons rather than by calling the behaviour.
                this.unit1 = createPlayerUnit(5, 5, "Infantry").GetComponent<UnitBehaviour>();
                this.unit2 = createPlayerUnit(4, 4, "Infantry").GetComponent<UnitBehaviour>();
                this.unit3 = createPlayerUnit(2, 3, "Infantry").GetComponent<UnitBehaviour>();
            },
            actions = new List<Func<bool>>
            {
            () =>
            { // Click selectNextUnitBtn for first unit
                // Click toggleDoneBtn for first unit
                clickButton("SelNextUnitBtn");
                // Both clicks share one action: unit1 is selected first and then toggled done
                // while still selected, so the next assert confirms that toggling does not change
                // unitToMove.
                clickButton("ToggleDoneBtn");
                return true;
            },
            () =>
            { // Assert unit1 is selected
                Assert(context.unitManager.unitToMove == this.unit1, "Wrong unit selected");
                return true;
            },
            () =>
            { // Click selectNextUnitBtn for second unit
                clickButton("SelNextUnitBtn");
                return true;
            },
            () =>
            { // Assert unit2 is selected
                Assert(context.unitManager.unitToMove == this.unit2, "Wrong unit selected");
                return true;
            },
            () =>
            { // Click selectNextUnitBtn for third unit
                clickButton("SelNextUnitBtn");
                return true;
            },
            () =>
            { // Assert unit3 is selected
                Assert(context.unitManager.unitToMove == this.unit3, "Wrong unit selected");
                return true;
            },
            () =>
            { // Click selectNextUnitBtn, expect wrap over unit1
                // After unit3 the cycle wraps, but unit1 was marked done in the first action, so
                // it is skipped and unit2 comes up instead.
                clickButton("SelNextUnitBtn");
                return true;
            },
            () =>
            { // Assert unit2 is selected
                Assert(context.unitManager.unitToMove == this.unit2, "Wrong unit selected");
                return true;
            }
            }
        });
        testList.Add(new TestDefinition
        {
            label = "Select next unit handles only 1 available unit",
            setup = () =>
            {
                this.unit1 = createPlayerUnit(5, 5, "Infantry").GetComponent<UnitBehaviour>();
                this.unit2 = createPlayerUnit(4, 4, "Infantry").GetComponent<UnitBehaviour>();
                // Only unit1 remains eligible, so every press, including the second, is expected
                // to keep unit1 selected rather than clear the selection.
                this.unit2.setMovesRemaining(0);
            },
            actions = new List<Func<bool>>
            {
            () =>
            { // Click selectNextUnitBtn for first unit
                clickButton("SelNextUnitBtn");
                return true;
            },
            () =>
            { // Assert [0] is selected
                Assert(context.unitManager.unitToMove == this.unit1, "Wrong unit selected");
                return true;
            },
            () =>
            { // Click selectNextUnitBtn for second unit
                clickButton("SelNextUnitBtn");
                return true;
            },
            () =>
            { // Assert [0] is selected
                Assert(context.unitManager.unitToMove == this.unit1, "Wrong unit selected");
                return true;
            }
            }
        });
        testList.Add(new TestDefinition
        {
            label = "Select next unit handles no available units",
            setup = () =>
            {
                this.unit1 = createPlayerUnit(5, 5, "Infantry").GetComponent<UnitBehaviour>();
                // The unit is marked done directly on the behaviour rather than through
                // ToggleDoneBtn, leaving the player with no eligible unit at all.
                this.unit1.toggleDoneMoving();
            },
            actions = new List<Func<bool>>
            {
            () =>
            { // Click selectNextUnitBtn
                clickButton("SelNextUnitBtn");
                return true;
            },
            () =>
            { // Assert nothing is selected
                // With nothing eligible the press must leave unitToMove null; the message text is
                // only what Assert reports on failure.
                Assert(context.unitManager.unitToMove == null, "No units selected");
                return true;
            }
            }
        });
        testList.Add(new TestDefinition
        {
            label = "Select next unit handles last selected unit getting destroyed",
            setup = () =>
            {
                this.unit1 = createPlayerUnit(5, 5, "Infantry").GetComponent<UnitBehaviour>();
                this.unit2 = createPlayerUnit(4, 4, "Infantry").GetComponent<UnitBehaviour>();
                this.unit3 = createPlayerUnit(3, 3, "Infantry").GetComponent<UnitBehaviour>();
            },
            actions = new List<Func<bool>>
            {
            () =>
            { // Click unit1 location to select
                // unit1 is selected by clicking its tile instead of the button, so this test also
                // covers a selection made outside the cycle.
                clickTile(5, 5);
                Assert(context.unitManager.unitToMove == unit1, "Unit1 not selected");
                return true;
            },
            () =>
            { // Destroy unit1
                // This only marks unit1 for destruction; execDestroyUnits is called in the cleanup
                // of TestStdIntBase, and this action does not call it.
                context.unitManager.markForDestruction(unit1);
                return true;
            },
            () =>
            { // Click selectNextUnitBtn
                clickButton("SelNextUnitBtn");
                return true;
            },
            () =>
            { // Assert unit2 is selected
                // The cycle is expected to continue from the destroyed unit's place to unit2
                // instead of failing or restarting at unit1.
                Assert(context.unitManager.unitToMove == this.unit2, "Wrong unit selected");
                return true;
            },
            () =>
            { // Click selectNextUnitBtn for third unit
                clickButton("SelNextUnitBtn");
                return true;
            },
            () =>
            { // Assert unit3 is selected
                // The third press moves on to unit3, so the order after the destroyed unit still
                // follows creation order.
                Assert(context.unitManager.unitToMove == this.unit3, "Wrong unit selected");
                return true;
            }
            }
        });
    }
}
