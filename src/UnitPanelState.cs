/*
 * Fills the unit panel for one selected unit and lets the player move among that owner's units on
 * the same tile. setUnit must be called first; it stores the unit and writes the troop counts,
 * sprites, strength, moves and button visibility. nextUnit and prevUnit step through the tile's
 * unit list with wrap-around and hand the chosen one to unitManager.selectUnit. showSplitUnit
 * passes the same unit to the split panel.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>Encapsulates state for the unit panel</summary>
public class UnitPanelState : PanelState {
	private UnitBehaviour selectedUnit;
	
	/// <param name="unit">Unit to show in panel</param>
	public void setUnit(UnitBehaviour unit) {
		// A null unit throws before the stored unit is replaced.
		if(unit == null) {
			throw new Exception("Cannot set unit state to null unit!");
		}
		selectedUnit = unit;
		updateUnitDetails();
	}
	
	/// <summary>Show the unit splitting panel</summary>
	public void showSplitUnit() {
		context.uiManager.showSplitUnitPanel(selectedUnit);
	}
	
	/// <summary>Go to the next unit in the tile</summary>
	public void nextUnit() {
		// The list holds only the units on this tile that belong to the selected unit's owner.
		// With 3 units, index 2 moves to 3, which wraps to 0.
		List<GameObject> units = selectedUnit.getLocation().GetComponent<TileBehaviour>().getUnits(selectedUnit.owner);
		
		int idx = units.IndexOf(selectedUnit.gameObject);
		idx++;
		if(idx == units.Count) {
			idx = 0;
		}
		context.unitManager.selectUnit(units[idx]);
	}
	
	/// <summary>Go to the previous unit in the tile</summary>
	public void prevUnit() {
		List<GameObject> units = selectedUnit.getLocation().GetComponent<TileBehaviour>().getUnits(selectedUnit.owner);
		
		int idx = units.IndexOf(selectedUnit.gameObject);
		idx--;
		// The first unit wraps to the last. With 3 units, 0 becomes -1 and then 2.
		if(idx == -1) {
			idx = units.Count - 1;
		}
		context.unitManager.selectUnit(units[idx]);
	}
	
	/// <summary>Update all display details for the current unit</summary>
	private void updateUnitDetails() {
		// Only the current player's units can be split and show their remaining moves.
		bool isFriendlyUnit = selectedUnit.owner == context.playerManager.getCurrentPlayer();
		context.uiManager.getButton("SplitUnitBtn").SetActive(isFriendlyUnit);
		
		List<GameObject> unitsInTile = selectedUnit.getLocation().GetComponent<TileBehaviour>().getUnits(selectedUnit.owner);
		// Prev and next are shown only when the owner has more than one unit on the tile.
		bool showUnitSwitch = unitsInTile.Count > 1 ? true : false;
		context.uiManager.getButton("PrevUnitBtn").SetActive(showUnitSwitch);
		context.uiManager.getButton("NextUnitBtn").SetActive(showUnitSwitch);
		
		// Only the three troop types Infantry, Archers and Cavalry are shown, each with a sprite
		// in the owner's color.
		context.uiManager.setText("UnitInfoInfantryTxt", selectedUnit.unitInfo.getTroopSize("Infantry").ToString());
		context.uiManager.setText("UnitInfoArchersTxt", selectedUnit.unitInfo.getTroopSize("Archers").ToString());
		context.uiManager.setText("UnitInfoCavalryTxt", selectedUnit.unitInfo.getTroopSize("Cavalry").ToString());
		context.uiManager.setImageSprite("UnitInfoInfantryImage", AssetManager.instance.getUnitSprite("Infantry", selectedUnit.owner.colorName));
		context.uiManager.setImageSprite("UnitInfoArchersImage", AssetManager.instance.getUnitSprite("Archers", selectedUnit.owner.colorName));
		context.uiManager.setImageSprite("UnitInfoCavalryImage", AssetManager.instance.getUnitSprite("Cavalry", selectedUnit.owner.colorName));
		context.uiManager.setText("UnitInfoTotalStrTxt", selectedUnit.unitInfo.totalUnitStr().ToString());
		if(isFriendlyUnit) {
			context.uiManager.getText("UnitInfoMovesTxt").SetActive(true);
			context.uiManager.getText("UnitInfoMovesLabel").SetActive(true);
			context.uiManager.setText("UnitInfoMovesTxt", selectedUnit.movesRemaining().ToString());
		} else {
			context.uiManager.getText("UnitInfoMovesTxt").SetActive(false);
			context.uiManager.getText("UnitInfoMovesLabel").SetActive(false);	
		}
		context.uiManager.setText("ArmyTitleTxt", selectedUnit.unitInfo.name);
	}
}
