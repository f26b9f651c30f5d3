/*
 * Fills the load-game panel from the files in the save directory. On each open it toggles the "no
 * save games" message, sorts the files newest first, destroys the old rows except the title, and
 * builds one row per file. A row shows the file name and last-write time and has load and delete
 * buttons. Loading deserializes a SaveGame with BinaryFormatter and a custom binder, hands it to
 * GameConf, and loads scene "1". Deleting removes the file and reopens the panel so the list
 * rebuilds. Cancel runs the optional postCancelAction and hides the panel.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;

using UnityEngine.UI;
using System.Runtime.Serialization.Formatters.Binary;



public class LoadGameBehaviour : UIManagedPanel
{
    public GameObject saveGameInfoPF;
    public System.Action postCancelAction;

    public override void onPanelOpen()
    {
        // CreateDirectory does nothing if the directory exists, so GetFiles below has a directory
        // to read even on first run.
        Directory.CreateDirectory(ProjectConstants.saveGameDir);

        var saveGames = Directory.GetFiles(ProjectConstants.saveGameDir);

        if (saveGames.Length == 0)
        {
            uiManager.getText("LoadGameMessageTxt").SetActive(true);
            uiManager.setText("LoadGameMessageTxt", "No save games available");
            uiManager.hide("LoadGameListPanel");
        }
        else
        {
            uiManager.getText("LoadGameMessageTxt").SetActive(false);
            uiManager.show("LoadGameListPanel");
        }
        
        //Sort by lastWriteTime so most recent ones are on top.
        Array.Sort(saveGames, (a, b) =>  File.GetLastWriteTime(b).CompareTo(File.GetLastWriteTime(a))); 

        //Remove all the save games first
        foreach (Transform saveGame in uiManager.getPanel("LoadGameListPanel").GetComponent<Transform>())
        {
            // Keeps the title row; every other child left from a previous open is destroyed before
            // the list is rebuilt.
            if (saveGame.gameObject.name != "LoadGameTitlePanel")
                Destroy(saveGame.gameObject);
        }

        var buttonNum = 0;
        foreach (var gameFile in saveGames)
        {
       
            var saveGamePanel = Instantiate(saveGameInfoPF);
            saveGamePanel.GetComponent<Transform>().SetParent(uiManager.getPanel("LoadGameListPanel").GetComponent<Transform>());

            FileInfo fileInfo = new FileInfo(gameFile);
            var entryText = saveGamePanel.GetComponentsInChildren<Text>();
            var nameText = entryText.Where(t => t.name == "LoadGameNameTxt").First();
            nameText.text = fileInfo.Name;

            var dateText = entryText.Where(t => t.name == "LoadGameDateTxt").First();
            
            var lastUpdate = File.GetLastWriteTime(gameFile);
            dateText.text = lastUpdate.ToString();

            var entryBtns = saveGamePanel.GetComponentsInChildren<Button>();
            var loadBtn = entryBtns.Where(b => b.name == "LoadGameLoadBtn").First();
            // Appending the row index gives each load and delete button a distinct name.
            loadBtn.name += "_" + buttonNum;
            var gameFileF = gameFile;
            loadBtn.onClick.AddListener(() => { loadGame(gameFileF); uiManager.hide("LoadGamePanel"); });

            var delBtn = entryBtns.Where(b => b.name == "LoadGameDelBtn").First();
            // Calling onPanelOpen again rebuilds the whole list; deleting the last file shows the
            // "No save games available" message.
            delBtn.onClick.AddListener(() => { File.Delete(gameFileF); onPanelOpen(); });
            delBtn.name += "_" + buttonNum;

            buttonNum++;
        }
    }

    private void loadGame(string gameFile)
    {
        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new SaveGame.TypeBinder();
        SaveGame saveGame;
        using (FileStream file = File.Open(gameFile, FileMode.Open)) {
            saveGame = (SaveGame)bf.Deserialize(file);
        }
        // The flag is set on the deserialized object before it is stored in GameConf.
        saveGame.set = true;
        
        Logging.Log("Loading Game...");
        GameConf.instance.gameToLoad = saveGame;
        GameConf.instance.saveGameName = Path.GetFileName(gameFile);
        // The save and its file name travel through GameConf into scene "1".
        UnityEngine.SceneManagement.SceneManager.LoadScene("1");
    }

    public void cancelLoadGame()
    {
        if (postCancelAction != null)
            postCancelAction();
        
        uiManager.hide("LoadGamePanel");
    }

}
