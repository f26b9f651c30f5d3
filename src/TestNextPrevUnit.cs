/*
 * Checks next and previous unit cycling in the unit panel with one single-field test. Setup stacks
 * three named player units on (8,8), puts one on (8,9) and two AI units on (5,5), then selects the
 * (8,8) stack. Each unit's name is set so ArmyTitleTxt shows which unit the panel describes, and
 * the steps compare unitToMove and that title after each button press or tile click.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[IntegrationTest.DynamicTestAttribute("int_tests")]
public class TestNextPrevUnit : TestStdIntBase {
	private GameObject unit1;
	private GameObject unit2;
	private GameObject unit3;
	private GameObject unit4;
	private GameObject unit5;
	private GameObject unit6;
	/// <summary>
	/// Title text read back from the panel after each change.
	/// </summary>
	private string armyTitleTxt;
	
	// Use this for initialization
	void Start () {
		test = new TestDefinition() {
			setup = delegate() {
				unit1 = createPlayerUnit(8, 8, new Dictionary<string, int>() 
				                       {     
					{ "Infantry", 50 },
				});
				// Names are assigned after creation so the title can be compared with a known
				// string per unit.
				unit1.GetComponent<UnitBehaviour>().unitInfo.name = "unit1";
				
				unit2 = createPlayerUnit(8, 8, new Dictionary<string, int>() 
				                       {     
					{ "Archers", 50 },
				});
				unit2.GetComponent<UnitBehaviour>().unitInfo.name = "unit2";
				
				unit3 = createPlayerUnit(8, 8, new Dictionary<string, int>() 
				                       {     
					{ "Cavalry", 50 },
				});
				unit3.GetComponent<UnitBehaviour>().unitInfo.name = "unit3";
				
				// unit4 is created from a type name rather than counts, and stands alone on its
				// tile.
				unit4 = createPlayerUnit(8, 9, "Archers");
				unit4.GetComponent<UnitBehaviour>().unitInfo.name = "unit4";
				
				unit5 = createAIUnit(5, 5, new Dictionary<string, int>() 
				                     {     
					{ "Archers", 50 },
				});
				unit5.GetComponent<UnitBehaviour>().unitInfo.name = "unit5";
				
				unit6 = createAIUnit(5, 5, new Dictionary<string, int>() 
				                     {     
					{ "Cavalry", 50 },
				});
				unit6.GetComponent<UnitBehaviour>().unitInfo.name = "unit6";

				// Selecting the stack in setup means the first action already starts from unit1.
				clickTile(8, 8);
			},
			actions = new List<Func<bool>>() {
				delegate() {
					// The panel and both buttons must be visible for a tile holding three of the
					// player's units.
					Assert(context.uiManager.getPanel("UnitPanel").activeSelf, "UnitPanel is not active");
					Assert(context.uiManager.getButton("PrevUnitBtn").activeSelf, "PrevUnitBtn is not visible");
					Assert(context.uiManager.getButton("NextUnitBtn").activeSelf, "NextUnitBtn is not visible");

					Assert(context.unitManager.unitToMove == unit1.GetComponent<UnitBehaviour>(), "Unit1 not selected for movement");
					armyTitleTxt = context.uiManager.getText("ArmyTitleTxt").GetComponent<Text>().text;
					Assert(armyTitleTxt == "unit1", "Army discription is displaying incorrectly");
					// Each click is checked at once, so selection and title must update within
					// clickButton.
					clickButton("NextUnitBtn");

					Assert(context.unitManager.unitToMove == unit2.GetComponent<UnitBehaviour>(), "Unit2 not selected for movement");
					armyTitleTxt = context.uiManager.getText("ArmyTitleTxt").GetComponent<Text>().text;
					Assert(armyTitleTxt == "unit2", "Army discription is displaying incorrectly");
					clickButton("NextUnitBtn");

					Assert(context.unitManager.unitToMove == unit3.GetComponent<UnitBehaviour>(), "Unit3 not selected for movement");
					armyTitleTxt = context.uiManager.getText("ArmyTitleTxt").GetComponent<Text>().text;
					Assert(armyTitleTxt == "unit3", "Army discription is displaying incorrectly");
					// Next from the last unit wraps to unit1, and Prev from unit1 wraps back to
					// unit3.
					clickButton("NextUnitBtn");

					Assert(context.unitManager.unitToMove == unit1.GetComponent<UnitBehaviour>(), "Unit1 not selected for movement");
					armyTitleTxt = context.uiManager.getText("ArmyTitleTxt").GetComponent<Text>().text;
					Assert(armyTitleTxt == "unit1", "Army discription is displaying incorrectly");
					clickButton("PrevUnitBtn");

					Assert(context.unitManager.unitToMove == unit3.GetComponent<UnitBehaviour>(), "Unit3 not selected for movement");
					armyTitleTxt = context.uiManager.getText("ArmyTitleTxt").GetComponent<Text>().text;
					Assert(armyTitleTxt == "unit3", "Army discription is displaying incorrectly");

					return true;
				},
				delegate() {
					// A tile with a single unit shows the panel but hides both cycling buttons.
					clickTile(8, 9);
					Assert(context.uiManager.getPanel("UnitPanel").activeSelf, "UnitPanel is not active");
					Assert(!context.uiManager.getButton("PrevUnitBtn").activeSelf, "PrevUnitBtn is visible");
					Assert(!context.uiManager.getButton("NextUnitBtn").activeSelf, "NextUnitBtn is visible");

					// unit4 becomes the unit to move and its name is shown.
					Assert(context.unitManager.unitToMove == unit4.GetComponent<UnitBehaviour>(), "Unit4 not selected for movement");
					armyTitleTxt = context.uiManager.getText("ArmyTitleTxt").GetComponent<Text>().text;
					Assert(armyTitleTxt == "unit4", "Army discription is displaying incorrectly");

					return true;
				},
				delegate() {
					// On the AI stack the buttons and title still work, but neither AI unit may
					// become unitToMove.
					clickTile(5, 5);
					Assert(context.uiManager.getPanel("UnitPanel").activeSelf, "UnitPanel is not active");
					Assert(context.uiManager.getButton("PrevUnitBtn").activeSelf, "PrevUnitBtn is not visible");
					Assert(context.uiManager.getButton("NextUnitBtn").activeSelf, "NextUnitBtn is not visible");
				
					Assert(context.unitManager.unitToMove != unit5.GetComponent<UnitBehaviour>(), "Unit5 is selected for movement");
					armyTitleTxt = context.uiManager.getText("ArmyTitleTxt").GetComponent<Text>().text;
					Assert(armyTitleTxt == "unit5", "Army discription is displaying incorrectly");
					// Next on the AI stack should move the title from unit5 to unit6.
					clickButton("NextUnitBtn");
				
					Assert(context.unitManager.unitToMove != unit6.GetComponent<UnitBehaviour>(), "Unit6 is selected for movement");
					armyTitleTxt = context.uiManager.getText("ArmyTitleTxt").GetComponent<Text>().text;
					Assert(armyTitleTxt == "unit6", "Army discription is displaying incorrectly");
					
					return true;
				},
			}
		};
	}
}
