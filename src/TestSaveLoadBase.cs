/*
 * Tests a save and load round trip through the game's menus. The base class keeps its object alive
 * across scene changes and reads the file named saveGameName with BinaryFormatter and
 * SaveGame.TypeBinder. It stores the result in GameConf.instance.gameToLoad, unloads the game
 * scenes and loads scene "1" again additively. Each derived test starts a game with fixed terrain
 * frequencies and records the unit at the current player's start point. It then saves under
 * saveGameName, rewires the first load button to call loadTestGame, and compares that unit's owner
 * number before and after loading.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using IntegrationTest;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TestSaveLoadBase : TestIntBase
{
	/// <summary>
	/// Used as the typed save name and as the file name under ProjectConstants.saveGameDir, so
	/// saving and loading meet on the same file.
	/// </summary>
	protected string saveGameName = "mySaveGame";
	
	/// <summary>
	/// Keeps this test's GameObject when scenes are unloaded and reloaded, so the running test and
	/// its fields survive loadTestGame.
	/// </summary>
	private void Awake()
	{
		DontDestroyOnLoad(this);
	}

	protected void loadTestGame()
	{
		string filePath = ProjectConstants.saveGameDir + saveGameName;
		BinaryFormatter bf = new BinaryFormatter ();
		// The binder controls how type names stored in the file are resolved while deserialising.
		bf.Binder = new SaveGame.TypeBinder ();
		SaveGame gameToLoad;
		// FileMode.Open throws if no save exists under this name; the using block closes the file
		// before any scene changes.
		using (FileStream file = File.Open (filePath, FileMode.Open)) {
			gameToLoad = (SaveGame) bf.Deserialize(file);
		}
		// The SaveGame is flagged and stored in GameConf before scene "1" loads, so it is in place
		// before the reload starts.
		gameToLoad.set = true;
		GameConf.instance.gameToLoad = gameToLoad;
		// The current scenes are unloaded first so that the additive load does not leave two
		// copies of scene "1".
		clearScene();
		SceneManager.LoadScene("1", LoadSceneMode.Additive);
	}

	/// <summary>
	/// Unloads the four scenes by name: the game scene and the UI, save/load UI and sound scenes.
	/// </summary>
	protected void clearScene()
	{
		SceneManager.UnloadScene("ui");
		SceneManager.UnloadScene("save_load_ui");
		SceneManager.UnloadScene("sounds");
		SceneManager.UnloadScene("1");
	}
	
	/// <summary>
	/// After the base cleanup runs, the scenes are unloaded so the next test starts with none of
	/// them loaded.
	/// </summary>
	protected override void cleanup()
	{
		base.cleanup();
		clearScene();
	}
}

[DynamicTest("save_game_int_test")]
[Timeout(60)]
public class TestSaveLoadBasic : TestSaveLoadBase
{
	/// <summary>
	/// Recorded before saving so the same sector can be checked after the load.
	/// </summary>
	private Vector2 playerStartPos;
	private GameObject unit;

	void Start()
	{
		// Setup only configures terrain and loads scene "1"; the actions wait for loadingComplete
		// through alwaysCheck.
		testList.Add(new TestDefinition() {
			setup = () => {
				Dictionary<string, float> terrainFreqs = new Dictionary<string, float> {
					{ "Mountains" , 1.0f },
					{ "Fields" , 2f },
					{ "Hills" , 2f },
					{ "Forest" , 2f },
					{ "Water" , 2f },
				};					
				GameConf.instance.terrainFreqs = terrainFreqs;
				SceneManager.LoadScene("1", LoadSceneMode.Additive);		
			},
			alwaysCheck = () => {
				if (!GameManager.instance.loadingComplete)
					return false;
				// context is refreshed on every check, so after loadTestGame reloads the scene the
				// steps read the new game, not the old one.
				context = GameManager.instance.context;
				return true;
			},
			actions = new List<Func<bool>> {
				() => {
					playerStartPos = context.playerManager.getCurrentPlayer().startPoint;
					unit = getUnitAt((int) playerStartPos.x, (int) playerStartPos.y);
					clickButton("MainMenuBtn");	
					return true;
				},
				() => {
					clickButton("SaveGameBtn");	
					return true;
				},
				() => {
					// The name is written straight into the input field instead of being typed key
					// by key.
					context.saveLoadUIManager.getInputField("GameNameInputField").GetComponent<InputField>().text = saveGameName;
					return true;
				},
				() => {
					context.saveLoadUIManager.clickButton("SaveGameBtn");	
					return true;
				},
				() => {
					// ConfirmYesBtn is clicked only if the confirm panel is showing, so the step
					// works whether or not a confirmation is asked for.
					if (context.saveLoadUIManager.getPanel("ConfirmPanel").activeSelf)
						context.saveLoadUIManager.clickButton("ConfirmYesBtn");
					return true;
				},
				() => {
					clickButton("MainMenuBtn");	
					return true;
				},
				() => {
					clickButton("LoadGameBtn");								
					return true;			
				},
				() => {				
					// Takes the first entry in the load list and replaces its listeners, so
					// submitting it runs loadTestGame and hides LoadGamePanel instead of running
					// the button's own handler.
					GameObject loadBtn = GameObject.Find("LoadGameLoadBtn_0");
					loadBtn.GetComponent<Button>().onClick.RemoveAllListeners();
					loadBtn.GetComponent<Button>().onClick.AddListener(() => {
						loadTestGame();
						context.saveLoadUIManager.hide("LoadGamePanel");
					});
					PointerEventData eventData = new PointerEventData(EventSystem.current);
					// A submit event is sent to the button, which makes it fire onClick.
					ExecuteEvents.Execute<ISubmitHandler>(loadBtn, eventData, ExecuteEvents.submitHandler);
					return true;
				},
				() => {
					Debug.Log("Game loaded...");
					// Owner numbers are compared, not the objects themselves, because the reloaded
					// scene creates new unit GameObjects.
					GameObject newUnit = getUnitAt((int) playerStartPos.x, (int) playerStartPos.y);
					AssertEqual(
						unit.GetComponent<UnitBehaviour>().owner.number,
						newUnit.GetComponent<UnitBehaviour>().owner.number,
						"Units at player's start position are owned by different players"						
					);		
					return true;
				} 
			}
		});		
	}
}

/// <summary>
/// Same save and load round trip as TestSaveLoadBasic, except that the start tile is clicked and
/// "q" pressed before saving.
/// </summary>
[DynamicTest("save_game_int_test")]
[Timeout(60)]
public class TestSaveLoadMultipleUnitsInSector : TestSaveLoadBase
{
	private Vector2 playerStartPos;
	private GameObject unit;

	void Start()
	{
		testList.Add(new TestDefinition() {
			setup = () => {
				Dictionary<string, float> terrainFreqs = new Dictionary<string, float> {
					{ "Mountains" , 1.0f },
					{ "Fields" , 2f },
					{ "Hills" , 2f },
					{ "Forest" , 2f },
					{ "Water" , 2f },
				};					
				GameConf.instance.terrainFreqs = terrainFreqs;
				SceneManager.LoadScene("1", LoadSceneMode.Additive);		
			},
			alwaysCheck = () => {
				if (!GameManager.instance.loadingComplete)
					return false;
				context = GameManager.instance.context;
				return true;
			},
			actions = new List<Func<bool>> {
				() => {
					playerStartPos = context.playerManager.getCurrentPlayer().startPoint;
					unit = getUnitAt((int) playerStartPos.x, (int) playerStartPos.y);					
					// Selects the start sector and presses "q" before the menu is opened, so the
					// saved game is not an untouched copy of the initial state.
					clickTile((int) playerStartPos.x, (int) playerStartPos.y);
					pressKey("q");
					return true;
				},
				() => {
					clickButton("MainMenuBtn");	
					return true;
				},
				() => {
					clickButton("SaveGameBtn");	
					return true;
				},
				() => {
					context.saveLoadUIManager.getInputField("GameNameInputField").GetComponent<InputField>().text = saveGameName;
					return true;
				},
				() => {
					context.saveLoadUIManager.clickButton("SaveGameBtn");	
					return true;
				},
				() => {
					if (context.saveLoadUIManager.getPanel("ConfirmPanel").activeSelf)
						context.saveLoadUIManager.clickButton("ConfirmYesBtn");
					return true;
				},
				() => {
					clickButton("MainMenuBtn");	
					return true;
				},
				() => {
					clickButton("LoadGameBtn");								
					return true;			
				},
				() => {				
					GameObject loadBtn = GameObject.Find("LoadGameLoadBtn_0");
					loadBtn.GetComponent<Button>().onClick.RemoveAllListeners();
					loadBtn.GetComponent<Button>().onClick.AddListener(() => {
						loadTestGame();
						context.saveLoadUIManager.hide("LoadGamePanel");
					});
					PointerEventData eventData = new PointerEventData(EventSystem.current);
					ExecuteEvents.Execute<ISubmitHandler>(loadBtn, eventData, ExecuteEvents.submitHandler);
					return true;
				},
				() => {
					Debug.Log("Game loaded...");
					GameObject newUnit = getUnitAt((int) playerStartPos.x, (int) playerStartPos.y);
					AssertEqual(
						unit.GetComponent<UnitBehaviour>().owner.number,
						newUnit.GetComponent<UnitBehaviour>().owner.number,
						"Units at player's start position are owned by different players"						
					);		
					return true;
				} 
			}
		});		
	}
}
