/*
 * Sets up the main menu. Awake additively loads the "sound" and "save_game_ui" scenes, creates the
 * main-menu UI manager, gives AIMoveSpeed a default of 0.33 if it was never saved, and applies the
 * saved SFX volume (default 1). Start then creates the save/load UI manager and wires the menu
 * buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenuManager : MonoBehaviour
{
    public static MainMenuUIManager uiManager;
    public static SaveLoadUIManager saveLoadUIManager;

    void Awake()
    {
        SceneManager.LoadScene("sound", LoadSceneMode.Additive);
        SceneManager.LoadScene("save_game_ui", LoadSceneMode.Additive);

        uiManager = new MainMenuUIManager();

        if (!PlayerPrefs.HasKey("AIMoveSpeed"))
        {
            PlayerPrefs.SetFloat("AIMoveSpeed", 0.33f);
        }
        AudioListener.volume = PlayerPrefs.GetFloat("SFXVolume", 1);
        
    }

    void Start()
    {
        // Created in Start, after Awake has requested the "save_game_ui" scene, rather than
        // alongside uiManager.
        saveLoadUIManager = new SaveLoadUIManager();
        uiManager.setupButtonListeners();
    }

    

}
