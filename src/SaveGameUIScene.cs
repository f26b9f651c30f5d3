/*
 * Builds the save/load UI in code under one canvas with four panels: save, confirm, load and
 * settings. Each panel is filled with named children, and save, load and settings each get a
 * behaviour whose handlers are wired to that panel's controls. Objects are created parent first,
 * then children in the order they appear.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "save_game_ui" scene, shared by the main menu and the game: save, confirm, load and
/// settings panels, as SaveLoadUIManager registers them.
/// </summary>
public static class SaveGameUIScene
{
    public static void build()
    {
        GameObject canvas = SceneSetup.canvas("SaveLoadPanel");

        GameObject save = SceneSetup.panel(canvas, "SaveGamePanel");
        // The behaviour has to exist before the buttons below, because its instance methods are
        // passed to them as click handlers.
        SaveGamePanelBehaviour saveState = save.AddComponent<SaveGamePanelBehaviour>();
        SceneSetup.child<InputField>(save, "GameNameInputField");
        SceneSetup.text(save, "SaveGameErrorTxt");
        SceneSetup.button(save, "SaveGameBtn", "Save", saveState.doSaveGame);
        SceneSetup.button(save, "CancelSaveGameBtn", "Cancel", saveState.cancelSaveGame);

        GameObject confirm = SceneSetup.panel(canvas, "ConfirmPanel");
        SceneSetup.text(confirm, "ConfirmTitleTxt");
        SceneSetup.text(confirm, "ConfirmTxt");
        // Yes and No get only the click sound here; any other action has to be added later by code
        // that finds them by name.
        SceneSetup.button(confirm, "ConfirmYesBtn", "Yes");
        SceneSetup.button(confirm, "ConfirmNoBtn", "No");

        GameObject load = SceneSetup.panel(canvas, "LoadGamePanel");
        LoadGameBehaviour loadState = load.AddComponent<LoadGameBehaviour>();
        // The row template is built once and set on the behaviour's field, in place of a value the
        // inspector would assign.
        loadState.saveGameInfoPF = saveGameInfoPrefab();
        SceneSetup.text(load, "LoadGameMessageTxt");
        GameObject list = SceneSetup.panel(load, "LoadGameListPanel");
        // The title panel sits under the list panel, not directly under the load panel.
        SceneSetup.panel(list, "LoadGameTitlePanel");
        SceneSetup.button(load, "CancelLoadGameBtn", "Cancel", loadState.cancelLoadGame);

        GameObject settings = SceneSetup.panel(canvas, "SettingsPanel");
        SettingsBehaviour settingsState = settings.AddComponent<SettingsBehaviour>();
        // Each listener drops the new value, since the handlers take no argument. Volume starts at
        // the slider maximum of 1, and AI move speed starts at 0.33 on the same 0 to 1 scale.
        SceneSetup.slider(settings, "SFXVolumeSlider", 1, 1, false).onValueChanged.AddListener(value => settingsState.onSFXVolumeChange());
        SceneSetup.slider(settings, "AIMoveSpeedSlider", 1, 0.33f, false).onValueChanged.AddListener(value => settingsState.onAIMoveSpeedChange());
        // Both dropdowns are created with no options.
        SceneSetup.dropdown(settings, "QualityDropDown").onValueChanged.AddListener(value => settingsState.onQualityChange());
        SceneSetup.dropdown(settings, "ResolutionDropDown").onValueChanged.AddListener(value => settingsState.onResolutionChange());
        SceneSetup.toggle(settings, "FullScreenToggle", false).onValueChanged.AddListener(value => settingsState.onFullScreenToggle());
        SceneSetup.child<InputField>(settings, "PlayerNameInput").onEndEdit.AddListener(value => settingsState.onPlayerNameChange());
        // Close is wired to the click sound only.
        SceneSetup.button(settings, "CloseSettingsBtn", "Close");
    }

    /// <summary>One row of the load list: name, date, and its load and delete buttons.</summary>
    static GameObject saveGameInfoPrefab()
    {
        GameObject info = GameObject.CreatePrefab("SaveGameInfo");
        SceneSetup.text(info, "LoadGameNameTxt");
        SceneSetup.text(info, "LoadGameDateTxt");
        // Load and Delete get only the click sound here.
        SceneSetup.button(info, "LoadGameLoadBtn", "Load");
        SceneSetup.button(info, "LoadGameDelBtn", "Delete");
        return info;
    }
}
