using UnityEngine;

/// <summary>
/// End-of-game panel actions: quit the application, or return to the main menu to start again.
/// </summary>
public class EndGameBehaviour : PanelState
{
    //Things that can happen at end of game
    //Restart
    //Exit
   
    public void doQuit()
    {
        context.uiManager.quitGame();
    }

    public void doNewGame()
    {
        context.uiManager.backToMainMenu();
    }


}
