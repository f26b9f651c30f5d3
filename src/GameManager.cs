/*
 * Sets up and starts a game scene. Awake registers the static instance, additively loads the ui,
 * sound and save_game_ui scenes and clears the path cache. Start builds one shared Context, wires
 * every manager into it, and then either creates players and generates a fresh map or restores the
 * save held in GameConf. Both setup coroutines finish by running startGame, which sets
 * loadingComplete and may start a turn. Update polls the camera, keys and unit deselect through
 * the context each frame.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{

    /** The instance of this class */
    public static GameManager instance = null;
    public Context context;
    public bool loadingComplete;

    void Awake() {
        instance = this;
        SceneManager.LoadScene("ui", LoadSceneMode.Additive);
        SceneManager.LoadScene("sound", LoadSceneMode.Additive);
        SceneManager.LoadScene("save_game_ui", LoadSceneMode.Additive);
        PathFinder.clearCache();
    }

    // Use this for initialization
    protected virtual void Start() {
        // All managers receive the context first, and its manager fields are assigned only after
        // every manager has been constructed.
        context = new Context();
        GridManager gridManager = new GridManager(context);
        GameUIManager uiManager = new GameUIManager(context);
        UnitManager unitManager = new UnitManager(context);
        TownManager townManager = new TownManager(context);
        PlayerManager playerManager = new PlayerManager(context);
        NameGenManager nameGenManager = new NameGenManager();
        SaveLoadUIManager saveLoadUIManager = new SaveLoadUIManager();

        // TurnManager is static, so it gets the context here rather than through a constructor.
        TurnManager.context = context;
        context.gridManager = gridManager;
        context.uiManager = uiManager;
        context.unitManager = unitManager;
        context.townManager = townManager;
        context.playerManager = playerManager;
        context.nameGenManager = nameGenManager;
        context.saveLoadUIManager = saveLoadUIManager;

        // The map is square, so both dimensions come from the single mapSize setting.
        context.MapHeight = GameConf.instance.mapSize;
        context.MapWidth = GameConf.instance.mapSize;

        // A new game is started when there is no save object or the save is not flagged as set;
        // otherwise the save is restored.
        if (GameConf.instance.gameToLoad == null || !GameConf.instance.gameToLoad.set) {
            // No game to load
            context.playerManager.createPlayers();
            generateMap();
        } else {
            StartCoroutine(loadGameCoro());
        }

    }

    public virtual void generateMap() {
        // Create tiles
        StartCoroutine(generateMapCoro());
    }

	
	/// <summary>
	/// The order matters: towns are generated only after the grid coroutine finishes, and the grid
	/// is displayed with no hidden-tile list. Start units are placed before the sectors around
	/// start towns are revealed, and the short wait lets the loading bar show full before the panel
	/// hides.
	/// </summary>
	private IEnumerator generateMapCoro() {
        context.uiManager.show("LoadingPanel");
        yield return StartCoroutine(context.gridManager.createGrid());
        yield return StartCoroutine(context.townManager.generateTowns());
        context.gridManager.displayGrid(null);
        context.unitManager.generateStartUnits();
        context.townManager.revealSectorsForStartTowns();
        context.uiManager.setLoadingPercentage(1f);
        yield return new WaitForSeconds(.1f);
        context.uiManager.hide("LoadingPanel");
        // Move camera to start town
        context.townManager.centreOnStartTown();
        // Kick off main game loop
        yield return StartCoroutine(startGame());
    }

    /** Loads a saved game */
    private IEnumerator loadGameCoro() {
        context.uiManager.setText("LoadingTitleTxt", "Loading Game...");
        context.uiManager.show("LoadingPanel");
        Logging.Log("Doing load of save game");
        SaveGame gameToLoad = GameConf.instance.gameToLoad;
        // Set up map settings bits
        GameConf.instance.mapSize = gameToLoad.mapSize;
        GameConf.instance.aiAlliance = gameToLoad.aiAlliance;
        GameConf.instance.aiPlayers = gameToLoad.aiPlayers;
        GameConf.instance.mapRevealed = gameToLoad.mapRevealed;
        GameConf.instance.fogOfWar = gameToLoad.fogOfWar;
        GameConf.instance.tileset = gameToLoad.tileSet;
        context.MapHeight = GameConf.instance.mapSize;
        context.MapWidth = GameConf.instance.mapSize;
        context.playerManager.createPlayersFromData(gameToLoad.players);
        yield return StartCoroutine(context.gridManager.genMapFromTileLocs(gameToLoad.tileLocs));

        // Turn state is restored by player number. startGame later reads lastPlayerToMove to
        // decide whether to run a turn straight away.
        TurnManager.lastPlayerToMove = context.playerManager.getPlayerByNumber(gameToLoad.lastPlayerToMove);
        TurnManager.turnCounter = gameToLoad.turn;

        // Towns are rebuilt before resetStartTowns, and units are loaded only after both.
        context.townManager.generateFromInfo(gameToLoad.towns);
        context.playerManager.resetStartTowns();
		
        context.uiManager.setLoadingPercentage(.9f);
        yield return null;
        // Saves that carry unitLocs use that list, and older saves fall back to the units list.
        if (gameToLoad.unitLocs != null) {
            context.unitManager.loadUnitsFromInfoData(gameToLoad.unitLocs);
        } else {
            // Backwards compatibility
            context.unitManager.loadUnitsFromInfoData(gameToLoad.units);
        }

        context.uiManager.setLoadingPercentage(1f);
        yield return new WaitForSeconds(.2f);

        Logging.Log("mapRevealed? " + gameToLoad.mapRevealed);
        // A save with no hiddenTiles list is treated as a fully revealed map.
        if (gameToLoad.hiddenTiles == null) {
            // For backwards compatibility
            GameConf.instance.mapRevealed = true;
        }
        context.gridManager.displayGrid(gameToLoad.hiddenTiles);
        context.uiManager.hide("LoadingPanel");
        context.uiManager.moveCameraTo(gameToLoad.cameraPos.toVector3());
        // Main game loop
        yield return StartCoroutine(startGame());
    }

    /// <summary>
    /// loadingComplete is set before any turn runs. A null lastPlayerToMove, as in a fresh game, or
    /// an AI last mover starts TurnManager.execTurn; otherwise no turn is started here.
    /// </summary>
    private IEnumerator startGame() {
        context.uiManager.postMapGen();
        loadingComplete = true;
        if (TurnManager.lastPlayerToMove == null || TurnManager.lastPlayerToMove.isAI()) {
            yield return StartCoroutine(TurnManager.execTurn());
        }
    }

    // Update is called once per frame
    void Update() {
        // These calls rely on the context that Start fills in.
        context.uiManager.checkCameraMove();
        context.uiManager.checkKeyPress();
        context.gridManager.checkForUnitDeselect();
    }

}
