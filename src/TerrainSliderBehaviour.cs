using UnityEngine;
using System;
using System.Linq;
using UnityEngine.UI;

/// <summary>Manages the terrain slider interaction for controlling the number of terrain types in a map</summary>
public class TerrainSliderBehaviour : MonoBehaviour {
	// The labels to apply to slider values 0(None), 1(Low), 2(Normal), 3(High)
	private string[] sliderValLabels = new string[] {"None", "Low", "Normal", "High"};
	
	private void Start() {
		// Register the slider callback for all terrain types that are frequency settable
		foreach(string terrainType in TerrainManager.terrainTypeList()) {
			if(!TerrainManager.getTerrainData(terrainType).frequencySettable) {
				continue;
			}
			Slider slider = MainMenuManager.uiManager.getSlider(terrainType + "AmountSlider").GetComponent<Slider>();
			// A copy is made for the lambda, so each listener keeps its own terrain type and not
			// the loop variable.
			string sliderTerrainType = terrainType;
			slider.onValueChanged.AddListener((float val) => {
				moveTerrainSlider(sliderTerrainType);
			});
		}
	}
	
	/// <summary>Called when a terrain slider is changed</summary>
	/// <param name="terrainType">Terrain type of the slider</param>
	public void moveTerrainSlider(string terrainType) {
		string sliderName = terrainType + "AmountSlider";
		float val = MainMenuManager.uiManager.getSliderValue(sliderName);
		
		// At least one passable terrain must be set.
		if(val == 0 && TerrainManager.getTerrainData(terrainType).passable) {
			string[] passableTerrains = TerrainManager.getPassableTerrainNames();
			int passableNoneCt = passableTerrains.Where((string t) => MainMenuManager.uiManager.getSliderValue(t + "AmountSlider") == 0).Count();
			// If we're setting the last passable terrain to '0', then set to low (i.e. 1)
			if(passableNoneCt == passableTerrains.Count()) {
				// Setting the value fires onValueChanged again with 1, and that call updates the
				// label, so this one returns early.
				MainMenuManager.uiManager.getSlider(sliderName).GetComponent<Slider>().value = 1;
				return;
			}
		}
		
		setAmountTxt(terrainType, val);
	}
	
	/// <summary>Set the amount txt associated with a terrain slider/terrain type</summary>
	/// <param name="terrainType">The type of terrain</param>
	/// <param name="val">The value of the slider</param>
	public void setAmountTxt(string terrainType, float val) {
		string displayVal = sliderValLabels[0];
		if(val > 0) {
			if(TerrainManager.terrainTypes[terrainType].passable) {
				// Passable terrain values are whole steps from 0 to 3, matching the four labels; a
				// higher value would be out of range.
				displayVal = sliderValLabels[(int) val];
			} else {
				// Non-passable terrain is represented as a percentage.
				val = val * 10f;
				displayVal = val.ToString();
				displayVal += "%";	
			}
		}
		MainMenuManager.uiManager.setText(terrainType + "AmountTxt", displayVal);
	}
}
