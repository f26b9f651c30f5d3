/*
 * Drives one unit on the map: its movement budget, animated path following, arrival handling,
 * combat losses and banner display. StartMoving takes a path stored destination first, cuts it to
 * the moves left, charges its cost and sets IsMoving. FixedUpdate then walks the path toward index
 * 0, revealing sectors and showing or hiding the unit by sight. On arrival, handleArrivalInSector
 * merges the unit into a friendly one, or fights an enemy and either claims the tile's town or, if
 * beaten but alive, sets bounced and calls StartMoving again with a bounce path. While the unit
 * moves, context.unitManager.unitMoving points at it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UnitBehaviour : MapItemBehaviour
{
	/// <summary>
	/// This is the distance at which the unit counts as having reached its waypoint. It is compared
	/// squared against sqrMagnitude, so no square root is needed.
	/// </summary>
	public static float MinNextTileDist = 0.07f;

	/// <summary>
	/// These are the move points per turn. setUnitSprite also uses this value as the cap on banner
	/// count.
	/// </summary>
	public const int maxMove = 10;
	/// <summary>
	/// This is the waypoint being walked toward and its world position, advanced one tile at a time
	/// by FixedUpdate.
	/// </summary>
	Vector3 curDestTilePos;
	Tile curDestTile;
	/// <summary>
	/// The path is stored destination first: index 0 is the final tile and the last entry is the
	/// starting tile.
	/// </summary>
	List<Tile> path;
	/// <summary>
	/// This is the final tile's behaviour, checked for an enemy just before the unit enters it.
	/// </summary>
	TileBehaviour actualDest;
	public bool destroyed { get; private set; }
	public bool IsMoving { get; private set; }
	/// <summary>
	/// It is set after a lost attack. While it is true, StartMoving neither truncates nor charges
	/// the path, and FixedUpdate does not flip the unit to face its travel.
	/// </summary>
	public bool bounced = false;
	public UnitInfo unitInfo;
	public GameObject unitStrTxt;
	/// <summary>
	/// It is true when both the current and the next waypoint are unsighted, and FixedUpdate then
	/// uses a fast fixed speed.
	/// </summary>
	public bool invisibleMove { get; private set; }
	public bool doneMoving { get; private set; }
	public UnitAIState aiState;

	public UnitBehaviour getUnit(){
		return this;
	}

	public GameObject getTown () {
		return location.GetComponent<TileBehaviour> ().getTown ();
	}

	public void setLocation (GameObject loc) {
		var pos = loc.GetComponent<TileBehaviour> ().tile.getWorldCoord ();
		gameObject.GetComponent<Transform> ().position = pos;
		gameObject.GetComponent<Transform> ().parent = loc.transform;
		location = loc;
	}

	public void refreshMovement () {
		unitInfo.movedThisTurn = 0;
		this.doneMoving = false;
	}

	/// <summary>
	/// For example, after spending 6 points this gives 10 - 6 = 4.
	/// </summary>
	public int movesRemaining () {
		return UnitBehaviour.maxMove - unitInfo.movedThisTurn;
	}

	/// <summary>
	/// This is the inverse of movesRemaining: setting 3 stores movedThisTurn = 7.
	/// </summary>
	public void setMovesRemaining (int moves) {
		unitInfo.movedThisTurn = UnitBehaviour.maxMove - moves;
	}

	public bool canMoveTo (Tile destTile) {
		var path = pathTo (destTile);
		if (path == null) {
			return false;
		}
		return canMoveTo (path);
	}

	public bool canMoveTo (Path<Tile> path) {
		// The cost here is computed with the owner's hidden tiles, whereas moveCostTo and
		// StartMoving pass null.
		var cost = Tile.moveCostOfPath (path, context.gridManager.getHiddenTiles (owner));
		return cost <= movesRemaining ();
	}

	public void setOwner (Player player) {
		this.owner = player;
		unitInfo.ownerNum = player.number;
	}

	public string nameWithPlayer () {
		return unitInfo.name + " [" + owner.colouredName () + "]";
	}

	protected override int sightRange () {
		string type = unitInfo.getMainTroopType ();
		if (type == "Infantry") {
			return 2;
		} else if (type == "Archers") {
			return 3;
		} else if (type == "Cavalry") {
			return 4;
		} else {
			return 1;
		}
	}

	/// <summary>
	/// Callers yield on this coroutine. It polls every 0.1s until IsMoving clears, then pauses
	/// another 0.5s, so it always waits at least 0.6s.
	/// </summary>
	public IEnumerator waitForMove () {
		do {
			yield return new WaitForSeconds (.1f);
		} while(IsMoving == true);
		yield return new WaitForSeconds (.5f);
	}

	void Awake () {
		this.IsMoving = false;
		this.destroyed = false;
		this.bounced = false;
		this.doneMoving = false;
		this.invisibleMove = false;
	}

	public void toggleDoneMoving () {
		this.doneMoving = !this.doneMoving;
	}

	/// <summary>
	/// The path starts from the unit's own tile unless a start tile is given. The cache is off by
	/// default here but on by default in getMovesAllowed.
	/// </summary>
	public Path<Tile> pathTo (Tile target, Tile start = null, bool useCache = false) {
		if (start == null) {
			start = getTile ();
		}
		return context.gridManager.generatePathForPlayer (start, target, owner, useCache, false, null, null);
	}

	public int moveCostTo (Tile target, Tile start = null, bool useCache = false) {
		Path<Tile> path = pathTo (target, start, useCache);
		return Tile.moveCostOfPath (path, null);
	}

	public void StartMoving (List<Tile> path) {
		// A one-tile path is only the start tile.
		if (path.Count <= 1) { // No need to move
			return;
		}
		if (bounced == false) {
			path = getTile ().truncatePathToMoveLength (path, movesRemaining ());
		}
		// Because the path is destination first, the first step is the second-to-last entry. With
		// [B, A] and A as the start, the unit heads for B.
		curDestTile = path [path.Count - 2];
		curDestTilePos = curDestTile.getWorldCoord ();
		if (bounced == false) {
			unitInfo.movedThisTurn += Tile.moveCostOfPath (path, null); 
		}
		this.IsMoving = true;
		this.path = path;

		// If the current tile is sighted, show the unit strength text while the unit is moving
		if (getLocation ().GetComponent<TileBehaviour> ().isSightedByCurrentPlayer ()) {
			unitStrTxt.GetComponent<Renderer> ().enabled = true;
			var otherUnits = getLocation ().GetComponent<TileBehaviour> ().getUnits (owner);
			foreach (var unit in otherUnits) {
				if (unit != gameObject) {
					unit.GetComponent<UnitBehaviour> ().unitStrTxt.GetComponent<Renderer> ().enabled = true;
					break;
				}
			}
		}
		// The unit manager records this as the unit in motion until handleArrivalInSector clears
		// it.
		context.unitManager.unitMoving = gameObject;
		// Actual tile that is being moved to
		actualDest = context.gridManager.getTileFromMovementTile (path [0]).GetComponent<TileBehaviour> ();
		// Only play sound if it is the current player's unit, not AI's
		if (owner == context.playerManager.getCurrentPlayer ()) {
			SoundManager.instance.playSound (unitInfo.getMainTroopType () + "March");
		}
	}

	/// <summary>
	/// On each physics step the unit first checks whether it has reached the current waypoint. If
	/// so, it reveals sectors and sets its visibility there, then either finishes at index 0 or
	/// moves on to the next lower index. It then faces the waypoint and steps toward it.
	/// </summary>
	void FixedUpdate () {
		if (IsMoving == false) { // Not moving, so return
			return;
		}
		if ((curDestTilePos - GetComponent<Transform> ().position).sqrMagnitude < (MinNextTileDist * MinNextTileDist)) {
			// Close enough to next movement tile
			revealSectors (curDestTile);
			var tileObj = context.gridManager.getTileFromMovementTile (curDestTile);
			showHide (tileObj.GetComponent<TileBehaviour> ().isSightedByCurrentPlayer ());
			if (path.IndexOf (curDestTile) == 0) { // If at end of path
				// Arrival clears IsMoving, so later steps return at the top until StartMoving runs
				// again.
				handleArrivalInSector ();
				return;
			} else {
				curDestTile = path [path.IndexOf (curDestTile) - 1];
				curDestTilePos = curDestTile.getWorldCoord ();
				var nextTile = context.gridManager.getTileFromMovementTile (curDestTile);
				invisibleMove = false;
				// If moving between invisible tiles, make movement fast
				if (!tileObj.GetComponent<TileBehaviour> ().isSightedByCurrentPlayer () && !nextTile.GetComponent<TileBehaviour> ().isSightedByCurrentPlayer ()) {
					invisibleMove = true;
				}
				// If entering a sighted tile from an invisible one, centre on new tile
				if (!tileObj.GetComponent<TileBehaviour> ().isSightedByCurrentPlayer () && nextTile.GetComponent<TileBehaviour> ().isSightedByCurrentPlayer ()) {
					centreCamera ();
				}
				// If near edge of screen, move there
				if (context.uiManager.isNearCameraEdge (nextTile) && nextTile.GetComponent<TileBehaviour> ().isSightedByCurrentPlayer ()) {
					context.uiManager.moveCameraTo (curDestTilePos);
				}
				// As the path is generated in reverse, playing the battle cry when path.IndexOf == 2 means that the unit is just about to enter the town
				if (path.IndexOf (curDestTile) == 2 && actualDest.getEnemy (owner) != null) {
					SoundManager.instance.playRandomCollectionSound ("BattleCry");
				}
			}
		}
		if (!bounced) {
			// Face the direction of travel
			var diff = curDestTilePos - GetComponent<Transform> ().position;
			if (diff.x < 0.0f && unitInfo.facingRight || diff.x > 0.0f && !unitInfo.facingRight) {
				flip ();
			}
		}
		// The speed scales with the AIMoveSpeed preference, from 0.05 at 0 to 0.2 at 1.
		// MoveTowards never passes the waypoint, so the fast speed of 5 simply lands on it.
		float spd = 0.05f + (0.15f * PlayerPrefs.GetFloat ("AIMoveSpeed"));
		if (invisibleMove) {
			spd = 5f;
		}
		GetComponent<Transform> ().position = Vector3.MoveTowards (GetComponent<Transform> ().position, curDestTilePos, spd);
	}

	void handleArrivalInSector () {
		this.IsMoving = false;
		context.unitManager.unitMoving = null;
		// The friendly unit is looked up before setLocation moves this unit onto the tile.
		GameObject tileObj = context.gridManager.getTileFromMovementTile (curDestTile);
		GameObject friendlyUnit = tileObj.GetComponent<TileBehaviour> ().getPlayerUnit (owner);
		setLocation (tileObj); // Set dest tile as location of unit to move
		// Do merge if rest is ours
		if (friendlyUnit) {
			Logging.Log ("Doing move merge of unit " + unitInfo.name + " into " + friendlyUnit.GetComponent<UnitBehaviour> ().unitInfo.name);
			context.unitManager.mergeUnits (gameObject, friendlyUnit);
			setLocation (tileObj);
		} else { // Not ours, attack/occupy?
			GameObject enemyUnit = tileObj.GetComponent<TileBehaviour> ().getEnemy (owner);
			if (enemyUnit) { // Enemy unit here: battle!
				bool attackerWon = doCombat (enemyUnit.GetComponent<UnitBehaviour> ());
				unitInfo.movedThisTurn = maxMove; // Can't move anymore after combat
				if (destroyed == true) { // Unit might destroy self with too much incoming damage
					return;
				}
				// A lost fight that leaves the unit alive bounces it off the tile and skips the
				// town claim.
				if (attackerWon == false) {
					bounced = true;
					var newPath = getBouncePath (path);
					StartMoving (newPath);
					return;
				}
			}
			// This point is reached when the tile held no enemy or the attacker won.
			GameObject town = tileObj.GetComponent<TileBehaviour> ().getTown ();
			if (town != null) {
				town.GetComponent<TownBehaviour> ().tryToClaim (this.gameObject);
				Logging.Log ("Town at " + town.GetComponent<TownBehaviour> ().getLocation ().name + " now owned by " + town.GetComponent<TownBehaviour> ().owner);
			}
		}
	}

	/// <summary>
	/// currentPath[1] is the tile passed through just before the attacked one, and curDestTile is
	/// the attacked tile. If that previous tile has no allied unit or town, the unit bounces back
	/// to it. Otherwise it tries the tiles from getPointsNear, sorted nearest to the attacked tile
	/// first. It skips the attacked tile and any tile with allies or enemies, then paths from the
	/// attacked tile to the first tile that remains.
	/// </summary>
	List<Tile> getBouncePath (List<Tile> currentPath) {
		Tile nextToBounce = currentPath [1];
		var bounceTile = context.gridManager.getTileFromMovementTile (nextToBounce).GetComponent<TileBehaviour> ();
		// Bounce as normal if an allied unit or town is not there
		if (bounceTile.hasAlliedUnitOrTown (owner) == false) {
			return new List<Tile> (){ nextToBounce, curDestTile };
		}
		// Try to bounce to a tile
		List<Tile> nearby = context.gridManager.getPointsNear (nextToBounce, 3);
		nearby.QuickSort (delegate(Tile a, Tile b) {
			// Get closest to tile we'd be attacking
			return a.distanceTo (curDestTile).CompareTo (b.distanceTo (curDestTile));
		});
		Logging.Log ("Checking " + nearby.Count + " tiles");
		// Bounce to first free tile
		foreach (var point in nearby) {
			if (point == curDestTile) {
				continue;
			}
			var newBounceTile = context.gridManager.getTileFromMovementTile (point).GetComponent<TileBehaviour> ();
			// Skip this tile if it has allies there
			if (newBounceTile.hasAlliedUnitOrTown (owner)) {
				continue;
			}
			// Skip if there are enemies
			if (newBounceTile.getEnemy (owner) != null) {
				continue;
			}
			var attackerPath = context.gridManager.generatePathForPlayer (curDestTile, point, owner, false, false, null, null);
			return attackerPath.GetAsList ();
		}
		Logging.Log ("Couldn't find bounce tile, so allowing move to allied unit/town");
		// If no free tiles found, allow the attempted move 
		return new List<Tile> (){ currentPath [1], curDestTile };
	}

	/// <returns>Whether the attacker won the combat</returns>
	public bool doCombat (UnitBehaviour enemy) {
		SoundManager.instance.playRandomCollectionSound ("Combat");
		var result = Combat.execute (this, enemy);
		if (getLocation ().GetComponent<TileBehaviour> ().isSightedByCurrentPlayer ()) {
			context.uiManager.addMessage (result.combatMessage, MessageEntryType.Battle);
		}
		bool victoryForAttacker = false;
		if (result.loserDestroyed) {
			if (result.loser == enemy) {
				context.unitManager.markForDestruction (enemy);
				victoryForAttacker = true;
			} else if (result.loser == this) {
				context.unitManager.markForDestruction (this);
				victoryForAttacker = false;
			}
		}
		context.uiManager.updateScores ();
		context.unitManager.checkForEndOfGame ();
		return victoryForAttacker;
	}

	/// <summary>
	/// The losses must be lower than the total strength, so the unit survives, and zero or negative
	/// losses do nothing. Up to three passes spread the losses over the troop types. Each type
	/// loses round(losses / types / value) troops; for example, 30 losses over 2 types cost a type
	/// of value 3 five troops. A wiped-out type is removed unless it is the last key, which is kept
	/// at 1. If the strength is still above the target after a pass, the remaining gap is spread
	/// again.
	/// </summary>
	public void applyLosses (int losses) {
		if (losses >= unitInfo.totalUnitStr ()) {
			throw new UnityException ("Attempted to apply " + losses + " losses to unit which only has strength of " + unitInfo.totalUnitStr ());
		}
		if (losses <= 0) {
			return;
		}

		string[] typeKeys = new string[unitInfo.unitNumbers.Keys.Count];
		// The keys are copied and reversed, so types are processed in the reverse of the
		// dictionary's enumeration order.
		unitInfo.unitNumbers.Keys.CopyTo (typeKeys, 0);
		Array.Reverse (typeKeys);
		int strAfterLosses = unitInfo.totalUnitStr () - losses;
		double divValue = typeKeys.Length;
		int keysRemoved = 0;
		Logging.Log ("Applying losses to: " + unitInfo.unitNumbers.ToList ().Dump ());
		// Loop 3 times
		// Results should be more equalised than just one go round
		for (int j = 0; j < 3; j++) {
			foreach (string type in typeKeys) {
				if (!unitInfo.unitNumbers.ContainsKey (type)) {
					continue;
				}
				int typeValue = UnitTypes.types [type].value;
				int lostFromType = (int)Math.Round (losses / divValue / typeValue, 0);
				// A type whose share rounds below one is skipped, and the others still take theirs.
				if (lostFromType < 1) { // No point, fairly negligible. Do others instead
					continue;
				}
				if (unitInfo.unitNumbers [type] <= lostFromType) {
					// Don't kill final unit with high-value previous loss, just avoid removing key at all
					if (keysRemoved + 1 >= typeKeys.Length) {
						unitInfo.unitNumbers [type] = 1;
					} else {
						unitInfo.unitNumbers.Remove (type);
						keysRemoved++;
					}
				} else {
					unitInfo.unitNumbers [type] -= lostFromType;
				}
			}
			if (unitInfo.totalUnitStr () <= strAfterLosses) {
				break;
			} else {
				// Divide losses by number of keys actually removed
				divValue -= keysRemoved;
				// Redistribute losses already counted
				losses = (unitInfo.totalUnitStr () - strAfterLosses);
			}
		}
		updateUnitDisplay ();
	}

	/// <summary>
	/// The unit, its label and its banners are hidden, its controller is disabled, it is detached
	/// from its tile and its sight is dropped. The GameObject itself is not destroyed here.
	/// </summary>
	public void markForDestruction () {
		GetComponent<Renderer> ().enabled = false;
		GetComponent<CharacterController> ().enabled = false;
		destroyed = true;

		GetComponent<Transform> ().parent = null;
		unitStrTxt.GetComponent<Renderer> ().enabled = false;
		getBanners ().ForEach (b => b.GetComponent<Renderer> ().enabled = false);
		unSightAllSectors ();
	}

	public List<Tile> getMovesAllowed (Tile startTile = null, bool useCache = true) {
		if (startTile == null) {
			startTile = getTile ();
		}
		// The grid manager uses the remaining moves as the budget, and the cache is on by default.
		return context.gridManager.getMovesAllowed (startTile, movesRemaining (), owner, useCache);
	}

	public bool canMove () {
		return getMovesAllowed ().Count != 0;
	}

	/// <summary>
	/// Negating scale x mirrors the unit and all its children, and facingRight is set from the new
	/// sign so it matches the transform.
	/// </summary>
	public void flip () {
		Vector3 theScale = this.GetComponent<Transform> ().localScale;
		theScale.x *= -1;
		this.GetComponent<Transform> ().localScale = theScale;
		unitInfo.facingRight = theScale.x > 0;
	}

	public void updateUnitDisplay () {
		setUnitSprite ();
		if (unitStrTxt == null) {
			return;
		}
		string totalUnitStr = unitInfo.totalUnitStr ().ToString ();
		unitStrTxt.GetComponent<TextMesh> ().text = totalUnitStr;
		// Keep right-aligned
		float textXOffset = (3 - totalUnitStr.Length) * 0.05f;
		if (!unitInfo.facingRight) {
			textXOffset = -textXOffset;
		}
		var pos = unitStrTxt.GetComponent<Transform> ().localPosition;
		unitStrTxt.GetComponent<Transform> ().localPosition = new Vector3 (textXOffset, pos.y, pos.z);
	}

	void setUnitSprite () {
		// Used when no asset manager, e.g. map editor
		if (AssetManager.instance == null) {
			return;
		}
		// There is one banner per started hundred of strength, clamped to 1..maxMove: 100 gives 1,
		// 101 gives 2, and 1500 gives 10.
		int numBanners = (int)Math.Floor ((unitInfo.totalUnitStr () - 1) / 100f) + 1;
		if (numBanners > UnitBehaviour.maxMove) {
			numBanners = UnitBehaviour.maxMove;
		}
		if (numBanners < 1) {
			numBanners = 1;
		}
		var unitTransform = this.gameObject.GetComponent<Transform> ();
		List<GameObject> banners = this.getBanners ();
		Sprite behindSprite = AssetManager.instance.getUnitSprite ("behind", owner.colorName);

		if (banners.Count < numBanners) {
			// Add banners
			int toAdd = numBanners - banners.Count;
			for (int i = 1; i <= toAdd; i++) {
				// New banners get the behind sprite, and the first banner is given the troop
				// sprite further down.
				var behind = UnityEngine.Object.Instantiate (AssetManager.instance.unitBannerPF);
				behind.name = "UnitBanner " + (banners.Count + i).ToString ();
				behind.GetComponent<SpriteRenderer> ().sprite = behindSprite;
				behind.GetComponent<Transform> ().SetParent (unitTransform);
			}
		} else if (banners.Count > numBanners) {
			// Remove banners
			int toRemove = banners.Count - numBanners;
			// The list is reversed so the most recently added children are destroyed first.
			banners.Reverse ();
			foreach (var banner in banners) {
				UnityEngine.Object.Destroy (banner);
				toRemove--;
				if (toRemove == 0) {
					break;
				}
			}
		}
		// Reload new sprite for set of banners after stack size change
		banners.Clear ();
		banners = this.getBanners ();

		float offset = 0.04f;
		// Banners are centred on the unit: with 3 banners the start is (1.5 + 0.5 - 3) * 0.04 =
		// -0.04, giving x positions of -0.04, 0 and 0.04.
		float centreOffset = ((numBanners / 2f) + .5f - numBanners) * offset;
		int count = 0;
		foreach (var banner in banners) {
			if (!banner.activeSelf) {
				continue;
			}
			// Earlier banners get a higher sorting order, so the first one, which carries the
			// troop sprite, draws on top.
			banner.GetComponent<SpriteRenderer> ().sortingOrder = numBanners - count + 3;
			float newX = (offset * count) + centreOffset;
			var vect = new Vector3 (newX, 0, 0);
			banner.GetComponent<Transform> ().localPosition = vect;
			count++;
		}

		string mainTroopType = unitInfo.getMainTroopType ().ToLower ();
		Sprite foreSprite = AssetManager.instance.getUnitSprite (mainTroopType, owner.colorName);
		banners [0].GetComponent<SpriteRenderer> ().sprite = foreSprite;
		// After the rebuild, a unit on a tile the current player cannot see is hidden again.
		if (getLocation ().GetComponent<TileBehaviour> ().isSightedByCurrentPlayer () == false) {
			hide ();
		}
	}

	/// <summary>
	/// Only direct children tagged Unit Banner are counted, and every other child is filtered out.
	/// </summary>
	List<GameObject> getBanners () {
		List<GameObject> banners = new List<GameObject> ();
		foreach (Transform child in GetComponent<Transform>()) {
			banners.Add (child.gameObject);
		}
		banners.RemoveAll (b => b.tag != "Unit Banner");
		return banners;
	}

	public void hide () {
		showHide (false);
	}

	public void show () {
		showHide (true);
	}

	/// <summary>
	/// Banner sprite renderers and the strength text are switched together, while the unit's own
	/// Renderer is left as it is.
	/// </summary>
	public void showHide (bool newState) {
		var banners = getBanners ();
		banners.ForEach (b => b.GetComponent<SpriteRenderer> ().enabled = newState);
		// Hide unit string too
		if (unitStrTxt != null) {
			unitStrTxt.GetComponent<MeshRenderer> ().enabled = newState;
		}
	}
}
