/*
 * Represents a town on the map, with its owner, the unit type it recruits and a sprite picked from
 * its population and owner colour. A unit calls tryToClaim to capture it, which swaps the owner,
 * resets recruitment and the held-for count, updates scores, checks for game end and posts a
 * message if the current player sees the tile. Under fog of war the sprite only changes while the
 * current player sights the tile, and TileBehaviour.setSighted calls setSprite when the tile is
 * newly sighted.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class TownBehaviour : MapItemBehaviour {

    public TownInfo townInfo;
    public int townSize;

    void Awake() {
        this.townInfo.recruiting = "Infantry";
    }

    /// <summary>
    /// The owner's start town sees 5; any other town, owned or not, sees 3.
    /// </summary>
    protected override int sightRange() {
        if (this.owner != null && this.owner.startTown == this) {
            Debug.Log("start town is special");
            return 5;
        }
        return 3;
    }

    public void selectUnitTypeToRecruit(string toRecruit) {
        this.townInfo.recruiting = toRecruit;
    }

    public void setOwner(Player player) {
        this.owner = player;
        if (player != null) {
            this.townInfo.ownerNum = player.number;
        }
        if (this.owner != null) {
            // A capture on a tile the current player can't sight keeps the old sprite, so hidden
            // ownership changes aren't leaked.
            if (!GameConf.instance.fogOfWar || getLocation().GetComponent<TileBehaviour>().isSightedByCurrentPlayer()) {
                this.setSprite();
            }
        }
    }
    public void setSprite() {
        // Size steps up every 25,000 people: 0 to 24,999 gives 1, and 60,000 gives floor(2.4) + 1
        // = 3.
        this.townSize = (int) System.Math.Floor(this.townInfo.population / 25000d) + 1;
        string playerColour = "empty";
        if (this.owner != null) {
            playerColour = this.owner.colorName;
        }

        Sprite sprite = AssetManager.instance.getTownSprite(this.townSize, playerColour);

        this.GetComponent<SpriteRenderer>().sprite = sprite;
    }

    public void doRecruitment(int chance) {
        if (this.owner == null) {
            return;
        }
        // Unity's integer Random.Range excludes its maximum, so the roll is 1 to 99: a chance of
        // 50 succeeds 50 times in 99, and 99 or more always succeeds.
        if (Random.Range(1, 100) <= chance) {
            // Recruit the selected unit type
            GameObject newUnit = context.unitManager.newUnit(
                this.location,
                this.owner,
                this.townInfo.recruiting
            );

            Logging.Log("Recruiting: " + this.townInfo.recruiting + " for " + this.owner + " strength " + newUnit.GetComponent<UnitBehaviour>().unitInfo.totalUnitStr());
        }
    }

    public void setLocation(GameObject newLoc) {
        var obj = this.gameObject;
        obj.transform.position = newLoc.GetComponent<TileBehaviour>().tile.getWorldCoord();
        // Parenting to the tile is what lets TileBehaviour's child scans, such as getTown, find
        // this town.
        obj.GetComponent<Transform>().parent = newLoc.transform;
        this.location = newLoc;
    }

    public bool tryToClaim(GameObject unit) {
        Player unitPlayer = unit.GetComponent<UnitBehaviour>().owner;
        // Re-entering one's own town claims nothing and returns false.
        if (this.owner != unitPlayer) {
            this.setOwner(unitPlayer);
            this.townInfo.recruiting = "Infantry";
            // How long has this town been held for
            this.townInfo.heldFor = 0;
            // Update scores
            context.uiManager.updateScores();
            // Check for end of game - did we hold all the towns?
            this.context.unitManager.checkForEndOfGame();

            // Add message about town capture
            bool overallCurrentlySighted = this.getLocation().GetComponent<TileBehaviour>().isSightedByCurrentPlayer();
            if (overallCurrentlySighted) {
                context.uiManager.addMessage(owner.colouredName() + " has captured the town of " + this.townInfo.name, MessageEntryType.TownCapture);
            }

            if (unitPlayer == context.playerManager.getCurrentPlayer()) {
                SoundManager.instance.playSound("TownCapture");
            }

            this.revealSectors(null);
            return true;
        }
        return false;
    }

    public List<UnitBehaviour> getUnits() {
        // A null owner makes the tile return units of every player.
        List<GameObject> unitObjs = getLocation().GetComponent<TileBehaviour>().getUnits(null);
        return unitObjs.Select(u => u.GetComponent<UnitBehaviour>()).ToList();
    }

}
