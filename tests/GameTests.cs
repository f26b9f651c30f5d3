/*
 * Drives the game end to end with Play's text commands (click, set, key, drag, scroll, hover,
 * wait, show), then checks the shown text with Play.seen and the game objects reached through
 * Context.instance. Every test begins with start, which reseeds UnityEngine.Random before
 * Play.start, and then carries on in the same session with Play.run. The newGame script runs a
 * whole new game. The fourPlayers script stops before StartGameBtn so tests can set toggles first.
 * Some tests change game state directly between commands (moves, troop numbers, held turns, forced
 * rolls in RNG.fakeRng) to reach a case without playing up to it.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests
{
    /// <summary>
    /// Ends with a newline so callers can append further commands, as in newGame + "show".
    /// </summary>
    const string newGame = "click NewGameBtn\nclick StartGameBtn\n";
    /// <summary>
    /// Selects index 2 of AIPlayersDropdown but leaves out StartGameBtn, so each caller adds its
    /// own settings and then clicks start itself; the alliance tests then address players 3 and 4.
    /// </summary>
    const string fourPlayers = "click NewGameBtn\nset AIPlayersDropdown 2\n";

    static string start(string commands)
    {
        // The same seed before every game keeps the map and the random outcomes the same from run
        // to run, which the assertions on exact players, messages and turns depend on.
        UnityEngine.Random.InitState(7);
        return Play.start(commands);
    }

    static Player player(int number) => Context.instance.playerManager.getPlayerByNumber(number);

    /// <summary>
    /// Repeats a command n times, each followed by a newline; times("scroll 1", 3) gives "scroll
    /// 1\nscroll 1\nscroll 1\n", so a following "show" still starts on its own line.
    /// </summary>
    static string times(string command, int n) => string.Concat(Enumerable.Repeat(command + "\n", n));

    /// <summary>
    /// Reads the numbers after the last "camera: " in the shown text, split on single spaces and
    /// parsed with the invariant culture so a decimal point parses in any locale; "camera: 1.5 -2
    /// 10" gives [1.5, -2, 10]. The third value is the one the zoom assertions check.
    /// </summary>
    static float[] camera(string shown) =>
        shown.Substring(shown.LastIndexOf("camera: ") + 8).Split(' ').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();

    // End Turn recruits, restores moves, removes merged units, tells and scores the turn; held towns move to Archers, then Cavalry.
    [Fact]
    public void newTurn()
    {
        // The quick split leaves player 1 with two units, and End Turn is expected to merge them
        // again.
        start(newGame + "click SelNextUnitBtn\nclick QuickSplitBtn");
        var units = Context.instance.unitManager.getUnitsForPlayer(player(1));
        // Zeroing the moves of the first unit lets the later "UnitInfoMovesTxt: 10" show that End
        // Turn restored them.
        units[0].setMovesRemaining(0);
        var shown = Play.run("click EndTurnBtn\nclick SelNextUnitBtn\nshow");
        // The implicit bool of a destroyed Object is false, so this checks that the split-off unit
        // was removed.
        Assert.False(units[1]);
        Assert.True(player(1).totalTroopStrength() > 50);
        Play.seen(shown, "UnitInfoMovesTxt: 10", "MessageTxt: Turn <b>2</b> begins", "NewTurnAudioSource", "P1TroopsTxt: " + player(1).totalTroopStrength());
        var town = player(1).startTown.townInfo;
        // Each pair is a troop type and the held count used for it. For eight turns, heldFor is
        // reset to one below that count before every End Turn, and the town must not switch. After
        // that the count runs freely. Cavalry is checked after Archers, so the second round starts
        // from a town that already recruits Archers.
        foreach (var (type, heldFor) in new[] { ("Archers", 5), ("Cavalry", 10) })
        {
            for (int turn = 0; turn < 8; turn++)
            {
                town.heldFor = heldFor - 1;
                Play.run("click EndTurnBtn");
                Assert.NotEqual(type, town.recruiting);
            }
            // At most 30 turns, so a town that never switches fails the assertion below instead of
            // looping forever; shown keeps the last turn's output for the message check.
            for (int turn = 0; turn < 30 && town.recruiting != type; turn++)
            {
                shown = Play.run("click EndTurnBtn\nshow");
            }
            Assert.Equal(type, town.recruiting);
            Play.seen(shown, "MessageTxt: " + town.name + " is now recruiting " + type);
        }
    }

    // The alliance panel requests, cancels and accepts; AI players accept, break and ask; the AI-alliance option allies the AI players.
    [Fact]
    public void alliances()
    {
        start(fourPlayers + "click StartGameBtn");
        // Requesting an alliance with player 3 turns the button into a cancel.
        Play.seen(Play.run("click AlliancesBtn\nclick P3AllianceBtn\nshow"), "P3AllianceTxt: Alliance Request Sent", "P3AllianceBtnTxt: Cancel Request");
        // A second click withdraws the request.
        Play.seen(Play.run("click P3AllianceBtn\nshow"), "P3AllianceTxt: No Alliance", "P3AllianceBtnTxt: Request Alliance");
        // The request is sent again, and during the next End Turn the AI player 3 accepts it.
        Play.seen(Play.run("click P3AllianceBtn\nclick CloseAllianceBtn\nclick EndTurnBtn\nclick AlliancesBtn\nshow"),
             player(3).colouredName() + " accepted our alliance request", "P3AllianceTxt: Alliance Agreed", "P3AllianceBtnTxt: Cancel Alliance");
        // Cancelling the agreed alliance leaves player 3 shown as asking again, with the button
        // offering to accept.
        Play.seen(Play.run("click P3AllianceBtn\nshow"), "P3AllianceTxt: Requests Alliance", "P3AllianceBtnTxt: Accept Request");
        // Left unanswered, that request from player 3 is gone after the next turn, while player 4
        // now asks player 1 for an alliance.
        Play.seen(Play.run("click CloseAllianceBtn\nclick EndTurnBtn\nclick AlliancesBtn\nshow"), "P3AllianceTxt: No Alliance",
             player(4).colouredName() + " sent an alliance request to " + player(1).name, "P4AllianceTxt: Requests Alliance", "P4AllianceBtnTxt: Accept Request");
        Play.seen(Play.run("click P4AllianceBtn\nshow"), "P4AllianceTxt: Alliance Agreed");

        // A fresh game in which only the AI-alliance toggle differs.
        start(fourPlayers + "set AIAlliesToggle on\nclick StartGameBtn");
        var ai = Context.instance.playerManager.getAIPlayers();
        // Assert.Equal on sequences compares them in order, so each AI player's allies must be all
        // the other AI players in the order getAIPlayers gives.
        Assert.All(ai, p => Assert.Equal(ai.Where(o => o != p), p.allies));
    }

    // Each message shows its text with the icon of its type.
    [Fact]
    public void messagesShowTheirTypesIcon()
    {
        // The map is revealed, fog is off, and a request goes to player 2, so an alliance message
        // can appear early alongside the battle and capture messages.
        start(fourPlayers + "set MapRevealedToggle on\nset FogOfWarToggle off\nclick StartGameBtn\nclick AlliancesBtn\nclick P2AllianceBtn\nclick CloseAllianceBtn");
        // Pairs of a text fragment and the icon sprite it calls for; First takes the first
        // fragment found, so the empty fragment, which every text contains, must stay last as the
        // Notify fallback.
        var kinds = new[] { ("alliance", "Alliance"), ("captured", "TownCapture"), (" troops", "Battle"), ("", "Notify") };
        // Cast is lazy and Transform's enumerator copies the children on each pass, so every later
        // use sees the messages added since.
        var entries = GameObject.Find("MessagePanelContents").transform.Cast<Transform>();
        Func<Transform, string> icon = entry => entry.GetComponentInChildren<Image>().sprite.name;
        // Ends turns, at most 40 of them, until all four icons have appeared among the entries.
        for (int turn = 0; turn < 40 && entries.Select(icon).Distinct().Count() < kinds.Length; turn++)
        {
            Play.run("click EndTurnBtn");
        }
        var shown = Play.run("show");
        foreach (Transform entry in entries)
        {
            var text = entry.GetComponentInChildren<Text>().text;
            Play.seen(shown, "MessageTxt: " + text);
            // A text that contains both "captured" and " troops" expects TownCapture, because that
            // pair comes first.
            Assert.Equal(kinds.First(kind => text.Contains(kind.Item1)).Item2, icon(entry));
        }
        Assert.Equal(kinds.Length, entries.Select(icon).Distinct().Count());
    }

    // A right drag pans within the map's corners, wheel and keypad zoom stay within 2 to 10, the next unit is centred.
    [Fact]
    public void cameraPansZoomsAndCentres()
    {
        var first = camera(start(newGame + "show"));
        var corners = Context.instance.gridManager.getMapCorners();
        // Sixty drags of -4 -4 should carry the camera past its start in x and y but stop at the
        // bottom-right x and top-left y of the map; the drags back should stop at the opposite
        // corners.
        var far = camera(Play.run(times("drag -4 -4", 60) + "show"));
        Assert.True(far[0] <= corners["bottom right"].x && far[0] > first[0] && far[1] <= corners["top left"].y && far[1] > first[1]);
        var near = camera(Play.run(times("drag 4 4", 60) + "show"));
        Assert.True(near[0] >= corners["top left"].x && near[0] < first[0] && near[1] >= corners["bottom right"].y && near[1] < first[1]);
        // Twenty wheel steps, and below fifty key presses, are enough to reach each limit, so the
        // exact values 2 and 10 show clamping rather than a lucky count.
        Assert.Equal(2, camera(Play.run(times("scroll 1", 20) + "show"))[2]);
        Assert.Equal(10, camera(Play.run(times("scroll -1", 20) + "show"))[2]);
        Assert.Equal(2, camera(Play.run(times("key KeypadPlus", 50) + "show"))[2]);
        Assert.Equal(10, camera(Play.run(times("key KeypadMinus", 50) + "show"))[2]);
        // Only x and y are compared, since the zoom was changed above; selecting the next unit
        // must bring the camera back to where it began.
        Assert.Equal(first.Take(2), camera(Play.run("click SelNextUnitBtn\nshow")).Take(2));
    }

    // A hot key clicks its button unless a modal is shown, and its label highlights the key.
    [Fact]
    public void hotKey()
    {
        // With Help open, the q key must not split the unit, though the button label still shows Q
        // in bold.
        var shown = start(newGame + "click SelNextUnitBtn\nclick HelpBtn\nkey q\nshow");
        Play.seen(shown, "QuickSplitBtnTxt: <b>Q</b>uick Split");
        Assert.Single(Context.instance.unitManager.getUnitsForPlayer(player(1)));
        // Once Help is closed, the same key splits the unit into two.
        Play.run("click HelpCloseBtn\nkey q");
        Assert.Equal(2, Context.instance.unitManager.getUnitsForPlayer(player(1)).Count);
    }

    // Combat empties only the side with more losses, even when the tie-break's loss falls on the other.
    [Fact]
    public void combatKeepsATroopOnTheSideWithFewerLosses()
    {
        start(newGame);
        var (attacker, defender) = (Context.instance.unitManager.getUnitsForPlayer(player(1))[0], Context.instance.unitManager.getUnitsForPlayer(player(2))[0]);
        attacker.unitInfo.unitNumbers = new() { { "Infantry", 1 } };
        defender.unitInfo.unitNumbers = new() { { "Infantry", 3 } };
        // Forced rolls make the result fixed; they are reset before the assertions so that a
        // failed assertion does not leave them set.
        RNG.fakeRng = new[] { 10, 8, 2 };
        var result = Combat.execute(attacker, defender);
        RNG.resetFakeRng();
        // Comparing one tuple shows all four values on failure: the attacker keeps its 1, the
        // defender falls from 3 to 1, and the defender loses without being destroyed.
        Assert.Equal((1, 1, defender, false), (attacker.unitInfo.totalUnitStr(), defender.unitInfo.totalUnitStr(), result.loser, result.loserDestroyed));
        // Losses reach every troop type, also when a dearer type's share rounds to none.
        attacker.unitInfo.unitNumbers = new() { { "Infantry", 10 }, { "Cavalry", 10 } };
        // Two losses spread over two troop types; a total of 39 shows that both types lost troops.
        attacker.applyLosses(2);
        Assert.Equal(39, attacker.unitInfo.totalUnitStr());
    }

    // An AI town whose defender already meets its need takes no other unit into its defence.
    [Fact]
    public void aiDefenceTakesNoUnitWhenTheTownIsHeld()
    {
        start(newGame);
        var units = Context.instance.unitManager;
        var town = player(2).startTown;
        var kept = units.getUnitsForPlayer(player(2))[0];
        // Adds a 30-infantry defender at player 2's start town; with its moves and those of the
        // first unit at zero, neither can move off during player 2's turn.
        var defender = units.createNewUnitWithNumbers(town.getLocation(), player(2), new() { { "Infantry", 30 } }).GetComponent<UnitBehaviour>();
        kept.setMovesRemaining(0);
        defender.setMovesRemaining(0);
        var near = town.getTile().Neighbours.First();
        // A player 1 unit of 20 infantry on a tile next to the town threatens it.
        units.createNewUnitWithNumbers(Context.instance.gridManager.getTileFromMovementTile(near), player(1), new() { { "Infantry", 20 } });
        Play.run("click EndTurnBtn");
        // The first unit still existing shows that it was not taken into the defence.
        Assert.True(kept);
    }

    // The selection ring shows each of its sprites in turn.
    [Fact]
    public void selectionRingCycles()
    {
        start(newGame + "click SelNextUnitBtn");
        var ring = GameObject.Find("Selection").GetComponent<SpriteRenderer>();
        // Four waits of 49, reading the ring's sprite after each; four distinct names means it
        // went through its sprites.
        var sprites = Enumerable.Range(0, 4).Select(i => { Play.run("wait 49"); return ring.sprite.name; }).ToList();
        Assert.True(ring.enabled);
        Assert.Equal(4, sprites.Distinct().Count());
    }

    // A marching unit turns to face its way, and facingRight follows its sprite.
    [Fact]
    public void unitFacesItsMarch()
    {
        start(newGame + "click SelNextUnitBtn");
        var unit = Context.instance.unitManager.unitToMove;
        var home = unit.getTile();
        // A tile one step away whose world x differs from home, so the move there and the move
        // back face opposite ways.
        var away = unit.getMovesAllowed().First(t => t.distanceTo(home) == 1 && t.getWorldCoord().x != home.getWorldCoord().x);
        foreach (var dest in new[] { away, home })
        {
            // Expected facing is computed before the move, from the destination's x against the
            // unit's current x.
            bool right = dest.getWorldCoord().x > unit.transform.position.x;
            var name = Context.instance.gridManager.getTileFromMovementTile(dest).name;
            // Clicks the unit's tile, hovers over the destination and clicks it, as a player
            // would.
            Play.run("click " + unit.getLocation().name + "\nhover " + name + "\nclick " + name);
            Assert.Equal(dest, unit.getTile());
            Assert.Equal(right, unit.unitInfo.facingRight);
            Assert.Equal(right, unit.transform.localScale.x > 0);
        }
    }
}
