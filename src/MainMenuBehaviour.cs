/*
 * Main-menu button handlers that work through the static managers created by MainMenuManager.
 */
using UnityEngine;


public class MainMenuBehaviour : MonoBehaviour
{
    public void doQuit()
    {
        MainMenuManager.uiManager.quitGame();
    }

    public void showNewGame()
    {
        // Hides this GameObject itself rather than looking up "MainMenuPanel" by name.
        gameObject.SetActive(false);
        MainMenuManager.uiManager.show("NewGamePanel");
    }

    public void showCredits()
    {
        MainMenuManager.uiManager.hide("MainMenuPanel");
        MainMenuManager.uiManager.show("CreditsPanel");
    }

    public void loadGame()
    {
        // Set before the panel opens so that cancelling a load re-shows the main menu hidden on
        // the next line.
        MainMenuManager.saveLoadUIManager.getPanel("LoadGamePanel").GetComponent<LoadGameBehaviour>().postCancelAction = 
            () => MainMenuManager.uiManager.show("MainMenuPanel");
        
        MainMenuManager.uiManager.hide("MainMenuPanel");
        MainMenuManager.saveLoadUIManager.show("LoadGamePanel");
    }
}
