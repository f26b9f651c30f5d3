using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class  PlayerManager{

	Context context;

	public PlayerManager(Context context){
		this.context = context;
	}

	public List<Player> players { get; private set; }

	public int playerCount {
		get { return players.Count; }
	}

	/// Position of the player in move order, counting from 1
	public int getIndexOf(Player player) {
		return players.IndexOf(player) + 1;
	}

	public void createPlayers () {
		// Set up of players
		players = new List<Player>();

		Dictionary<string, Color32> playerColours = new Dictionary<string, Color32>() {
			{"cyan",   new Color32(28, 237, 228, 255)},
			{"red",    new Color32(237, 28, 36, 255)},
			{"gold",   new Color32(237, 132, 28, 255)},
			{"purple", new Color32(237, 28, 236, 255)},
		};

		List<string> colourOrder = playerColours.Select(c => c.Key).ToList();

		Player humanPlayer = initPlayer(false);
		humanPlayer.name = PlayerPrefs.HasKey("playerName") ? PlayerPrefs.GetString("playerName") : "Player" ;
		// Numbers start at 1 for the human and run 2..n for AI; getPlayerByNumber relies on them
		// being unique.
		humanPlayer.number = 1;
		humanPlayer.color = playerColours[colourOrder[0]];
		humanPlayer.colorName = colourOrder[0];
		players.Add(humanPlayer);


		for (int i=0;i<GameConf.instance.aiPlayers;i++){
			Player player = initPlayer (true);
			// Colour slots follow insertion order: slot 0 is the human's, AI i takes slot i+1.
			// Four colours allow at most three AI players; a fourth throws KeyNotFound or
			// ArgumentOutOfRange.
			player.color = playerColours[colourOrder[i+1]];
			player.colorName = colourOrder[i+1];
			player.name = context.nameGenManager.generateName("ai_names");
			player.number = i+2;	
			players.Add (player);
		}

		// Alliances are formed after every AI exists, so each can see all the others.
		if (GameConf.instance.aiAlliance) {
			foreach(AIPlayer ai in getAIPlayers()) {
				ai.aiController.setAIAlliances();
			}
		}

		// Shuffle 'players' to randomise
		if (GameConf.instance.playerMoveOrder == GameConf.PlayerMoveOrderOption.Random) {
			players.Shuffle();
		} else if (GameConf.instance.playerMoveOrder == GameConf.PlayerMoveOrderOption.HumanLast) {
			// Remove then Add moves the human to the end while other players keep their relative
			// order.
			players.Remove(humanPlayer);
			players.Add(humanPlayer);
		}
	}

	private Player initPlayer(bool ai) {
		Player player = new Player(context);

		if(!ai) {
			player.unitPF = AssetManager.instance.playerUnitPF;
		} else {
			// The base Player built above is discarded here; AI players need the AIPlayer subtype
			// so getAIPlayers can find them.
			player = new AIPlayer(context);

			GameObject aiUnitObject = GameObject.Instantiate(AssetManager.instance.aiUnitPF);
			// Each AI gets its own inactive copy of the prefab to use as a template, unlike the
			// human who shares the asset.
			aiUnitObject.SetActive(false);
			player.unitPF = aiUnitObject;
		}

		return player;
	}

	/// Creates players based on serialised data from JSON (created on a previous game session)
	public void createPlayersFromData(List<PlayerData> playerData) {
		players = new List<Player>();

		foreach (PlayerData pd in playerData) {

			Player player = initPlayer(pd.isAI);

			player.colorName = pd.colorName;
			player.color = new Color(pd.color.r, pd.color.g, pd.color.b, pd.color.a);
			player.name = pd.name;
			player.number = pd.number;

			player.startPoint = new Vector2(pd.startTownPoint.X, pd.startTownPoint.Y);

			players.Add(player);
		}

		// Allies
		foreach (PlayerData pd in playerData) {
			// Allies are linked in a second pass because an ally number may refer to a player
			// created later in the list.
			Player player = getPlayerByNumber(pd.number);

			pd.allies.ForEach((allyNum) => player.addAlly(getPlayerByNumber(allyNum)));
		}


	}

	/// Creates a TownBehaviour for each Player, attached to the Town on their .startPoint tile
	public void resetStartTowns() {
		foreach (Player player in context.playerManager.players) {
			// Start points are truncated to int tile coordinates; the tile there must hold a town
			// or this throws.
			TileBehaviour tileBeh = context.gridManager.getTileAtPos(
				(int)player.startPoint.x,
				(int)player.startPoint.y
			).GetComponent<TileBehaviour>();

			player.startTown = tileBeh.getTown().GetComponent<TownBehaviour>();
			player.startTown.revealSectors(null);
		}
	}

	/// Generates the start points for each player (in opposite corners of the map) 
	/// and saves them to each player (in order as players var)
	public void setStartPoints() {
		Dictionary<string, int> mapDimensions = context.gridManager.getMapDimensions();
		
		List<Vector2> startPoints = new List<Vector2>();
		// Four corners, so at most four players get a start point; Shift on an emptied list past
		// that depends on the extension's empty behaviour.
		startPoints.Add(new Vector2(mapDimensions["x"], mapDimensions["y"]));
		startPoints.Add(new Vector2(0, 0));
		startPoints.Add(new Vector2(0, mapDimensions["y"]));
		startPoints.Add(new Vector2(mapDimensions["x"], 0));

		// Randomise order of start positions
		startPoints.Shuffle();



		foreach (Player p in players) {
			p.startPoint = startPoints.Shift();
			p.startPointSet = true;

			Logging.Log(p.name + " start point set to " + p.startPoint);
		}
	}

	public Player getCurrentPlayer() {
		// Returns the first non-AI player, or null if all players are AI.
		return players.Find(p => !p.isAI());
	}

	/// Returns list of AIPlayer from this Player's players list
	public List<AIPlayer> getAIPlayers() {
		List<AIPlayer> aiPlayers = new List<AIPlayer>();

		foreach (Player p in players) {
			if (p is AIPlayer) {
				aiPlayers.Add( (AIPlayer) p );
			}
		}

		return aiPlayers;
	}

	// Returns array of tile cordinates of all players start positions
	// Used to make sure starting positions don't get touched up and blocked
	public List<Vector2> getStartPositions() {
		List<Vector2> points = new List<Vector2>();

		foreach (Player player in players) {
			if (!player.startPointSet) {
				throw new UnityException("Start points not yet populated");
			}

			points.Add (player.startPoint);
		}

		return points;
	}

	public Player getPlayerByNumber(int pNum) {
		return players.Find (p => p.number == pNum);
	}
}
