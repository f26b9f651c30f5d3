using UnityEngine;
using System;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.UI;

/// <summary>Serializes and saves the game to file storage</summary>
public class SaveGamePanelBehaviour : UIManagedPanel {
	public Action postSaveAction;
	
	private void Start() {
		// Without a manager there is no field to fill in, so Start does nothing.
		if(uiManager == null) {
			return;
		}
		uiManager.getInputField("GameNameInputField").GetComponent<InputField>().text = GameConf.instance.saveGameName;
	}
	
	/// <summary>Serialize and save the current Game state. Asks for confirmation if this is going to overwrite a previous save of the same name.</summary>
	public void doSaveGame() {
		InputField field = uiManager.getInputField("GameNameInputField").GetComponent<InputField>();
		string saveGameName = field.text;
		// Only an empty name is rejected; the name is added to the save folder path as it is.
		if(saveGameName == string.Empty) {
			uiManager.setText("SaveGameErrorTxt", "Please enter a name for the save game");
			return;
		}
		
		// The panel is hidden while the dialog is up. Confirming saves the game, and cancelling
		// brings the panel back.
		if(File.Exists(ProjectConstants.saveGameDir + saveGameName)) {
			// Ask for confirmation first.
			SaveLoadUIManager saveLoadHandler = (SaveLoadUIManager) uiManager;
			uiManager.hide("SaveGamePanel");
			saveLoadHandler.showConfirmationDialog("Are You Sure?", "The save game '" + saveGameName + "' already exists.\n\nDo you want to overwrite?", () => {
				execSaveGame(saveGameName);
			}, () => {
				uiManager.show("SaveGamePanel");
			});
		} else {
			execSaveGame(saveGameName);
		}
	}
	
	/// <summary>Performs the actual serialization and saving of the game</summary>
	/// <param name="saveGameName">Save file name</param>
	public void execSaveGame(string saveGameName) {
		Context cxt = Context.instance;
		SaveGame save = new SaveGame();
		
		// Store tile data
		save.tileLocs = cxt.gridManager.getTileLocData();
		
		// Store Unit data
		save.unitLocs = cxt.unitManager.getUnitInfoByLoc();
		
		// Store Town data
		save.towns = cxt.townManager.getTownInfoByLoc();
		
		// Store Player data
		save.players = cxt.playerManager.players.Select((Player p) => { return new PlayerData(p); }).ToList();
		
		// Store General data
		save.cameraPos = new SerializableVector3(cxt.uiManager.getCameraPos());
		// These settings go into the save along with the map so that a loaded game starts with the
		// same configuration.
		save.mapSize = GameConf.instance.mapSize;
		save.aiAlliance = GameConf.instance.aiAlliance;
		save.aiPlayers = GameConf.instance.aiPlayers;
		save.lastPlayerToMove = TurnManager.lastPlayerToMove.number;
		save.turn = TurnManager.turnCounter;
		save.mapRevealed = GameConf.instance.mapRevealed;
		save.fogOfWar = GameConf.instance.fogOfWar;
		// Hidden tiles are stored only for the player whose turn it is now.
		save.hiddenTiles = cxt.gridManager.getHiddenTilePoints(cxt.playerManager.getCurrentPlayer());
		save.tileSet = GameConf.instance.tileset;
		
		// CreateDirectory does nothing if the folder exists, so the first save also works.
		Directory.CreateDirectory(ProjectConstants.saveGameDir);
		BinaryFormatter bf = new BinaryFormatter();
		// File.Create overwrites an existing file, which is why doSaveGame asks for confirmation
		// first.
		using(FileStream file = File.Create(ProjectConstants.saveGameDir + saveGameName)) {
			bf.Serialize(file, save);
		}
		uiManager.hide("SaveGamePanel");
		if(postSaveAction != null) {
			// Called only after the file is written and the panel is hidden.
			postSaveAction();
		}
	}
	
	/// <summary>Cancel saving the current game</summary>
	public void cancelSaveGame() {
		uiManager.hide("SaveGamePanel");
	}
}
