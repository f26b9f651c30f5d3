/*
 * Builds the main menu scene. It creates the settings object, the menu manager and an event
 * system, then one canvas with the menu, new game, advanced terrain and credits panels. Each
 * panel's behaviour is added before its buttons, so they can use its methods as click handlers.
 * The advanced panel is a child of the new game panel, not of the canvas.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "main_menu" scene: the menu, the new game settings and the credits, as MainMenuUIManager
/// registers them.
/// </summary>
public static class MainMenuScene
{
    public static void build()
    {
        // GameConf's Awake makes this object GameConf.instance and keeps it across scene loads. If
        // another instance is already set, this new object is destroyed instead.
        new GameObject("GameConf").AddComponent<GameConf>();
        new GameObject("MainMenuManager").AddComponent<MainMenuManager>();
        SceneSetup.eventSystem();

        GameObject canvas = SceneSetup.canvas("MainMenuCanvas");

        GameObject menu = SceneSetup.panel(canvas, "MainMenuPanel");
        MainMenuBehaviour menuState = menu.AddComponent<MainMenuBehaviour>();
        SceneSetup.button(menu, "NewGameBtn", "New Game", menuState.showNewGame);
        SceneSetup.button(menu, "LoadGameBtn", "Load Game", menuState.loadGame);
        SceneSetup.button(menu, "SettingsBtn", "Settings");
        SceneSetup.button(menu, "CreditsBtn", "Credits", menuState.showCredits);
        SceneSetup.button(menu, "QuitBtn", "Quit", menuState.doQuit);

        GameObject newGame = SceneSetup.panel(canvas, "NewGamePanel");
        NewGameBehaviour newGameState = newGame.AddComponent<NewGameBehaviour>();
        SceneSetup.dropdown(newGame, "MapSizeDropdown", "20x20", "30x30", "40x40");
        // The value is ignored, and any change to the AI count makes the new game state recheck
        // the AI alliance toggle.
        SceneSetup.dropdown(newGame, "AIPlayersDropdown", "1", "2", "3").onValueChanged.AddListener(value => newGameState.checkAIAllianceToggle());
        // The options are the enum names in declaration order, so an option's index equals its
        // enum value.
        SceneSetup.dropdown(newGame, "MoveOrderDropdown", Enum.GetNames(typeof(GameConf.PlayerMoveOrderOption)));
        SceneSetup.dropdown(newGame, "TilesetDropdown", Enum.GetNames(typeof(GameConf.Tileset)));
        SceneSetup.toggle(newGame, "AIAlliesToggle", false);
        SceneSetup.toggle(newGame, "MapRevealedToggle", false);
        SceneSetup.toggle(newGame, "FogOfWarToggle", true);
        SceneSetup.button(newGame, "StartGameBtn", "Start Game", newGameState.newGame);
        SceneSetup.button(newGame, "NewGameAdvBtn", "Advanced Options", newGameState.toggleAdvanced);

        GameObject advanced = SceneSetup.panel(newGame, "NewGameAdvPanel");
        advanced.AddComponent<TerrainSliderBehaviour>();
        // Passable terrains go from None (0) to High (3); water is set in tens of percent of the map.
        foreach (string terrain in new[] { "Fields", "Forest", "Hills", "Mountains" })
        {
            SceneSetup.slider(advanced, terrain + "AmountSlider", 3, 2, true);
            SceneSetup.text(advanced, terrain + "AmountTxt", "Normal");
        }
        // Starts at 2 like the other sliders, which matches GameConf's default of 2f for every
        // terrain and the starting "Normal" and "20%" labels.
        SceneSetup.slider(advanced, "WaterAmountSlider", 5, 2, true);
        SceneSetup.text(advanced, "WaterAmountTxt", "20%");

        GameObject credits = SceneSetup.panel(canvas, "CreditsPanel");
        SceneSetup.text(credits, "CreditsTxt", "A turn-based strategy game, made with the Unity engine.");
        LinkOpener link = SceneSetup.button(credits, "CreditsLinkBtn", "unity.com").gameObject.AddComponent<LinkOpener>();
        // The click handler goes on the Button of the same object and passes the engine's site
        // address to the LinkOpener.
        link.GetComponent<Button>().onClick.AddListener(() => link.openLink("https://unity.com"));
        SceneSetup.button(credits, "CloseCreditsBtn", "Close");
    }
}
