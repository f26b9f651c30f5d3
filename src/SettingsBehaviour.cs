using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

/// <summary>Settings panel behavior, serves as a bridge between UIManager and Unity commands</summary>
public class SettingsBehaviour : UIManagedPanel {
	private Resolution[] resolutions;
	private string[] qualityNames;
	
	/// <summary>Avoid the resolution changed triggers when setting the controls to initial values</summary>
	private bool triggersEnabled = true;
	
	private void Start() {
		if(uiManager == null) {
			return;
		}
		
		triggersEnabled = false;
		
		// Set up resolution dropdown with possible options
		resolutions = Screen.resolutions;
		// Some platforms report no resolutions; the dropdown is then turned off, and
		// onResolutionChange would have nothing to index.
		if(resolutions.Length == 0) {
			uiManager.getDropdown("ResolutionDropDown").GetComponent<Dropdown>().captionText.text = "Unavailable";
			uiManager.getDropdown("ResolutionDropDown").GetComponent<Dropdown>().interactable = false;
		} else {
			int currentResIdx = 0;
			List<Dropdown.OptionData> opts = new List<Dropdown.OptionData>();
			int idx = 0;
			foreach(Resolution res in resolutions) {
				// If no entry equals the current resolution, the dropdown shows the first entry.
				if(res.Equals(Screen.currentResolution)) {
					currentResIdx = idx;
				}
				Dropdown.OptionData optData = new Dropdown.OptionData();
				optData.text = res.width + "x" + res.height;
				opts.Add(optData);
				idx++;
			}
			
			Dropdown dropdown = uiManager.getDropdown("ResolutionDropDown").GetComponent<Dropdown>();
			dropdown.options = opts;
			dropdown.value = currentResIdx;
		}
		
		// Set game volume slider to existing value
		uiManager.getSlider("SFXVolumeSlider").GetComponent<Slider>().value = AudioListener.volume;
		
		// Set up quality dropdown with possible options
		qualityNames = QualitySettings.names;
		List<Dropdown.OptionData> qualityOpts = new List<Dropdown.OptionData>();
		foreach(string qualityName in qualityNames) {
			Dropdown.OptionData optData = new Dropdown.OptionData();
			optData.text = qualityName;
			qualityOpts.Add(optData);
		}
		
		Dropdown qualityDropdown = uiManager.getDropdown("QualityDropDown").GetComponent<Dropdown>();
		qualityDropdown.options = qualityOpts;
		// Quality levels are indexed in the same order as QualitySettings.names, so the current
		// level is also the dropdown index.
		qualityDropdown.value = QualitySettings.GetQualityLevel();
		
		// Set up fullscreen toggle
		uiManager.getToggle("FullScreenToggle").GetComponent<Toggle>().isOn = Screen.fullScreen;
		
		// Triggers are turned back on before the name and AI speed settings are set, so setting
		// the AI speed slider below saves its value again.
		triggersEnabled = true;
		
		// Handle the player name config setting
		if(!PlayerPrefs.HasKey("playerName")) {
			// Writes a default name so later reads always find a key.
			PlayerPrefs.SetString("playerName", "Player");
		}
		uiManager.getInputField("PlayerNameInput").GetComponent<InputField>().text = PlayerPrefs.GetString("playerName");
		
		if(PlayerPrefs.HasKey("AIMoveSpeed")) {
			uiManager.getSlider("AIMoveSpeedSlider").GetComponent<Slider>().value = PlayerPrefs.GetFloat("AIMoveSpeed");
		}
	}
	
	/// <summary>Called when the SFX volume slider is changed by the player</summary>
	public void onSFXVolumeChange() {
		if(!triggersEnabled) {
			return;
		}
		
		// Adjust the volume for all audio in the scene
		AudioListener.volume = uiManager.getSliderValue("SFXVolumeSlider");
		PlayerPrefs.SetFloat("SFXVolume", uiManager.getSliderValue("SFXVolumeSlider"));
	}
	
	/// <summary>Called when the resolution drop down is changed by the player</summary>
	public void onResolutionChange() {
		if(!triggersEnabled) {
			return;
		}
		
		// The dropdown index matches the resolutions array, because both were built in the same
		// order in Start.
		Resolution newRes = resolutions[uiManager.getDropdownValue("ResolutionDropDown")];
		Screen.SetResolution(newRes.width, newRes.height, uiManager.isToggleOn("FullScreenToggle"));
		// These keys are the ones Unity's own standalone player uses to store screen settings.
		PlayerPrefs.SetInt("Screenmanager Resolution Width", newRes.width);
		PlayerPrefs.SetInt("Screenmanager Resolution Height", newRes.height);
	}
	
	/// <summary>Called when the quality drop down is changed by the player</summary>
	public void onQualityChange() {
		if(!triggersEnabled) {
			return;
		}
		
		QualitySettings.SetQualityLevel(uiManager.getDropdownValue("QualityDropDown"));
		PlayerPrefs.SetInt("UnityGraphicsQuality", uiManager.getDropdownValue("QualityDropDown"));
	}
	
	/// <summary>Called when the fullscreen toggle is changed by the player</summary>
	public void onFullScreenToggle() {
		if(!triggersEnabled) {
			return;
		}
		
		Screen.fullScreen = uiManager.isToggleOn("FullScreenToggle");
		// Reads back Screen.fullScreen, the value just set, so the stored flag follows the toggle.
		PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", Screen.fullScreen ? 1 : 0);
		Resolution res = Screen.currentResolution;
		Logging.Log("Width: " + res.width + "; Height: " + res.height);
	}
	
	/// <summary>Called when the player name changes</summary>
	public void onPlayerNameChange() {
		// Not gated by triggersEnabled, because the name field is filled in after triggers are
		// turned back on.
		PlayerPrefs.SetString("playerName", uiManager.getInputField("PlayerNameInput").GetComponent<InputField>().text);
		// Context.instance is null on the main menu, so only the stored pref changes there.
		if(Context.instance != null) {
			Context.instance.playerManager.getCurrentPlayer().name = uiManager.getInputField("PlayerNameInput").GetComponent<InputField>().text;
		}
	}
	
	/// <summary>Called when AI move speed slider changes</summary>
	public void onAIMoveSpeedChange() {
		if(!triggersEnabled) {
			return;
		}
		PlayerPrefs.SetFloat("AIMoveSpeed", uiManager.getSliderValue("AIMoveSpeedSlider"));
	}
}
