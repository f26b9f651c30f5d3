using UnityEngine;

/// <summary>
/// Shared bag of game managers and state flags; the last instance built becomes the static
/// instance.
/// </summary>
public class Context {
    public GridManager gridManager;
    public PlayerManager playerManager;
    public TownManager townManager;
    public UnitManager unitManager;
    public GameUIManager uiManager;
    public NameGenManager nameGenManager;

    public SaveLoadUIManager saveLoadUIManager;

    public bool endTurnInProgress = false;
    public bool gameOver = false;

    //these are duplicated from GridManager because they are needed
    //before there is a GridManager instance, so that we can access them
    //in tests.
    public int MapHeight;
    public int MapWidth;

    public static Context instance;

    // whether a recruitment must be done before the players turn ends
    public bool DEBUG_doRecruitment = true;

    public Context() {
        instance = this;
    }

    /// <summary>
    /// Both managers must be set before this is called, otherwise a NullReferenceException is
    /// thrown.
    /// </summary>
    public bool isModalDisplayed() {
        return uiManager.modalDisplayed || saveLoadUIManager.modalDisplayed;
    }

}
