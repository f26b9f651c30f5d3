/*
 * Builds the in-game canvas as a tree of named panels holding texts, buttons, sliders and images
 * made through SceneSetup. Where a panel's buttons or sliders call a state component, that
 * component is added to the panel before those controls, so its methods can become their click and
 * change handlers. Two private helpers make the unit buttons with their active and inactive
 * images, and the message entry prefab that the message panel's state receives. The loading panel
 * at the end sizes its bar container and stretches the bar inside it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "ui" scene: the in-game canvas with every panel, text, button, slider and image
/// GameUIManager registers, and the events the inspector wired.
/// </summary>
public static class GameUIScene
{
    /// <summary>
    /// The three troop kinds. The unit panel gets one image and one text per kind, and the split
    /// panel gets one slider and two texts per kind.
    /// </summary>
    static readonly string[] troopTypes = { "Infantry", "Archers", "Cavalry" };

    public static void build()
    {
        GameObject canvas = SceneSetup.canvas("MainCanvas");

        GameObject score = SceneSetup.panel(canvas, "ScorePanel");
        // Four score rows, P1 to P4, cover one human and at most three AI players, the most the
        // new game settings offer.
        for (int p = 1; p <= 4; p++)
        {
            SceneSetup.text(score, "P" + p + "LabelTxt", "P" + p);
            SceneSetup.text(score, "P" + p + "TownsTxt");
            SceneSetup.text(score, "P" + p + "TroopsTxt");
        }

        GameObject messages = SceneSetup.panel(canvas, "MessageScrollView");
        GameObject messageContents = SceneSetup.panel(messages, "MessagePanelContents");
        messages.AddComponent<ScrollRect>().content = messageContents.GetComponent<RectTransform>();
        // The message panel state gets its entry prefab from messageEntryPrefab, which holds an
        // icon and a text per line.
        messages.AddComponent<MessagePanelState>().messageEntryPF = messageEntryPrefab();

        GameObject unit = SceneSetup.panel(canvas, "UnitPanel");
        // Kept in a variable because the panel's two arrow buttons and the bottom panel's Split
        // button call its methods.
        UnitPanelState unitState = unit.AddComponent<UnitPanelState>();
        SceneSetup.text(unit, "ArmyTitleTxt");
        foreach (string type in troopTypes)
        {
            SceneSetup.child<Image>(unit, "UnitInfo" + type + "Image");
            SceneSetup.text(unit, "UnitInfo" + type + "Txt");
        }
        SceneSetup.text(unit, "UnitInfoTotalStrTxt");
        SceneSetup.text(unit, "UnitInfoMovesLabel", "Moves:");
        SceneSetup.text(unit, "UnitInfoMovesTxt");
        SceneSetup.button(unit, "PrevUnitBtn", "<", unitState.prevUnit);
        SceneSetup.button(unit, "NextUnitBtn", ">", unitState.nextUnit);

        GameObject town = SceneSetup.panel(canvas, "TownPanel");
        town.AddComponent<TownPanelState>();
        SceneSetup.text(town, "TownNameTxt");
        SceneSetup.text(town, "TownInfoPopulationTxt");
        SceneSetup.text(town, "TownInfoOwnerTxt");
        GameObject recruitment = SceneSetup.panel(town, "RecruitmentPanel");
        SceneSetup.text(recruitment, "TownInfoRecruitingTxt");
        SceneSetup.text(recruitment, "TownInfoHeldForTxt");

        GameObject split = SceneSetup.panel(canvas, "SplitUnitPanel");
        SplitUnitPanelState splitState = split.AddComponent<SplitUnitPanelState>();
        foreach (string type in troopTypes)
        {
            // The lambda below captures this copy, so each slider passes its own troop type to
            // onSliderMove.
            string sliderType = type;
            SceneSetup.text(split, "SplitOldUnit" + type + "Txt");
            // The slider's new value is ignored, and onSliderMove receives only the troop type
            // name, such as "Archers".
            SceneSetup.slider(split, type + "Slider", 1, 0, true).onValueChanged.AddListener(value => splitState.onSliderMove(sliderType));
            SceneSetup.text(split, "SplitNewUnit" + type + "Txt");
        }
        SceneSetup.button(split, "ExecSplitUnitBtn", "Split", splitState.splitUnit);
        SceneSetup.button(split, "CancelSplitUnitBtn", "Cancel", splitState.cancelSplitUnit);

        GameObject alliance = SceneSetup.panel(canvas, "AlliancePanel");
        AlliancePanelState allianceState = alliance.AddComponent<AlliancePanelState>();
        for (int p = 1; p <= 4; p++)
        {
            SceneSetup.text(alliance, "P" + p + "AllLabelTxt");
            SceneSetup.text(alliance, "P" + p + "AllianceTxt");
            SceneSetup.text(alliance, "P" + p + "AllianceSummaryTxt");
            SceneSetup.button(alliance, "P" + p + "AllianceBtn", "Request Alliance");
        }
        SceneSetup.button(alliance, "CloseAllianceBtn", "Close", allianceState.closePanel);

        GameObject bottom = SceneSetup.panel(canvas, "BottomPanel");
        Button endTurn = SceneSetup.button(bottom, "EndTurnBtn", "End Turn");
        // The EndTurnBehaviour lives on the button's own object, and its endTurn becomes the click
        // handler.
        endTurn.onClick.AddListener(endTurn.gameObject.AddComponent<EndTurnBehaviour>().endTurn);
        SceneSetup.button(bottom, "SelNextUnitBtn", "Next Unit");
        // unitButton returns the GameObject, so the hot key component can be added to it directly;
        // here the key is "q".
        unitButton(bottom, "QuickSplitBtn", "Quick Split").AddComponent<ButtonHotKeyBehaviour>().hotKey = "q";
        unitButton(bottom, "ToggleDoneBtn", "Done");
        // GetComponent is needed because unitButton returns a GameObject, and a click calls the
        // unit panel state's showSplitUnit.
        unitButton(bottom, "SplitUnitBtn", "Split").GetComponent<Button>().onClick.AddListener(unitState.showSplitUnit);
        SceneSetup.button(bottom, "AlliancesBtn", "Alliances", allianceState.showPanel);
        SceneSetup.button(bottom, "MainMenuBtn", "Menu");
        SceneSetup.button(bottom, "HelpBtn", "Help");

        GameObject menu = SceneSetup.panel(canvas, "MainMenuPanel");
        SceneSetup.button(menu, "SaveGameBtn", "Save Game");
        SceneSetup.button(menu, "LoadGameBtn", "Load Game");
        SceneSetup.button(menu, "SettingsBtn", "Settings");
        SceneSetup.button(menu, "BackBtn", "Main Menu");
        SceneSetup.button(menu, "QuitBtn", "Quit");
        SceneSetup.button(menu, "CloseMenuBtn", "Close");

        GameObject help = SceneSetup.panel(canvas, "HelpPanel");
        SceneSetup.text(help, "OverviewTxt");
        SceneSetup.button(help, "MoreHelpBtn", "More Help");
        SceneSetup.button(help, "HelpCloseBtn", "Close");

        GameObject moreHelp = SceneSetup.panel(canvas, "MoreHelpPanel");
        SceneSetup.text(moreHelp, "MoreHelpContents");
        SceneSetup.button(moreHelp, "MoreHelpCloseBtn", "Close");

        GameObject endGame = SceneSetup.panel(canvas, "EndGamePanel");
        // Kept so the New Game and Quit buttons can call doNewGame and doQuit on it.
        EndGameBehaviour endGameState = endGame.AddComponent<EndGameBehaviour>();
        SceneSetup.text(endGame, "EndGameTxt");
        SceneSetup.button(endGame, "EndGameNewGameBtn", "New Game", endGameState.doNewGame);
        SceneSetup.button(endGame, "EndGameQuitBtn", "Quit", endGameState.doQuit);

        GameObject loading = SceneSetup.panel(canvas, "LoadingPanel");
        SceneSetup.text(loading, "LoadingTitleTxt", "Generating Map...");
        GameObject bar = SceneSetup.panel(loading, "LoadingBarContainer");
        bar.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 30);
        RectTransform progress = SceneSetup.panel(bar, "LoadingBarPanel").GetComponent<RectTransform>();
        // With its anchors at the container's corners, the bar panel spans the full width and
        // height of the 400 by 30 container.
        progress.anchorMin = Vector2.zero;
        progress.anchorMax = Vector2.one;
        // Added after the bar panel as its sibling, so Unity's UI draws the text on top of the
        // bar.
        SceneSetup.text(bar, "LoadingBarTxt");
    }

    /// <summary>
    /// A button UnitButtonBehaviour switches between its "ActiveImage" and "InactiveImage".
    /// </summary>
    static GameObject unitButton(GameObject parent, string name, string label)
    {
        // SceneSetup.button gives a Button, and its GameObject is taken so child images and
        // components can be added.
        GameObject btn = SceneSetup.button(parent, name, label).gameObject;
        SceneSetup.child<Image>(btn, "ActiveImage");
        SceneSetup.child<Image>(btn, "InactiveImage");
        // UnitButtonBehaviour is added last, when both images it switches between already exist.
        btn.AddComponent<UnitButtonBehaviour>();
        return btn;
    }

    /// <summary>One line of the message panel: its icon and its text.</summary>
    static GameObject messageEntryPrefab()
    {
        GameObject entry = GameObject.CreatePrefab("MessageEntry");
        SceneSetup.child<Image>(entry, "MessageIcon");
        SceneSetup.text(entry, "MessageTxt");
        return entry;
    }
}
