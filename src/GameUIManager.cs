using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

/// <summary>
/// In-game interface: scoreboard, unit and town panels, camera pan and zoom, loading bar, help and
/// menu buttons.
/// </summary>
public class GameUIManager : BaseUIManager {

    private GameObject camera;

    // the actual camera component
    private Camera cameraComp;

    // when true, camera is moved according to mouse position
    private bool inMouseCameraMove;

    // size of the loading panel (i.e. empty bar shown while loading)
    private int loadingPanelWidth;

    // camera move speed while holding the arrow keys, in units per second
    private const float cameraMoveSpeedKeyboard = 0.3f;

    // controls how fast the camera is moved by mouse. The mouse x, y diff
    // values are divided by this to get our unit move.
    private const float cameraMoveDividerMouse = 4.0f;

    private UnityEngine.AudioSource buttonClickAudio;

    private Context context;

    /// <summary>
    /// The base constructor runs first and fills the dictionaries, so the loops below can hand the
    /// context to each PanelState.
    /// </summary>
    public GameUIManager(Context context) :
        base(canvasName,
             panelNames,
             dynamicTxtNames,
             buttonNames,
             sliderNames,
             dropDownNames,
             toggleNames,
             inputFieldNames,
             imageNames) {
        this.context = context;

        // set the panels up, each one needs a reference to the context and uiManager
        foreach (KeyValuePair<string, GameObject> kvp in buttons) {
            if (kvp.Value.GetComponent<PanelState>()) {
                kvp.Value.GetComponent<PanelState>().setContext(context);
            }
        }
        foreach (KeyValuePair<string, GameObject> kvp in panels) {
            if (kvp.Value.GetComponent<PanelState>()) {
                kvp.Value.GetComponent<PanelState>().setContext(context);
            }
        }

        camera = GameObject.Find("Main Camera");
        // Looked up by type name; the result is null if the camera has no Camera component.
        cameraComp = camera.GetComponent("Camera") as Camera;

        // Width taken once at start, so the bar won't follow a later change of container size.
        loadingPanelWidth = (int)getPanel("LoadingBarContainer").GetComponent<RectTransform>().rect.width;

        createButtonListeners();

    }

    /// <summary>
    /// The bool marks panels hidden at start; the loading bar container and bar, and the message
    /// contents stay visible.
    /// </summary>
    static Dictionary<string, bool> panelNames = new Dictionary<string, bool> {
        { "LoadingBarContainer",  false },
        { "LoadingBarPanel", false },
        { "RecruitmentPanel",  true },
        { "TownPanel", true },
        { "UnitPanel", true },
        { "SplitUnitPanel", true },
        { "LoadingPanel", true },
        { "MessagePanelContents", false },
        { "MessageScrollView", true },
        { "EndGamePanel", true },
        { "BottomPanel", true },
        { "ScorePanel", true },
        { "AlliancePanel", true },
        { "MainMenuPanel", true },
        { "HelpPanel", true },
        { "MoreHelpPanel", true },
    };

    static string[] dynamicTxtNames = new string[] {
        "ArmyTitleTxt",
        "UnitInfoInfantryTxt",
        "UnitInfoArchersTxt",
        "UnitInfoCavalryTxt",
        "UnitInfoTotalStrTxt",
        "UnitInfoMovesTxt",
        "UnitInfoMovesLabel",
        "SplitOldUnitInfantryTxt",
        "SplitOldUnitArchersTxt",
        "SplitOldUnitCavalryTxt",
        "SplitNewUnitInfantryTxt",
        "SplitNewUnitArchersTxt",
        "SplitNewUnitCavalryTxt",
        "LoadingBarTxt",
        "LoadingTitleTxt",
        "TownNameTxt",
        "TownInfoHeldForTxt",
        "TownInfoRecruitingTxt",
        "TownInfoPopulationTxt",
        "TownInfoOwnerTxt",
        "EndGameTxt",
        "P1LabelTxt",
        "P1TownsTxt",
        "P1TroopsTxt",
        "P2LabelTxt",
        "P2TownsTxt",
        "P2TroopsTxt",
        "P3LabelTxt",
        "P3TownsTxt",
        "P3TroopsTxt",
        "P4LabelTxt",
        "P4TownsTxt",
        "P4TroopsTxt",
        "P1AllLabelTxt",
        "P1AllianceTxt",
        "P1AllianceSummaryTxt",
        "P2AllLabelTxt",
        "P2AllianceTxt",
        "P2AllianceSummaryTxt",
        "P3AllLabelTxt",
        "P3AllianceTxt",
        "P3AllianceSummaryTxt",
        "P4AllLabelTxt",
        "P4AllianceTxt",
        "P4AllianceSummaryTxt",
        "OverviewTxt",
        "MoreHelpContents",
    };

    static string[] sliderNames = new string[] {
        "InfantrySlider",
        "ArchersSlider",
        "CavalrySlider",
    };

    static string[] buttonNames = new string[] {
        "SplitUnitBtn",
        "EndTurnBtn",
        "ExecSplitUnitBtn",
        "PrevUnitBtn",
        "NextUnitBtn",
        "SelNextUnitBtn",
        "QuickSplitBtn",
        "ToggleDoneBtn",
        "AlliancesBtn",
        "P1AllianceBtn",
        "P2AllianceBtn",
        "P3AllianceBtn",
        "P4AllianceBtn",
        "SaveGameBtn",
        "LoadGameBtn",
        "BackBtn",
        "QuitBtn",
        "MainMenuBtn",
        "CloseMenuBtn",
        "HelpBtn",
        "HelpCloseBtn",
        "SettingsBtn",
        "MoreHelpBtn",
        "MoreHelpCloseBtn",
    };

    static string[] dropDownNames = new string[] {
    };

    static string[] toggleNames = new string[] {
    };

    static string[] inputFieldNames = new string[] {
    };

    static string[] imageNames = new string[] {
        "UnitInfoInfantryImage",
        "UnitInfoArchersImage",
        "UnitInfoCavalryImage",
    };

    static string canvasName = "MainCanvas";

    public void showUnitPanel(UnitBehaviour unit) {
        getPanel("UnitPanel").GetComponent<UnitPanelState>().setUnit(unit);
        show("UnitPanel");
        getButton("SplitUnitBtn").GetComponent<UnitButtonBehaviour>().active(true);
        getButton("QuickSplitBtn").GetComponent<UnitButtonBehaviour>().active(true);
        getButton("ToggleDoneBtn").GetComponent<UnitButtonBehaviour>().active(true);
    }

    public void hideUnitPanel() {
        // Hides through the context's manager, which is the same object only if context.uiManager
        // points to this one.
        context.uiManager.hide("UnitPanel");
        getButton("SplitUnitBtn").GetComponent<UnitButtonBehaviour>().active(false);
        getButton("QuickSplitBtn").GetComponent<UnitButtonBehaviour>().active(false);
        getButton("ToggleDoneBtn").GetComponent<UnitButtonBehaviour>().active(false);
    }

    public void showSplitUnitPanel(UnitBehaviour unit) {
        getPanel("SplitUnitPanel").GetComponent<SplitUnitPanelState>().setUnit(unit);
        showModal("SplitUnitPanel");
    }

    /// <summary>
    /// Moves the bar's right edge left by the part not done yet: with width 400 and 0.25,
    /// offsetMax.x = -400 + 100 = -300.
    /// </summary>
    public void setLoadingPercentage(float percentage) {
        var progress = loadingPanelWidth * percentage;
        var distance = 0 - loadingPanelWidth + progress;

        var progressPanel = getPanel("LoadingBarPanel").GetComponent<RectTransform>();
        progressPanel.offsetMax = new Vector2(distance, progressPanel.offsetMax.y);

        // only start showing the %  after the bar is a bit shown to avoid
        // overlap with the panel
        if (percentage <= 0.2) {
            setText("LoadingBarTxt", string.Empty);
        } else {
            // The cast truncates: 0.259 shows as 25%.
            var fullPercent = (int)(percentage * 100);
            setText("LoadingBarTxt", fullPercent + "%");
        }
    }

    public Vector3 getCameraPos() {
        return camera.transform.position;
    }

    public void moveCameraTo(Vector3 pos) {
        pos.z = camera.transform.position.z;
        camera.transform.position = pos;
    }

    public void addMessage(string message, MessageEntryType type = MessageEntryType.Default) {
        context.uiManager.getPanel("MessageScrollView").GetComponent<MessagePanelState>().addMessage(message, type);
    }

    // for debugging purposes: checkKeyPress can be used e.g. to show all tiles
    public void checkKeyPress() {

        // if in debug mode, pressing r reveals all tiles
        if (Debug.isDebugBuild && Input.GetKey("r") && !GameConf.instance.mapRevealed) {
            var tiles = context.gridManager.tiles;
            var width = tiles.GetLength(0);
            var height = tiles.GetLength(1);
            for (var x = 0; x < width; x++) {
                for (var y = 0; y < height; y++) {
                    tiles[x,y].GetComponent<TileBehaviour>().show(context.playerManager.getCurrentPlayer());
                }
            }
        }
    }

    public void checkCameraMove() {

        // if mouse button is pressed while a unit is not selected, we are going
        // to move the camera according to mouse movement until the button is released

        // right mouse button
        if (Input.GetMouseButtonDown(1) && context.unitManager.unitToMove == null) {
            inMouseCameraMove = true;
        }

        if (Input.GetMouseButtonUp(1)) {
            inMouseCameraMove = false;
        }

        if (inMouseCameraMove) {
            if (Input.GetAxis("Mouse X") != 0) {
                // Mouse movement is negated so the map follows the drag; each axis is checked on
                // its own so a blocked axis doesn't stop the other.
                camera.transform.Translate(calculateCameraTranslation(-1 * Input.GetAxis("Mouse X") / cameraMoveDividerMouse, 0));
            }

            if (Input.GetAxis("Mouse Y") != 0) {
                camera.transform.Translate(calculateCameraTranslation(0, -1 * Input.GetAxis("Mouse Y") / cameraMoveDividerMouse));
            }
        }


        // zooming: allow only if we haven't exceeded our predefined bounds
        var zoom = Input.GetAxis("Mouse ScrollWheel");
        if (cameraComp.orthographicSize >= 2) {
            if (zoom > 0) {
              cameraComp.orthographicSize -= (0.5f);
            } else {
              if (Input.GetKey(KeyCode.KeypadPlus)) {
                cameraComp.orthographicSize -= (0.2f);
              }
            }
        }
        if (cameraComp.orthographicSize <= 10) {
            if (zoom < 0) {
              cameraComp.orthographicSize += (0.5f);
            } else {
              if (Input.GetKey(KeyCode.KeypadMinus)) {
                cameraComp.orthographicSize += (0.2f);
              }
            }
        }
        cameraComp.orthographicSize = Mathf.Clamp(cameraComp.orthographicSize, 2, 10);

    }

    // checks if the executed camera movement stays within bounds, if not,
    // stops this move. I.e. we let the camera to go just one cell over
    // the edges of the map in one direction: this easens playing near the edges.
    private Vector2 calculateCameraTranslation(float x, float y) {

        var bounds = context.gridManager.getMapCorners();

        var pos = camera.transform.position;

        // check top left
        if (x < 0) {
            if (pos.x + x <  bounds["top left"].x) {
                x = 0;
            }
        }
        if (y < 0) {
            if (pos.y + y < bounds["bottom right"].y) {
                y = 0;
            }
        }

        // check bottom right
        if (x > 0) {
            if (pos.x + x > bounds["bottom right"].x) {
                x = 0;
            }
        }
        if (y > 0) {
            if (pos.y + y > bounds["top left"].y) {
                y = 0;
            }
        }

        return new Vector2(x, y);
    }

    // we say a camera is "near the edge" if the central point of an object to check
    // is very close to the edge of the screen, or already falls outside of it
    public bool isNearCameraEdge(GameObject objectToCheck) {

        // create the camera frustum as a bound
        // Aspect ratio; an orthographic view is 2 * orthographicSize tall and that times aspect
        // wide.
        var aspect = (float)Screen.width / Screen.height;
        var height = cameraComp.orthographicSize * 2;
        var bounds = new Bounds(camera.transform.position, new Vector3(height * aspect, height, 20));

        // reduce it by the size of one sprite to get the above mentioned effect (a bit before
        // screen reached)
        bounds.Expand(new Vector3(-context.gridManager.tileWidth, -context.gridManager.tileHeight, 0));

        // contains, not ContainsInside, because we want to show height additional
        // sprite centers to the outside of the camera view as we show sprites by their
        // central point and not by their edge. So sprites are traversable to top of the
        // map by their central point, but not so that half of their body would be outside
        // of the map (otherwise user would often not be able to see whether there's an
        // enemy unit in the adjacent square, and e.g. recruitment would not provide
        // enough space for moving as large dude as a Cavalry unit, etc.)
        return !bounds.Contains(objectToCheck.transform.position);
    }

    public void endGame(Player winner) {
        Player currentPlayer = context.playerManager.getCurrentPlayer();
        // Decided from the current player's view: an ally with a bilateral alliance also sees a
        // win.
        if (currentPlayer == winner || currentPlayer.hasBilateralAlliance(winner)) {
            setText("EndGameTxt", "You Win!");
        } else {
            setText("EndGameTxt", "You Lose!");
        }
        showModal("EndGamePanel");
    }

    // called after we are done with map generation
    public void postMapGen() {
        show("BottomPanel");
        show("MessageScrollView");

        initScorePanel();

        // Alliances make no sense with only two players, so the button is hidden.
        if (GameConf.instance.playerCount() == 2) {
            getButton("AlliancesBtn").SetActive(false);
        }
        initHelp();

        addMessage("Welcome...", MessageEntryType.Notify);
        updateScores();
    }

    // hides scoreboard elements for players that don't exist
    // sets scoreboard colors for the players to match their colors on screen
    private void initScorePanel() {
        show("ScorePanel");

        var scoreTypes = new string[] { "Label", "Troops", "Towns" };
        // Hides scoreboard rows above aiPlayers + 1, e.g. with 2 AI players row 4 is hidden and
        // rows 1 to 3 stay.
        for (var playerNumber = 4; playerNumber > GameConf.instance.aiPlayers + 1; playerNumber--) {
            foreach (var scoreType in scoreTypes) {
                getText(getScoreBoardTxtName(playerNumber, scoreType)).SetActive(false);
            }
        }

        foreach (Player player in context.playerManager.players) {
            getText(getScoreBoardTxtName(player.number, "Label")).GetComponent<Text>().color = player.color;
        }
    }

    public void updateScores() {

        foreach (Player player in context.playerManager.players) {

            var troops = player.totalTroopStrength();
            var towns = context.townManager.getTownsForPlayer(player).Count;

            setText(getScoreBoardTxtName(player.number, "Troops"),
                    troops.ToString());
            setText(getScoreBoardTxtName(player.number, "Towns"),
                    towns.ToString());
        }
    }

    /// <summary>
    /// Builds names such as P2TroopsTxt, which must match dynamicTxtNames, or getText throws.
    /// </summary>
    private string getScoreBoardTxtName(int pNumber, string txtType) {
        return "P" + pNumber.ToString() + txtType + "Txt";
    }

    // inserts overview into Help dialog
    private void initHelp() {
        var overview = AssetManager.instance.overviewTxt.text;
        setText("OverviewTxt", overview);

        // and full text into MoreHelp dialog
        var content = "<b>Overview</b>" + "\n\n" + overview + "\n" + AssetManager.instance.helpTxt.text;
        setText("MoreHelpContents", content);
    }

    private void createButtonListeners() {
        addButtonListener("SelNextUnitBtn", () => { context.unitManager.selectNextUnit(); });
        addButtonListener("QuickSplitBtn", () => { context.unitManager.doQuickSplit(); });
        // Assumes a unit is selected; the button is enabled only while the unit panel is shown.
        addButtonListener("ToggleDoneBtn", () => { context.unitManager.unitToMove.toggleDoneMoving(); });
        addButtonListener("LoadGameBtn", () => { context.saveLoadUIManager.showModal("LoadGamePanel"); hide("MainMenuPanel"); });
        addButtonListener("SaveGameBtn", () => { context.saveLoadUIManager.showModal("SaveGamePanel"); hide("MainMenuPanel"); });
        addButtonListener("QuitBtn", () => { quitGame(); });
        addButtonListener("HelpBtn", () => { showModal("HelpPanel"); });
        addButtonListener("HelpCloseBtn", () => { hide("HelpPanel"); });
        addButtonListener("BackBtn", () => { backToMainMenu(); });
        addButtonListener("MainMenuBtn", () => { showModal("MainMenuPanel"); });
        addButtonListener("CloseMenuBtn", () => { hide("MainMenuPanel"); });
        addButtonListener("SettingsBtn", () => { context.saveLoadUIManager.showModal("SettingsPanel"); hide("MainMenuPanel"); });
        addButtonListener("MoreHelpBtn", () => { hide("HelpPanel"); showModal("MoreHelpPanel"); });
        addButtonListener("MoreHelpCloseBtn", () => { hide("MoreHelpPanel"); });
    }

    // only exposed as a separate method to help with testing
    public void backToMainMenu() {
        // DontDestroyOnLoad contains GameConf that we have to destroy also
        // to be able to start a new game suitably
        GameObject.Destroy(GameConf.instance.gameObject);
        TerrainManager.terrainFreqs = null;

        // TurnManager is static so will contain state between games
        TurnManager.reset();

        SceneManager.LoadScene("main_menu");
    }

}
