using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

/// <summary>State for the split unit panel</summary>
public class SplitUnitPanelState : PanelState  {
	private UnitBehaviour selectedUnit;
	
	/// <param name="unit">The unit to split</param>
	public void setUnit(UnitBehaviour unit) {
		if(unit == null) {
			// Every method below reads selectedUnit without a null check.
			throw new Exception("Cannot set unit state to null unit!");	
		}
		selectedUnit = unit;
		updateSplitUnitDetails();
	}
	
	/// <summary>Update all display details for the current split unit</summary>
	private void updateSplitUnitDetails() {
		// Every slider is reset to 0, so a split always starts with nothing moved into the new
		// unit.
		foreach(string type in UnitTypes.getTypes()) {
			Slider slider = getSliderForType(type);
			
			slider.interactable = true;
			slider.value = 0f;
			string leftTxt = "SplitOldUnit" + type + "Txt";
			string rightTxt = "SplitNewUnit" + type + "Txt";
			if(!selectedUnit.unitInfo.unitNumbers.ContainsKey(type)) {
				// Types the unit lacks keep a max value from an earlier unit, but they cannot be
				// moved and stay at 0.
				slider.interactable = false;
				context.uiManager.setText(leftTxt, string.Empty);
				context.uiManager.setText(rightTxt, string.Empty);
			} else {
				int totalNum = selectedUnit.unitInfo.unitNumbers[type];
				int newUnitNum = 0;
				context.uiManager.setText(leftTxt, totalNum.ToString());
				context.uiManager.setText(rightTxt, newUnitNum.ToString());
				slider.maxValue = totalNum;
			}
		}
	}
	
	/// <summary>Gets the slider game object for the specified unit type</summary>
	/// <param name="type">Unit type.</param>
	private Slider getSliderForType(string type) {
		string sliderName = type + "Slider";
		GameObject sliderObj = context.uiManager.getSlider(sliderName);
		return sliderObj.GetComponent<Slider>();
	}
	
	/// <summary>Called when a split unit slider is changed</summary>
	/// <param name="sliderType">The unit type of the slider that was changed.</param>
	public void onSliderMove(string sliderType) {
		Slider slider = getSliderForType(sliderType);
		string leftTxt = "SplitOldUnit" + sliderType + "Txt";
		string rightTxt = "SplitNewUnit" + sliderType + "Txt";
		
		// With 12 infantry and the slider at 5, the old unit shows 7 and the new unit shows 5.
		int newRemainingTotal = selectedUnit.unitInfo.unitNumbers[sliderType] - (int)slider.value;
		context.uiManager.setText(leftTxt, newRemainingTotal.ToString());
		context.uiManager.setText(rightTxt, slider.value.ToString());
	}
	
	/// <summary>Split the selected unit</summary>
	public void splitUnit() {
		Dictionary<string, int> splitNumbers = new Dictionary<string, int>();
		
		foreach(string type in UnitTypes.getTypes()) {
			Slider slider = getSliderForType(type);
			// Only types with a value above zero are passed, so the split map never holds zero
			// counts.
			if(slider.value > 0) {
				splitNumbers[type] = (int)slider.value;
			}
		}
		
		context.unitManager.splitUnit(selectedUnit, splitNumbers);
		context.uiManager.hide("SplitUnitPanel");
		// The unit panel is shown again for the original unit, which now has the smaller numbers.
		context.uiManager.showUnitPanel(selectedUnit);
	}
	
	/// <summary>Cancel the split unit action</summary>
	public void cancelSplitUnit() {
		context.uiManager.hide("SplitUnitPanel");
	}
}
