using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AIController {


    public const int minUnitSplitSize = 20; // The minimum size to split off for various requirements - so that we don't split off tiny amounts
    private const int maxMvTurns = 3;

    private enum MovePhase {
        Initial_Reinforce,
        Seek_Target,
        Final_Reinforce,
        Allocate_Remaining_Units,
        Complete
    }
    private enum TownDefReqType {
        MinDefend,
        MinReinforce,
        Max
    }
    int maxDefPercentage = 100;

    AIPlayer aiPlayer;
    Context context;
	int maxDefStrength;

	Dictionary<TownBehaviour,Dictionary<TownDefReqType,int>> townDefenceReqs = null; //map of the defence required by town per stage of operations
	List<TownBehaviour> ownedTownsByValue;
	Dictionary<TownBehaviour,int> ownedTownsScore; //score for each owned town
	Dictionary<MapItemBehaviour,double> targetScores;
	List<MapItemBehaviour> targetsToSeek;
	List<MapItemBehaviour> targetsAssigned;
	public List<UnitBehaviour> unitsToMove;
	bool allianceBrokenWithCurrentPlayer;

	private MovePhase currentMovePhase;
	private int targetPos;
	
	public AIController (AIPlayer aiPlayer) {
		this.aiPlayer = aiPlayer;
		context = Context.instance;
        
	}

    private void logDT(string logline)
    {
        Logging.Log("*** "+DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " - " + logline);
    }

    public void setAIAlliances() {
        // Easy AI - ally with all other AI players
        List<AIPlayer> aiPlayers = context.playerManager.getAIPlayers();
        aiPlayers.Where(p => p != aiPlayer).ToList().ForEach(p => {
            aiPlayer.addAlly(p);
        });
    }

	public void checkAlliances() {
		if (GameConf.instance.aiAlliance) { return; }
		
		bool anyPlayerHasAlliances = false;
		
		foreach (Player player in context.playerManager.players) {
			if (player.isAllyOf(aiPlayer) && !aiPlayer.isAllyOf(player)) {
				aiPlayer.addAlly(player);
				string playerRef = (player == context.playerManager.getCurrentPlayer()) ? "our" : player.name+"'s";
				context.uiManager.addMessage(aiPlayer.colouredName()+" accepted "+playerRef+" alliance request", MessageEntryType.Alliance);
			}
			if (aiPlayer.isAllyOf(player) && !player.isAllyOf(aiPlayer)) {
				aiPlayer.removeAlly(player);
				if (player == context.playerManager.getCurrentPlayer()) {
					allianceBrokenWithCurrentPlayer = true;
				}
			}
			if (player.allies.Count > 0) {
				anyPlayerHasAlliances = true;
			}
		}
		// Check if AI player should seek a new alliance
		if (anyPlayerHasAlliances && aiPlayer.allies.Count == 0) { // There is a selected player alliance and this AI doesn't have any alliances
			Player newAlly = context.playerManager.players.Find(p => p != aiPlayer && p.allies.Count == 0);
			// Do not attempt to ally with the player who broke the alliance
			if ((newAlly == context.playerManager.getCurrentPlayer()) && allianceBrokenWithCurrentPlayer)
			{
				return;
			}
			if (newAlly != null) {
				aiPlayer.addAlly(newAlly);
				context.uiManager.addMessage(aiPlayer.colouredName()+" sent an alliance request to "+newAlly.name, MessageEntryType.Alliance);
			}
		}
	}

	public void selectTactics() {

        logDT("Begin selectTactics()");
        PathFinder.resetCacheStats();
        Logging.ResetProfileData();


		townDefenceReqs = new Dictionary<TownBehaviour,Dictionary<TownDefReqType,int>>(); //map of the defence required by town per stage of operations
		unitsToMove = new List<UnitBehaviour>();
		ownedTownsByValue = context.townManager.getTownsForPlayer(aiPlayer).Select(t => t.GetComponent<TownBehaviour>()).ToList();
		ownedTownsScore = new Dictionary<TownBehaviour,int>();
		targetsAssigned = new List<MapItemBehaviour>();
		targetPos = 0;
		currentMovePhase = MovePhase.Initial_Reinforce;
		// ***
		// ***    Max def strength ***
		// ***
		maxDefPercentage = (int)(((float)aiPlayer.totalEnemyTroopStrength() / aiPlayer.totalTroopStrength())*100);
		if (maxDefPercentage < 40 ) {
			maxDefPercentage = 40;
		}
		if (maxDefPercentage > 100 ) {
			maxDefPercentage = 100;
		}

		// Cap on total troop strength the AI will commit to town defence this turn.
		maxDefStrength = (int)(aiPlayer.totalTroopStrength()*(maxDefPercentage/100f));
		Logging.Log("MaxDefStr: "+maxDefStrength+" ("+maxDefPercentage+"%)");
		
		
		resetUnitOrders();
        logDT("Calculating town def reqs");
        calculateRequiredTownDefence();
        logDT("Setting initial town def orders");
        // Minimum defence is set before towns are sorted, so the sort sees these DefendTown orders
        // when it counts current defence.
        foreach (TownBehaviour town in ownedTownsByValue) {
			setTownDefence(town, TownDefReqType.MinDefend);
		}

        logDT("Sorting owned towns by value");
        sortOwnedTownsByValue();

        logDT("Setting unit orders");
        findTargets();
        logDT("Done Select tactics");
	}
	
	void setTownDefence(TownBehaviour town, TownDefReqType defReqType) {

		int defReq = townDefenceReqs[town][defReqType];
		if (defReq <= 0) { return; }
		string townInfo = string.Empty;
		if (ownedTownsScore.ContainsKey(town)) {
			townInfo = " (value: "+ownedTownsScore[town]+")";
		}
		Logging.Log("Town "+town.getMapCoord()+townInfo+" has def reqs: "+defReq);
		
		// Get unit that is defending town
		List<GameObject> unitsInTown = town.getLocation().GetComponent<TileBehaviour>().getUnits(aiPlayer);
		List<UnitBehaviour> unitsInTownUB = new List<UnitBehaviour>(unitsInTown.Select(u => u.GetComponent<UnitBehaviour>()));
		//Only use units which haven't been given any orders yet
		unitsInTownUB.RemoveAll(u => u.aiState.currentOrder != UnitAIState.Order.DefendTown && u.aiState.currentOrder != UnitAIState.Order.None);
		unitsInTownUB.QuickSort((a,b) => a.unitInfo.totalUnitStr().CompareTo(b.unitInfo.totalUnitStr())); // Try and defend with smaller defensive units first
		List<UnitBehaviour> unitsDefendingTown = getUnitsWithOrder(UnitAIState.Order.DefendTown,town.gameObject);
		// A single existing defender becomes the merge target; with none, the first unit used
		// takes the DefendTown order.
		UnitBehaviour unitAtLocationToDefend = unitsDefendingTown.Count == 1 ? unitsDefendingTown[0] : null;
		//Add up total defence strength and remove the used units
		int defence = calculateDefenceInTown(town);
		// Calculate additional defence requirement
		int remainingDefenceRequired = defReq- defence;
		// Current and inbound defence may already meet the requirement; then no unit is committed.
		if (remainingDefenceRequired <= 0) { return; }

		// Add units to defence
		foreach (UnitBehaviour aiUnit in unitsInTownUB) {
			// If the only unit in the `town' is the one defending it, ignore it - defence already counted
			if (aiUnit == unitAtLocationToDefend) { continue; }
			// Split only when the excess would be at least minUnitSplitSize. Example: need 30,
			// unit 60, so 30 is split off and about 30 stays to defend.
			if (aiUnit.unitInfo.totalUnitStr() >= remainingDefenceRequired+minUnitSplitSize) {
				int splitSize = aiUnit.unitInfo.totalUnitStr() - remainingDefenceRequired;
				Logging.Log("Splitting defence unit "+aiUnit.unitInfo.name);
				doSplit(aiUnit,splitSize);
			}
			// Added after the split, so only the part left behind counts towards the defence.
			defence += aiUnit.unitInfo.totalUnitStr();
			// If unit is not the unit currently defending the town, manipulate what is to be defending the town
			if (unitAtLocationToDefend == null) {
				aiUnit.aiState.addOrder(UnitAIState.Order.DefendTown,town.gameObject);
				unitAtLocationToDefend = aiUnit;
			} else {
				// Further units are merged into the defender so the town keeps a single DefendTown
				// unit, which calculateDefenceInTown relies on.
				context.unitManager.mergeUnits(unitAtLocationToDefend.gameObject,aiUnit.gameObject);
			}
			Logging.Log("Unit added to defence. Troop str now in town: "+defence);
			
			remainingDefenceRequired = defReq - defence;
			if (remainingDefenceRequired <= 0) {
				break;
			}
		}
	}
	
	public UnitBehaviour getUnitToMove() {
		
		if (unitsToMove.Count > 0) {
			Logging.Log("Have "+unitsToMove.Count+" units in move queue");
			// Units are handed out in the order their orders were added, so a unit can be queued
			// more than once if it receives several orders.
			return unitsToMove.Shift(); //return unit from queue
		}
		
		if (currentMovePhase == MovePhase.Initial_Reinforce) {
			// The loop body always returns, so the while never repeats; each call handles one
			// town, then recurses to drain the queue or advance the phase.
			while (unitsToMove.Count == 0) {
				if (targetPos == 0) {
					logDT("Reinforcing towns (min)");
				}
				if (targetPos > ownedTownsByValue.Count-1) {
					targetPos = 0;
					currentMovePhase = MovePhase.Seek_Target;
					return getUnitToMove();
				}
				reinforceTowns(ownedTownsByValue[targetPos],TownDefReqType.MinReinforce);
				targetPos++;
				// Recursing after each town means a town that queued nothing moves straight on to
				// the next one instead of returning null to the caller.
				return getUnitToMove();
			}
		}
		if (currentMovePhase == MovePhase.Seek_Target) {
			while (unitsToMove.Count == 0) {
				if (targetPos == 0) {
					logDT("Setting units to seek targets");
				}
				List<UnitBehaviour> unitsList = context.unitManager.getUnitsForPlayer(aiPlayer);
				// Move on once all targets are done or no units have any moves left
				if (targetPos > targetScores.Count-1 || unitsList.Where(u => u.aiState.availableToMove()).Count() == 0) {
					targetPos = 0;
					currentMovePhase = MovePhase.Final_Reinforce;
					return getUnitToMove();
				}
				MapItemBehaviour mi = targetsToSeek[targetPos];
				setUnitsToSeekTarget(mi,targetScores[mi]);
				targetPos++;
                return getUnitToMove();
            }
        }
		// Unlike the earlier phases this one processes exactly one town per call, even if that
		// town queued no units.
		if (currentMovePhase == MovePhase.Final_Reinforce) {
			if (targetPos == 0) {
				logDT("Final set of town defence & reinforce (max)");
			}
			if (targetPos > ownedTownsByValue.Count-1) {
				targetPos = 0;
				currentMovePhase = MovePhase.Allocate_Remaining_Units;
				return getUnitToMove();
			}
			// Full defence set up
			setTownDefence(ownedTownsByValue[targetPos],TownDefReqType.Max);
            // Full reinforce set
            reinforceTowns(ownedTownsByValue[targetPos],TownDefReqType.Max,true);
            targetPos++;
            return getUnitToMove();
        }
		if (currentMovePhase == MovePhase.Allocate_Remaining_Units) {
			logDT("Allocating remaining units");
            allocateRemainingUnits();
            currentMovePhase = MovePhase.Complete;
			Logging.Log(getUnitsWithOrder(UnitAIState.Order.None).Count+" units unallocated");
            return getUnitToMove();
        }
        // Reached only in Complete; a null return tells the caller no units remain to move this
        // turn.
        Logging.Log(PathFinder.getCacheStats());
        Logging.LogProfileData("find path profile stats");
        return null;
    }
	
	void reinforceTowns(TownBehaviour town, TownDefReqType defReqType, bool includeAvailUnitsInDefCalc = false) {
		// With includeAvailUnitsInDefCalc, idle units in the town count too, so the Max pass does
		// not pull in outside units to cover strength already standing there.
		int townDef = calculateDefenceInTown(town, includeAvailUnitsInDefCalc);
		int townDefReq = townDefenceReqs[town][defReqType];
		Logging.Log("Considering town for reinforcements "+town.getMapCoord()+" (def required: "+townDefReq+"; got: "+townDef+")");

		if (townDef < townDefReq) {
			int defReqDiff = townDefReq - townDef;
			Logging.Log("Sending reinforcements to town "+town.getMapCoord()+" (str required: "+defReqDiff+")");
			List<UnitBehaviour> unitsAvailableNow = getAvailableUnitsNearTarget(town);
			// Remove units that are currently in the town
			unitsAvailableNow.RemoveAll(r => r.getTile() == town.getTile());
			foreach (UnitBehaviour unitAvailable in unitsAvailableNow) {
				// The order is given before any split, so the part that stays on ReinforceTown is
				// the remainder of the unit.
				addOrderToUnit(unitAvailable,UnitAIState.Order.ReinforceTown,town.gameObject);
				if (unitAvailable.unitInfo.totalUnitStr() >= defReqDiff+minUnitSplitSize) {
					int splitSize = unitAvailable.unitInfo.totalUnitStr() - defReqDiff;
					doSplit(unitAvailable,splitSize);
					Logging.Log("Split off "+defReqDiff+" strength from reinforcement");
				}
				townDef += unitAvailable.unitInfo.totalUnitStr();
				defReqDiff = townDefReq - townDef;
				Logging.Log("Sending reinforcement: "+unitAvailable.unitInfo.name+"; def strength now "+townDef+"; required: "+defReqDiff);
				if (defReqDiff <= 0) {
					break;
				}
			}
		}
	}
	
	void sortOwnedTownsByValue() {
		// Value of town is:
		//   points from pop size
		//   points from time held
		//   score based on more/less existing defence than required
		// 
		// Defence score from < 0 upwards - the higher the defenceScore the better

		foreach (TownBehaviour town in ownedTownsByValue) {
			
			// Example: population 12000 with heldFor 3 gives 12 + 30 = 42 before the defence term.
			int popScore = town.townInfo.population/1000;
			int heldScore = town.townInfo.heldFor*10;
			int townDefReq = townDefenceReqs[town][TownDefReqType.MinDefend];
			int currentTownDef = calculateDefenceInTown(town);

			int diff = townDefReq-currentTownDef;
			
			// Compute strength of units nearby
			List<UnitBehaviour> unitsNearby = getUnitsNearby(town,1);
			unitsNearby.RemoveAll(u => u.aiState.isAvailable() == false);
			int totalStrNearby = unitsNearby.Sum(u => u.unitInfo.totalUnitStr());
			// Negative when nearby idle strength cannot cover the missing defence; that shortfall
			// times 5 lowers the town's score.
			int diffNearby = totalStrNearby-diff;
			// Only a shortfall counts towards the score
			if (diffNearby > 0) {
				diffNearby = 0;
			}

			int defScore = diffNearby*5;
			int totalTownScore = popScore+heldScore+defScore;
			Logging.Log("Owned town "+town.getMapCoord()+" value: "+totalTownScore+" [popScore: "+popScore+"; heldScore: "+heldScore+"; defReq: "+diff+"; defNearby: "+totalStrNearby+"]");
			
			ownedTownsScore[town] = totalTownScore;
		}
		// Descending score, so the highest-valued towns get reinforced first in later phases.
		ownedTownsByValue.QuickSort((a,b) => {
			return ownedTownsScore[b].CompareTo(ownedTownsScore[a]);
		});
	}
	
	void findTargets() {
		
        logDT("Begin finding targets");

		List<GameObject> possibleTargets = context.unitManager.getEnemyUnits(aiPlayer).Select(u => u.gameObject).ToList();
		//Remove any units that are in towns
		possibleTargets.RemoveAll(u => u.GetComponent<UnitBehaviour>().getTown() != null);

		possibleTargets.AddRange(context.townManager.towns);
		
		targetScores = new Dictionary<MapItemBehaviour,double>();
		List<UnitBehaviour> unitList = context.unitManager.getUnitsForPlayer(aiPlayer);
        // Remove units that are not available
        unitList.RemoveAll(u => u.aiState.isAvailable() == false);
		
		logDT("Compile list of target scores");
		foreach (GameObject go in possibleTargets) {
			
			MapItemBehaviour mi = go.GetComponent<MapItemBehaviour>();
			bool isTown = go.GetComponent<TownBehaviour>() == null ? false : true;
			// Towns may draw units from up to 3 turns away and have a move budget of 30, units
			// from 1 turn and a budget of 10.
			int moveWeight = isTown ? maxMvTurns : 1;

			int maxMvBudget = UnitBehaviour.maxMove * moveWeight;
			
			if (mi.owner == null || aiPlayer.isEnemyOf(mi.owner)) {
                logDT("Getting units near target");
                List<UnitBehaviour> unitsNearby = getUnitsNearbyDistanceOnly(mi,moveWeight);
				if (unitsNearby.Count == 0) {
					Logging.Log("No units available to attack target "+mi.getMapCoord()+" - skipping");
					continue;
				}
                // Sort by closeness
                unitsNearby.QuickSort((a, b) =>
                                           a.getTile().distanceTo(mi.getTile()).CompareTo((b.getTile().distanceTo(mi.getTile())))
                );
                Path<Tile> path = unitsNearby[0].aiState.pathTo(mi.getTile());
                if (path == null) {
                    Logging.Log("Nearest unit has no path to target "+mi.getMapCoord()+" - skipping");
                    continue;
                }
                logDT("Calculating target defence");

				//Can't just add the defence in the town, as allies may also be setting attack on the unit
				UnitBehaviour defender = mi.getUnit();
				// Only the unit on the tile counts as defence, not allied units around it.
				int defStr = (defender == null) ? 0 : defender.unitInfo.totalUnitStr();
				
				List<UnitBehaviour> unitsAvailable = getAvailableUnitsNearTarget(mi);
				int attStr = unitsAvailable.Sum(u => u.unitInfo.totalUnitStr());

				float troopScore;
				if (defStr == 0 && attStr == 0) {
					troopScore = 0;
				} else if (defStr == 0 || willWipeOut(attStr,defStr)) {
					troopScore = 20;
				} else if (attStr > 0 && shouldAttack(attStr,defStr)) {
					troopScore = (float)attStr / defStr;
				} else { //should cut the losses on a target if can't take
					troopScore = -20;
				}

                logDT("Calculating target move cost");
                int moveCost = unitsNearby[0].aiState.moveCostTo(mi.getTile());

                if (moveCost > maxMvBudget) {
					Logging.Log(mi.getMapCoord()+" is too far away from any units to be used as a target, skipping");
					continue;
				}
				int neutralBonus = mi.owner == null ? 5 : 0;
				int townBonus = isTown ? 10 : 0;
				// Example: move cost 4, troopScore 20, neutral town: 100 - 12 + 20 + 5 + 10 = 123.
				double score = 100 - (moveCost * 3) + troopScore + neutralBonus + townBonus;
				targetScores.Add(mi,score);
				Logging.Log("Considering target at "+mi.getMapCoord()+" ("+ (isTown ? "town" : "unit")+") ; score: "+score+"[move cost: "+moveCost+"; defStr: "+defStr+
				                      "; attStr: "+attStr+"; troopScore: "+troopScore+"; neutralBonus: "+neutralBonus+"]");
                logDT("Done with target calculation");
            }
			
		}
		targetsToSeek = targetScores.Keys.ToList();
		targetsToSeek.QuickSort((a,b) => { return targetScores[b].CompareTo(targetScores[a]); });

	}
	
	void setUnitsToSeekTarget(MapItemBehaviour mapItem, double targetScore) {
        logDT("Finds units to seek targets");

        // A target is only worked on once per turn, even if it appears again.
        if (targetsAssigned.Contains(mapItem)) { return; }
		Logging.Log("Assigning units to target at "+mapItem.getMapCoord()+" (score: "+targetScore+")");
		bool isTown = mapItem.GetComponent<TownBehaviour>() == null ? false : true;
		int moveWeight = isTown ? maxMvTurns : 1;
		UnitBehaviour enemyUnit = mapItem.getUnit();
		
		List<UnitBehaviour> unitsNear = getAvailableUnitsNearTarget(mapItem,moveWeight);
		
		if (!isTown) {
			//Don't attack a unit unless nearby strength is at least 2.5 times its strength
			int defenceToAttack = unitsNear.Sum(u => u.unitInfo.totalUnitStr());
			// Example: enemy strength 40 needs at least 100 strength nearby before any attack.
			if ((int)(enemyUnit.unitInfo.totalUnitStr()*2.5) > defenceToAttack) {
				Logging.Log("Skipping unit target, as nearby strength not enough to defeat it");
				return;
			}
		}

		foreach (UnitBehaviour u in unitsNear) {
			Logging.Log(u.unitInfo.name+" this move cost: "+u.aiState.moveCostTo(mapItem.getTile())+" cur move remaining: "+u.movesRemaining());
		}

        if (unitsNear.Count == 0) {
            Logging.Log("No units available, skipping");
            return;
        }
		bool success;
		// Uses Unity's object truth test: a town without a unit is approached with
		// assignUnitsToSeek instead of being attacked.
		if (enemyUnit) {
			success = assignUnitsToAttack(unitsNear,mapItem,enemyUnit);
		} else {
			success = assignUnitsToSeek(unitsNear,mapItem);
		}
		
		if (success) {
			targetsAssigned.Add(mapItem);
		} else {
			Logging.Log("Wasn't able to find unit to assign");
		}
	}
	
	bool assignUnitsToAttack(List<UnitBehaviour> unitsAvailable, MapItemBehaviour mapItem, UnitBehaviour enemyUnit) {
		int enemyStr = enemyUnit.unitInfo.totalUnitStr();
	
		// Try for wipe out w/one unit
		UnitBehaviour wipeOutUnit = unitsAvailable.Find(unit => 
			 (unit.aiState.canReach(mapItem.getTile()) && willWipeOut(unit,enemyUnit))
		);
		if (wipeOutUnit != null) {
			checkSeekingUnitForSplit(wipeOutUnit,enemyStr);
			setUnitToSeek(wipeOutUnit,mapItem);
			wipeOutUnit.aiState.doneMovingThisTurn = true;
			return true;
		}
		
		// Try merge for attack
		if (mergeForAttack(unitsAvailable,mapItem,enemyUnit)) {
			return true;
		}

		int unitsAssigned = 0;
		int i = 0;
		bool assignComplete = false;
		while (!assignComplete) {
			if (i > unitsAvailable.Count-1) {
				break;
			}
			UnitBehaviour unit = unitsAvailable[i]; //sorted from closest to furthest
			i++;
			if (unit.aiState.currentTarget == mapItem.gameObject) { continue; } // Skip units that are already assigned to this target 
			if (!shouldAttack(unit.unitInfo.totalUnitStr(),enemyStr)) { continue; }
			checkSeekingUnitForSplit(unit,enemyStr);
			bool setTarget = setUnitToSeek(unit,mapItem);
			if (setTarget) {
				// Reduce the enemyStr to account for damage this unit will do
				int[] losses = Combat.calculateLosses(unit.unitInfo.totalUnitStr(), enemyStr, unit.unitInfo.totalUnitStr(), enemyStr);
				Logging.Log ("estimated losses for battle: "+losses[0]);
				enemyStr -= losses[0];
				Logging.Log("Est enemy strength now: "+enemyStr);
				unit.aiState.doneMovingThisTurn = true;
				// While more than 5 enemy strength is expected to remain, scanning restarts from
				// the closest unit; units already targeting this item are skipped.
				if (enemyStr > 5) { 
					// Restart at first unit
					i = 0;
				} else {
					assignComplete = true;
				}
			} else {
				assignComplete = true;
			}
			unitsAssigned++;
		}
		return unitsAssigned > 0 ? true : false;
	}

	bool assignUnitsToSeek(List<UnitBehaviour> unitsAvailable, MapItemBehaviour mapItem) {
        // Select the first (closest) unit to the target, find path to it and move along the path `moveAvailable' length
		UnitBehaviour unit = unitsAvailable.First();

        checkSeekingUnitForSplit(unit,0);
        bool set = setUnitToSeek(unit,mapItem);

        if (set) {
			// Recomputes the target town's requirement so a contested town keeps the seeking unit
			// there for the rest of the turn.
			calculateTownDefReq(mapItem.GetComponent<TownBehaviour>());
			if (townDefenceReqs[mapItem.GetComponent<TownBehaviour>()][TownDefReqType.MinReinforce] > 0) {
				unit.aiState.doneMovingThisTurn = true;
			}
		}
		// Always reports success, so the target is marked assigned even when no move was set.
		return true;
	}
	
	bool setUnitToSeek(UnitBehaviour unit, MapItemBehaviour target) {

		Path<Tile> path = context.gridManager.generatePathForPlayer(unit.getTile(),target.getTile(),aiPlayer);
		if (path == null) {
			throw new Exception("Attempt to set unit to seek target it has no path to");
		}
		
		bool canReach = unit.aiState.canReach(target.getTile());
		// Only the first tile of the truncated path is used, for the progress log line.
		List<Tile> movesAllowed = unit.getTile().truncatePathToMoveLength(path,unit.movesRemaining());
		if (movesAllowed.Count == 0) {
			return false;
		}
		Tile moveTo = movesAllowed[0];
		
		addOrderToUnit(unit,UnitAIState.Order.Attack,target.gameObject);
		string willReachMsg = string.Empty;
		// If unit doesn't have sufficient moves to reach target, don't move any more with this one
		if (!canReach) {
			unit.aiState.doneMovingThisTurn = true;
			GameObject go = context.gridManager.getTileFromMovementTile(moveTo);
			willReachMsg = " (will reach: "+go.GetComponent<TileBehaviour>().coord+")";
		}
		Logging.Log(unit.unitInfo.name+" set to seek "+target.getMapCoord()+willReachMsg);
		// Returns false when the target is out of reach this turn, even though the Attack order
		// was still given.
		return canReach;
	}
	
	void checkSeekingUnitForSplit(UnitBehaviour unit, int targetStrength) {
		// Split single unit if great enough to take both itself and things around it
		int defenceNeeded = 0;
		// Units seeking an undefended target keep 30 if they have at least 50; otherwise they keep
		// 3 times the target strength, with the rest split off for other tasks.
		if (targetStrength == 0 && unit.unitInfo.totalUnitStr() >= 50) {
			defenceNeeded = 30;
		} else if ((targetStrength*3)+minUnitSplitSize < unit.unitInfo.totalUnitStr()) {
			defenceNeeded = targetStrength*3;
		}
		
		if (defenceNeeded > minUnitSplitSize) {
			doSplit(unit,unit.unitInfo.totalUnitStr() - defenceNeeded);
			Logging.Log("Split off "+defenceNeeded+" strength from seeking unit");
		}

	}
	
	void allocateRemainingUnits() {
		foreach (UnitBehaviour unit in context.unitManager.getUnitsForPlayer(aiPlayer)) {
			if (!unit.aiState.availableToMove()) { continue; }
			int? closestTownDistance = null;
			GameObject targetTown = null;
			//Move unit based on closest town to unit (not towards a target town)
			List<GameObject> possibleTargets = new List<GameObject>(context.townManager.towns);
			// Only neutral and enemy towns remain as destinations.
			possibleTargets.RemoveAll(t => t.GetComponent<TownBehaviour>().owner != null && aiPlayer.isEnemyOf(t.GetComponent<TownBehaviour>().owner) == false);
			foreach (GameObject town in possibleTargets) {
				TownBehaviour tb = town.GetComponent<TownBehaviour>();
				int townDistance = unit.getTile().distanceTo(tb.getTile());
				// Prefer neutral towns
				if (tb.owner == null) {
					// The 5-tile bias lets a neutral town win over an enemy town up to 5 tiles
					// closer.
					townDistance -= 5;
				}
				if (closestTownDistance != null && townDistance >= closestTownDistance) {
					continue;
				}
				closestTownDistance = townDistance;
				targetTown = town;
			}
            if (targetTown == null) {
                Logging.Log("Couldn't find a town to move " + unit.unitInfo.name + " to");
                continue;
            }

			Path<Tile> path = context.gridManager.generatePathForPlayer(unit.getTile(),targetTown.GetComponent<TownBehaviour>().getTile(),aiPlayer);
			if (path == null) { continue; }
			List<Tile> pathList = path.GetAsList();
			if (pathList.Count <= 1) { continue; }
			// The first entry is the unit's own tile, so the move is a single step.
			Tile target = pathList[1];
		
			GameObject go = context.gridManager.getTileFromMovementTile(target);
			Logging.Log("Moving unallocated "+unit.unitInfo.name+" to "+go.GetComponent<TileBehaviour>().coord);
			addOrderToUnit(unit,UnitAIState.Order.MoveTo,go);

		}
	}
	
	int calculateDefenceInTown(TownBehaviour town, bool includeAvailUnitsInDefCalc = false) {
		
		//Get defenders in town
		List<UnitBehaviour> unitsInTown = town.getUnits();

		if (includeAvailUnitsInDefCalc) {
			//Include units that are available this round
			unitsInTown.RemoveAll(u => u.aiState.currentOrder != UnitAIState.Order.DefendTown && u.aiState.currentOrder != UnitAIState.Order.None);
		} else {
			// Outside the Max pass only units on DefendTown count, and setTownDefence keeps that
			// to at most one.
			unitsInTown.RemoveAll(u => u.aiState.currentOrder != UnitAIState.Order.DefendTown);
			//For now, can only countreinforcement or defensive units
			if (unitsInTown.Count > 1) {
				throw new Exception("Town at "+town.getMapCoord()+" had more than 1 unit defending");
			}
		}
		int defence = unitsInTown.Sum(u => u.unitInfo.totalUnitStr());

		//Check for any units inbound
		List<UnitBehaviour> unitsInbound = getUnitsWithOrder(UnitAIState.Order.ReinforceTown,town.gameObject);
		// Units on their way with ReinforceTown orders count as if already present.
		defence += unitsInbound.Sum(u => u.unitInfo.totalUnitStr());
		return defence;
	}
	
	void addOrderToUnit(UnitBehaviour unit, UnitAIState.Order order, GameObject target) {
		unit.aiState.addOrder(order,target);
		unitsToMove.Add(unit);
	}

    List<UnitBehaviour> getUnitsNearbyDistanceOnly(MapItemBehaviour mapItem, int turnsAway = 1, bool enemyUnits = false) {
        // Separating the getUnits into 2 functions because only one function needs the distance.
        // Changed this way because this function will run a lot more often than the other during the setUnit functions.

        return getUnitsNearby(mapItem,turnsAway,enemyUnits,true);
    }
    List<UnitBehaviour> getUnitsNearby(MapItemBehaviour mapItem, int turnsAway = 1, bool enemyUnits = false, bool distanceOnly = false) {
		//Return units closest to the target
		List<UnitBehaviour> returnUnits = new List<UnitBehaviour>();
		List<UnitBehaviour> unitList;
		if (enemyUnits == false) {
			unitList = context.unitManager.getUnitsForPlayer(aiPlayer);
		} else {
			unitList = context.unitManager.getUnitsNotOwnedByPlayer(aiPlayer);
			unitList.RemoveAll(u => aiPlayer.isEnemyOf(u.owner) == false);
		}
		foreach (UnitBehaviour unit in unitList) {
			// Units with no AI state are treated as having 10 moves and are routed with the plain
			// pathTo.
			int unitMoves = (unit.aiState == null) ? UnitBehaviour.maxMove : unit.movesRemaining();
			// Each extra turn allows 10 more move points. Example: 4 moves left and 3 turns gives
			// a cutoff of 24.
			int cutOffDist = unitMoves+(UnitBehaviour.maxMove*(turnsAway-1));
			Tile unitTile = unit.getTile();
			if (unitTile.distanceTo(mapItem.getTile()) > cutOffDist) { continue; }

            if (distanceOnly) {
                returnUnits.Add(unit);
            }
            else {
                Path<Tile> pathToTarget = unit.aiState == null ? unit.pathTo(mapItem.getTile(), null, true) : unit.aiState.pathTo(mapItem.getTile());
                if (pathToTarget == null) { continue; }
                int moveCostTo = Tile.moveCostOfPath(pathToTarget, null);
                if (moveCostTo <= cutOffDist) {
                    returnUnits.Add(unit);
                }

            }
		}
		return returnUnits;
	}
	
	List<UnitBehaviour> getAvailableUnitsNearTarget(MapItemBehaviour mapItem, int turnsAway = 1) {
		//Select only idle units
		List<UnitBehaviour> unitsNear = getUnitsNearby(mapItem,turnsAway);
        //Only use units which haven't been given any orders yet
        unitsNear.RemoveAll(u => u.aiState.isAvailable() == false);
        unitsNear.RemoveAll(u => u.aiState.doneMovingThisTurn);
        sortUnitsByClosestToTarget(mapItem.getTile(),unitsNear);
		return unitsNear;
	}
	
	void sortUnitsByClosestToTarget(Tile target, List<UnitBehaviour> units) {
		units.QuickSort((a,b) => {
			Path<Tile> pathA = a.aiState.pathTo(target);
			Path<Tile> pathB = b.aiState.pathTo(target);
			if (pathA == null && pathB == null) {
				return 0; //could be either? units are equivalent
			} else if (pathA == null) {
				// Units with no path sort first; later code can still pick them, for example as
				// the first unit in assignUnitsToSeek.
				return -1; // pathA goes first as pathB has a valid path to target and A doesn't
							// This puts all the units that don't have a path together at the top of the list, even if other units in the list have a path
			} else if (pathB == null) {
				return 1;
			}
			int aMoveCost = Tile.moveCostOfPath(pathA);
			int bMoveCost = Tile.moveCostOfPath(pathB);
			bool aCanReach = aMoveCost <= a.movesRemaining();
			bool bCanReach = bMoveCost <= b.movesRemaining();
			// Return whichever unit can reach the target first
			int result = bCanReach.CompareTo(aCanReach);
			if (result != 0)
				return result;
			// If both can reach target, return shortest path
			if (aCanReach && bCanReach) {
				return aMoveCost.CompareTo(bMoveCost);
			}
			int aMoveToSpare = a.movesRemaining()-aMoveCost;
			int bMoveToSpare = b.movesRemaining()-bMoveCost;
			// Otherwise for both units that can't reach target, return one that is closest to reaching it.
			return bMoveToSpare.CompareTo(aMoveToSpare);
		});
	}

	bool mergeForAttack(List<UnitBehaviour> unitsAvailable, MapItemBehaviour mapItem, UnitBehaviour enemyUnit) {
        // This function will weigh the distance of units from the town and merge them at the appropriate point for an attack.
        // Only considers units whose move cost to the target is less than their remaining moves, and needs more than 1 of them
        List<UnitBehaviour> unitsToConsider = unitsAvailable.FindAll(u => u.aiState.moveCostTo(mapItem.getTile()) < u.movesRemaining());
        if (unitsToConsider.Count <= 1) { return false; }
        logDT("Checking merge for attack for target: "+mapItem.getMapCoord()+"; unitsAvail: "+unitsToConsider.Count);

		int mergeSize = unitsToConsider.Sum(u => u.unitInfo.totalUnitStr());
		
		if (!shouldAttack(mergeSize,enemyUnit.unitInfo.totalUnitStr())) { return false; } //merged stack won't attack - give up
		
		Logging.Log("Attempting merge of units for attack, total str: "+mergeSize);
		//Choose the tile for the merge point
		Tile mergePoint = null;
		List<UnitBehaviour> unitList = null;

        logDT("Finding units with overlapping moves allowed");
        // Every subset is tested, so the work grows as 2^n in the number of candidates.
        List<List<UnitBehaviour>> unitCombos = unitsToConsider.GetAllCombos<UnitBehaviour>();
        unitCombos.RemoveAll(c => c.Count <= 1); //need 2 for a merge
        unitCombos.RemoveAll(c => shouldAttack(c.Sum(u => u.unitInfo.totalUnitStr()),enemyUnit.unitInfo.totalUnitStr()) == false); //need combined move to overcome the target
        // Strongest combinations are tried first; the first with a valid merge point wins.
        unitCombos.QuickSort((a,b) => {
            int bStr = b.Sum(u => u.unitInfo.totalUnitStr());
            return bStr.CompareTo(a.Sum(u => u.unitInfo.totalUnitStr()));
        });
        Logging.Log("Combos to test: " + unitCombos.Count);
        int index = 0;
        while (index < unitCombos.Count) {
            List<UnitBehaviour> attackers = unitCombos[index];
            index++;
            Logging.Log("Checking combo with " + attackers.Count + " units");
            List<Tile> allowedMoves = new List<Tile>();
            // Generate tiles that all units can reach
            foreach (UnitBehaviour unit in attackers) {
                // An empty list from an earlier unit is replaced by the next unit's moves instead
                // of giving an empty intersection.
                if (allowedMoves.Count == 0) {
                    allowedMoves = unit.aiState.getMovesAllowed();
                }
                else {
                    allowedMoves = allowedMoves.Intersect(unit.aiState.getMovesAllowed()).ToList();
                }
            }

            if (allowedMoves.Count > 0) {
                int? fastestMergeAndAttack = null;
                Tile chosenMergePoint = null;
                foreach (Tile commonTile in allowedMoves) {
                    // Don't merge on the target
                    if (commonTile == mapItem.getTile()) { continue; }
                    GameObject go = context.gridManager.getTileFromMovementTile(commonTile);
                    TileBehaviour tb = go.GetComponent<TileBehaviour>();
                    //Don't meet on town or unit squares (as this won't work when there are enemys around)
                    if (tb.getTown() || tb.getEnemy(aiPlayer)) { continue; }
                    //Get the path back to the target
                    Path<Tile> movesAvailToMergePoint = context.gridManager.generatePathForPlayer(commonTile, mapItem.getTile(), aiPlayer, true);
                    if (movesAvailToMergePoint == null) { continue; }
                    int moveCostToTown = Tile.moveCostOfPath(movesAvailToMergePoint, null);
                    // Score based on whether the total move is less that all the other tiles
                    int maxMoveToMergeAndAttack = attackers.Max(u => u.aiState.moveCostTo(commonTile));
                    int mergeAndAttackFastest = moveCostToTown + maxMoveToMergeAndAttack;

                    //Check that it's possible for every unit to move there and on to the target
                    if (attackers.Find(u => u.movesRemaining() < moveCostToTown + u.aiState.moveCostTo(commonTile)) != null) { continue; }
                    if (fastestMergeAndAttack == null || mergeAndAttackFastest < fastestMergeAndAttack) {
                        fastestMergeAndAttack = mergeAndAttackFastest;
                        chosenMergePoint = commonTile;
                    }
                }
                if (chosenMergePoint != null) {
                    //At the completion of the loop, should have the lowest scoring point in commonMovingTiles
                    unitList = attackers;
                    mergePoint = chosenMergePoint;
                    break;
                }
            }
        }

        if (mergePoint == null) {
            logDT("No merge point found");
			return false; //Couldn't find a merge point
		}
        logDT("Found merge point");

		GameObject mergeTile = context.gridManager.getTileFromMovementTile(mergePoint);
		Logging.Log("Found point for merge: "+mergeTile.GetComponent<TileBehaviour>().coord+" for "+unitList.Count+" units");
		//Set orders for all units to get to the merge tile
		foreach (UnitBehaviour merge in unitList) {
			addOrderToUnit(merge,UnitAIState.Order.Merge,mergeTile);
			merge.aiState.doneMovingThisTurn = true;
		}
		// Only the last unit also gets an Attack order, appended after its Merge order.
		setUnitToSeek(unitList.Last(),mapItem);
		logDT("Done with merge for attack");
		return true;
	}


	void resetUnitOrders() {
		foreach (UnitBehaviour unit in context.unitManager.getUnitsForPlayer(aiPlayer)) {
			unit.aiState.clearOrders();
		}
	}
	
	void doSplit(UnitBehaviour unit, int splitSize) {
		// don't allow small splits
		if (splitSize < minUnitSplitSize) {
			splitSize = minUnitSplitSize;
		}
		// don't split such that a small portion remains behind
		if (unit.unitInfo.totalUnitStr()-splitSize < minUnitSplitSize) {
			// Example: unit 35 with split 30 becomes split 15, which leaves 20 behind; this clamp
			// can push the split below minUnitSplitSize.
			splitSize = unit.unitInfo.totalUnitStr()-minUnitSplitSize;
		}
		Logging.Log("Split size: "+splitSize);
		context.unitManager.splitUnit(unit,splitSize);
	}
	
	void calculateRequiredTownDefence() {

		int totalMaxDefence = 0;
		//Format: town,mindef,maxdef
        foreach (TownBehaviour town in ownedTownsByValue) {
			calculateTownDefReq(town);
			totalMaxDefence += townDefenceReqs[town][TownDefReqType.Max];
        }
		//Adjust downwards if aiPlayer's defence is over maximum
		Logging.Log("Total (min) def required: "+totalMaxDefence+"; allowed: "+maxDefStrength);
		// Scales all requirements evenly. Example: total 500 against allowed 300 gives factor 0.6,
		// so a town needing 100 now needs 60.
		if (maxDefPercentage < 100 && totalMaxDefence > maxDefStrength) {
			float adjFactor = maxDefStrength/(float)totalMaxDefence;
			Logging.Log("Reducing def reqs by: "+adjFactor);
			foreach (TownBehaviour town in ownedTownsByValue) {
				if (townDefenceReqs[town][TownDefReqType.MinDefend] <= 0) { continue; }
				townDefenceReqs[town][TownDefReqType.MinDefend] = (int)(townDefenceReqs[town][TownDefReqType.MinDefend]*adjFactor);
				// Keeps MinReinforce no higher than MinDefend after scaling.
				if (townDefenceReqs[town][TownDefReqType.MinDefend] < townDefenceReqs[town][TownDefReqType.MinReinforce]) {
					townDefenceReqs[town][TownDefReqType.MinReinforce] = townDefenceReqs[town][TownDefReqType.MinDefend];
				}
				townDefenceReqs[town][TownDefReqType.Max] = (int)(townDefenceReqs[town][TownDefReqType.Max]*adjFactor);
			}
		}
	}
	
	void calculateTownDefReq(TownBehaviour town) {
        
		List<UnitBehaviour> enemyUnitsNearby = getUnitsNearby(town,1,true);
		Dictionary<Player,int> enemyStrength = new Dictionary<Player,int>();
		foreach (Player player in context.playerManager.players) {
			enemyStrength[player] = enemyUnitsNearby.Where(u => u.owner == player).Sum(u => u.unitInfo.totalUnitStr());
		}
		// Uses the single strongest enemy player nearby, not the sum of all of them. Example: 80
		// gives MinDefend 60, MinReinforce 32, Max 80.
		int maxEnemyStr = enemyStrength.OrderByDescending(s => s.Value).First().Value;
		Logging.Log("Nearby enemy strength: "+maxEnemyStr);
		
		//Set the min defence to three quarters of the max defence
		townDefenceReqs[town] = new Dictionary<TownDefReqType,int>();
		int minDef = (int)(maxEnemyStr*0.75);
		int minDefForTownReinforce = (int)(maxEnemyStr*0.4);
		townDefenceReqs[town][TownDefReqType.MinDefend] = minDef;
		townDefenceReqs[town][TownDefReqType.MinReinforce] = minDefForTownReinforce;
		townDefenceReqs[town][TownDefReqType.Max] = maxEnemyStr;
	}
	
	List<UnitBehaviour> getUnitsWithOrder(UnitAIState.Order order, GameObject target = null) {
		List<UnitBehaviour> unitsWithOrder = new List<UnitBehaviour>();
		foreach (UnitBehaviour unit in context.unitManager.getUnitsForPlayer(aiPlayer)) {
			if (unit.aiState.currentOrder != order) { continue; }
			if (target != null && unit.aiState.currentTarget != target) { continue; }
			unitsWithOrder.Add(unit);
		}
		return unitsWithOrder;
	}

	bool shouldAttack(UnitBehaviour aiUnit, UnitBehaviour enemyUnit) {
		if (enemyUnit == null) { return true; }
		return shouldAttack(aiUnit.unitInfo.totalUnitStr(),enemyUnit.unitInfo.totalUnitStr());
	}

	bool shouldAttack(int aiStrength, int enemyStrength) {
		// Attacks when up to minUnitSplitSize weaker. Example: 30 against 45 is allowed, 30
		// against 50 is not.
		if (aiStrength+minUnitSplitSize > enemyStrength) {
			return true;
		}
		return false;
	}
	
	bool willWipeOut(UnitBehaviour aiUnit, UnitBehaviour enemyUnit) {
		return willWipeOut(aiUnit.unitInfo.totalUnitStr(),enemyUnit.unitInfo.totalUnitStr());
	}
	bool willWipeOut(int ourUnitStr, int enemyUnitStr) {
		// AIWeak, needs to be pretty sure such that similar forces don't end up with unproductive attacks where a weak unit could take a town
		return (ourUnitStr > (enemyUnitStr * 3.2));
	}
}
