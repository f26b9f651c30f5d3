/*
 * Sets up the main menu's UI: static lists of panel, text, slider, button, dropdown and toggle
 * names go to the base manager, and setupButtonListeners wires the credits close button and the
 * settings flow. Opening settings hides the main menu and shows a panel owned by the save and load
 * UI manager, whose close callback brings the main menu back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MainMenuUIManager: BaseUIManager {
  /// <summary>
  /// Static fields are initialised before any instance constructor runs, so the base call receives
  /// filled lists.
  /// </summary>
  public MainMenuUIManager() : base(
    canvasName,
    panelNames,
    dynamicTxtNames,
    buttonNames,
    sliderNames,
    dropDownNames,
    toggleNames,
    inputFieldNames,
    imageNames
  ) {
  }

  private static Dictionary<string, bool> panelNames = new Dictionary<string, bool>{
    {"MainMenuPanel", false},
    {"NewGameAdvPanel", true},
    {"NewGamePanel", true},
    {"CreditsPanel", true}
  };

  private static string[] dynamicTxtNames = new string[] {
    "FieldsAmountTxt",
    "ForestAmountTxt",
    "HillsAmountTxt",
    "MountainsAmountTxt",
    "WaterAmountTxt"
  };

	private static string[] sliderNames = new string[] {
    "FieldsAmountSlider",
    "ForestAmountSlider",
    "HillsAmountSlider",
    "MountainsAmountSlider",
    "WaterAmountSlider"
  };

  private static string[] buttonNames = new string[] {
		"NewGameAdvBtn",
		"CloseCreditsBtn",
		"SettingsBtn"
  };
  
  private static string[] dropDownNames = new string[] {
    "MapSizeDropdown",
    "AIPlayersDropdown",
    "MoveOrderDropdown",
    "TilesetDropdown"
  };

  private static string[] toggleNames = new string[] {
    "AIAlliesToggle",
    "MapRevealedToggle",
    "FogOfWarToggle"
  };

  private static string[] inputFieldNames = new string[] {};
  private static string[] imageNames = new string[] {};

  private static string canvasName = "MainMenuCanvas";

  public void setupButtonListeners() {
    addButtonListener("CloseCreditsBtn", () => {
      hide("CreditsPanel");
      show("MainMenuPanel");
    });

    addButtonListener("SettingsBtn", () => {
      hide("MainMenuPanel");
      MainMenuManager.saveLoadUIManager.show("SettingsPanel");
// The settings panel is moved to a fixed local x of 236, keeping its y and z.
RectTransform rt = MainMenuManager.saveLoadUIManager.getPanel("SettingsPanel").GetComponent<RectTransform>();
  Vector3 v = rt.localPosition;
rt.localPosition = new Vector3(236, v.y , v.z);
	});

    // Assigning onClose replaces any earlier callback, so a repeated call leaves only one handler.
    MainMenuManager.saveLoadUIManager.getPanel("SettingsPanel").GetComponent<UIManagedPanel>().onClose = () => {
      show("MainMenuPanel");
    };
  }
}
