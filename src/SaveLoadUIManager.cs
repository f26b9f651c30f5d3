/*
 * Binds the save/load canvas's panels, texts, buttons, sliders, drop-downs, toggles and input
 * fields by name through the base UI manager. It also runs a reusable confirmation dialog. The
 * Yes/No handlers are attached once in the constructor and call whatever actions the most recent
 * showConfirmationDialog call stored, so callers never add listeners of their own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SaveLoadUIManager: BaseUIManager
{
    static Dictionary<string, bool> panelNames = new Dictionary<string, bool>() {
        {"SaveGamePanel",true},
        {"ConfirmPanel",true},
        {"LoadGameListPanel",false},
        {"LoadGamePanel",true},
        {"SettingsPanel",true}
    };

    static string[] dynamicTxtNames = new string[] {
        "ConfirmTitleTxt",
        "ConfirmTxt",
        "SaveGameErrorTxt",
        "LoadGameMessageTxt"
    };

    static string[] sliderNames = new string[] {
        "SFXVolumeSlider",
        "AIMoveSpeedSlider"
    };

    static string[] buttonNames = new string[] {
        "ConfirmYesBtn",
        "ConfirmNoBtn",
        "SaveGameBtn",
        "CloseSettingsBtn",
    };

    static string[] dropDownNames = new string[] {
        "QualityDropDown",
        "ResolutionDropDown"
    };

    static string[] toggleNames = new string[] {
        "FullScreenToggle"
    };

    static string[] inputFieldNames = new string[] {
        "GameNameInputField",
        "PlayerNameInput",
    };

    static string[] imageNames = new string[]{
    };


    static string canvasName = "SaveLoadPanel";

    /// <summary>
    /// Hold the actions of the most recent confirmation dialog; each new call replaces both, so
    /// only the latest dialog's callbacks run.
    /// </summary>
    Action confirmAction, cancelAction;

    public SaveLoadUIManager() : base(
            canvasName, panelNames, dynamicTxtNames, buttonNames, sliderNames, dropDownNames, toggleNames, inputFieldNames, imageNames
            ) {
        this.addButtonListener("CloseSettingsBtn", () =>
        {
            this.hide("SettingsPanel");
        });

        // The confirm buttons are wired once too; each dialog only sets the actions they run.
        this.addButtonListener("ConfirmYesBtn", () =>
        {
            // The panel is hidden before the chosen action runs, so the action can itself open
            // another confirmation dialog without it being closed straight after.
            this.hide("ConfirmPanel");
            confirmAction();
        });

        this.addButtonListener("ConfirmNoBtn", () =>
        {
            this.hide("ConfirmPanel");
            cancelAction();
        });

    }

    /// <summary>
    /// Fills the title and message texts and stores both callbacks before showing the panel, so the
    /// buttons never run actions that belong to an earlier dialog.
    /// </summary>
    public void showConfirmationDialog(string title, string message, Action confirmAction, Action cancelAction)
    {
        this.setText("ConfirmTitleTxt", title);
        this.setText("ConfirmTxt", message);
        this.confirmAction = confirmAction;
        this.cancelAction = cancelAction;
        this.show("ConfirmPanel");
    }
}
