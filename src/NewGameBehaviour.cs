/*
 * Restores the main menu's new-game controls from PlayerPrefs when the menu starts, and turns the
 * chosen options into a new game. Start reads each saved key into its control through
 * MainMenuManager.uiManager. newGame reads the same controls back, copies the options into
 * GameConf.instance, saves them under the same keys and loads scene "1". Because newGame writes
 * these keys, the choices made for one game come back as the defaults the next time this menu
 * starts. Dropdowns are saved as their option index, not as the value that index stands for.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>Main menu new game behaviour</summary>
public class NewGameBehaviour : MonoBehaviour {
	private void Start() {
		// Set game configuration from player prefs
		if(PlayerPrefs.HasKey("mapSize")) {
			MainMenuManager.uiManager.getDropdown("MapSizeDropdown").GetComponent<Dropdown>().value = PlayerPrefs.GetInt("mapSize");
		}
		// Only the water key is checked, as a sign that terrain frequencies have been saved. A
		// type with no key of its own then gets GetFloat's default of 0.
		if(PlayerPrefs.HasKey("TerrainFreq_Water")) {
			foreach(string terrainType in TerrainManager.terrainTypeList()) {
				if(!TerrainManager.terrainTypes[terrainType].frequencySettable) {
					continue;
				}
				float frequency = PlayerPrefs.GetFloat("TerrainFreq_" + terrainType);
				MainMenuManager.uiManager.getSlider(terrainType + "AmountSlider").GetComponent<Slider>().value = frequency;
				// The label is set here with the same value, so it matches the restored slider.
				MainMenuManager.uiManager.getPanel("NewGameAdvPanel").GetComponent<TerrainSliderBehaviour>().setAmountTxt(terrainType, frequency);
			}
		}
		if(PlayerPrefs.HasKey("aiPlayers")) {
			MainMenuManager.uiManager.getDropdown("AIPlayersDropdown").GetComponent<Dropdown>().value = PlayerPrefs.GetInt("aiPlayers");
		}
		if(PlayerPrefs.HasKey("playerMoveOrder")) {
			MainMenuManager.uiManager.getDropdown("MoveOrderDropdown").GetComponent<Dropdown>().value = PlayerPrefs.GetInt("playerMoveOrder");
		}
		if(PlayerPrefs.HasKey("mapTileset")) {
			MainMenuManager.uiManager.getDropdown("TilesetDropdown").GetComponent<Dropdown>().value = PlayerPrefs.GetInt("mapTileset");
		}
		if(PlayerPrefs.HasKey("mapRevealed")) {
			// The value is stored as bool.ToString() text ("True" or "False"), which
			// Convert.ToBoolean parses back.
			bool isOn = Convert.ToBoolean(PlayerPrefs.GetString("mapRevealed"));
			MainMenuManager.uiManager.getToggle("MapRevealedToggle").GetComponent<Toggle>().isOn = isOn;
		}
		if(PlayerPrefs.HasKey("fogOfWar")) {
			bool isOn = Convert.ToBoolean(PlayerPrefs.GetString("fogOfWar"));
			MainMenuManager.uiManager.getToggle("FogOfWarToggle").GetComponent<Toggle>().isOn = isOn;
		}
		
		// Adjust ally toggle visibility, based on if AI will be placed or not.
		checkAIAllianceToggle();
	}
	
	/// <summary>Start a new game, with the configured options</summary>
	public void newGame() {
		Dropdown mapSizeDropdown = MainMenuManager.uiManager.getDropdown("MapSizeDropdown").GetComponent<Dropdown>();
		// An index outside 0 to 2 leaves mapSize at 0. For example, index 1 gives a map size of
		// 30.
		int mapSize = 0;
		if(mapSizeDropdown.value == 0) {
			mapSize = 20;
		} else if(mapSizeDropdown.value == 1) {
			mapSize = 30;
		} else if(mapSizeDropdown.value == 2) {
			mapSize = 40;
		}
		// The index is saved, not the size, so Start can assign it straight back to the dropdown.
		PlayerPrefs.SetInt("mapSize", mapSizeDropdown.value);
		GameConf.instance.mapSize = mapSize;
		
		foreach(string terrainType in TerrainManager.terrainTypeList()) {
			if(!TerrainManager.terrainTypes[terrainType].frequencySettable) {
				continue;
			}
			GameConf.instance.terrainFreqs[terrainType] = MainMenuManager.uiManager.getSliderValue(terrainType + "AmountSlider");
			PlayerPrefs.SetFloat("TerrainFreq_" + terrainType, MainMenuManager.uiManager.getSliderValue(terrainType + "AmountSlider"));
		}
		
		// Index 0 means one AI player, so 1 is added. PlayerPrefs keeps the raw index.
		GameConf.instance.aiPlayers = MainMenuManager.uiManager.getDropdown("AIPlayersDropdown").GetComponent<Dropdown>().value + 1;
		PlayerPrefs.SetInt("aiPlayers", MainMenuManager.uiManager.getDropdown("AIPlayersDropdown").GetComponent<Dropdown>().value);
		// When index 0 is selected, checkAIAllianceToggle has already hidden this toggle and
		// forced it off, so this reads false.
		GameConf.instance.aiAlliance = MainMenuManager.uiManager.isToggleOn("AIAlliesToggle");
		// The dropdown index is cast directly to the enum, so the option order must match the
		// enum's values. The same holds for the tileset dropdown.
		GameConf.instance.playerMoveOrder = (GameConf.PlayerMoveOrderOption) MainMenuManager.uiManager.getDropdownValue("MoveOrderDropdown");
		PlayerPrefs.SetInt("playerMoveOrder", MainMenuManager.uiManager.getDropdownValue("MoveOrderDropdown"));
		GameConf.instance.tileset = (GameConf.Tileset) MainMenuManager.uiManager.getDropdownValue("TilesetDropdown");
		PlayerPrefs.SetInt("mapTileset", MainMenuManager.uiManager.getDropdownValue("TilesetDropdown"));
		GameConf.instance.mapRevealed = MainMenuManager.uiManager.isToggleOn("MapRevealedToggle");
		PlayerPrefs.SetString("mapRevealed", MainMenuManager.uiManager.isToggleOn("MapRevealedToggle").ToString());
		GameConf.instance.fogOfWar = MainMenuManager.uiManager.isToggleOn("FogOfWarToggle");
		PlayerPrefs.SetString("fogOfWar", MainMenuManager.uiManager.isToggleOn("FogOfWarToggle").ToString());
				
		// Every GameConf and PlayerPrefs write happens before the scene load.
		SceneManager.LoadScene("1");
	}
	
	/// <summary>Toggle the visibility of advanced game configuration options</summary>
	public void toggleAdvanced() {
		GameObject panel = MainMenuManager.uiManager.getPanel("NewGameAdvPanel");
		panel.SetActive(!panel.activeSelf);
		GameObject btn = MainMenuManager.uiManager.getButton("NewGameAdvBtn");
		// The label follows the panel's new state, so an opened panel shows "Hide Advanced".
		btn.GetComponentInChildren<Text>().text = panel.activeSelf ? "Hide Advanced" : "Advanced Options";
	}
	
	/// <summary>Toggle the ally toggle visibility, based on if AI will be placed or not.</summary>
	public void checkAIAllianceToggle() {
		Toggle toggle = MainMenuManager.uiManager.getToggle("AIAlliesToggle").GetComponent<Toggle>();
		// With a single AI there is no one to ally with, so the toggle is hidden and set off as
		// well. Setting it off keeps newGame from reading a stale true.
		if(MainMenuManager.uiManager.getDropdown("AIPlayersDropdown").GetComponent<Dropdown>().value == 0) {
			toggle.gameObject.SetActive(false);
			toggle.isOn = false;
		} else {
			toggle.gameObject.SetActive(true);
		}
	}
}
