/*
 * Drives the main menu, the new-game panel, the end-of-game buttons and the in-game menus with
 * typed commands through Play, then checks the printed "show" output and engine state such as
 * GameConf, Context, TurnManager and EngineLoop. The constructor and Dispose both clear the stored
 * playerprefs file and reset the engine loop, so menu choices from one test never reach the next.
 * play runs several command batches in one program and returns each batch's output separately.
 * seen checks that one string is absent from an output and that several others are present.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : IDisposable
{
    public MenuTests()
    {
        // Play.init is empty; calling it runs Play's static constructor, which sets the temporary
        // data path and registers scene setup before any file path is used.
        Play.init();
        Dispose();
    }

    // Each test starts, and leaves the next one, with no menu choices kept.
    public void Dispose()
    {
        File.Delete(Path.Combine(Application.persistentDataPath, "playerprefs.json"));
        EngineLoop.Reset();
    }

    /// <summary>
    /// Only the first batch goes through Play.start, which resets and reloads the main menu; the
    /// later batches continue in the same scene, so s[i] holds only batch i's output. ToArray runs
    /// the batches in order.
    /// </summary>
    static string[] play(params string[] steps) => steps.Select((step, i) => i == 0 ? Play.start(step) : Play.run(step)).ToArray();

    /// <summary>
    /// The absent string belongs to the screen that should now be gone, so a passing check shows
    /// that the screen was replaced, not just that a new element appeared.
    /// </summary>
    static void seen(string shown, string unseen, params string[] lines)
    {
        Assert.DoesNotContain(unseen, shown);
        Play.seen(shown, lines);
    }

    // Credits open, link and close; Settings replaces the menu until closed; Quit quits; New Game shows its panel.
    [Fact]
    public void mainMenu()
    {
        // The last batch prints the menu before it clicks Quit, so s[3] still shows the menu and
        // the quit flag is checked afterwards.
        var s = play("click CreditsBtn\nshow", "click CreditsLinkBtn\nclick CloseCreditsBtn\nshow", "click SettingsBtn\nshow", "click CloseSettingsBtn\nshow\nclick QuitBtn");
        seen(s[0], "QuitBtnTxt", "CreditsTxt");
        seen(s[1], "CreditsTxt", "https://unity.com\n", "QuitBtnTxt");
        seen(s[2], "QuitBtnTxt", "SFXVolumeSlider");
        seen(s[3], "SFXVolumeSlider", "QuitBtnTxt");
        Assert.True(EngineLoop.quitRequested);
        // This needs a fresh start because Quit has already been requested in the running program.
        seen(Play.start("click NewGameBtn\nshow"), "QuitBtnTxt", "StartGameBtnTxt");
    }

    // Every option reaches GameConf with its label, the terrain and allies rules, the advanced panel, and comes back next time.
    [Fact]
    public void newGameOptions()
    {
        // The four land sliders are set to 0 in turn, then Forest and Mountains are raised again.
        // The asserts expect Hills to end at Low (frequency 1), not None, while Fields stays None
        // (frequency 0).
        var s = play("click NewGameBtn\nshow", "set AIPlayersDropdown 1\nset AIAlliesToggle on\nset MapSizeDropdown 1\n" +
            "set MoveOrderDropdown 1\nset TilesetDropdown 1\nset MapRevealedToggle on\nset FogOfWarToggle off\nclick NewGameAdvBtn\n" +
            "set FieldsAmountSlider 0\nset ForestAmountSlider 0\nset MountainsAmountSlider 0\nset HillsAmountSlider 0\n" +
            "set ForestAmountSlider 3\nset MountainsAmountSlider 2\nset WaterAmountSlider 3\nshow", "click NewGameAdvBtn\nshow\nclick StartGameBtn");
        // With the default AI count the allies toggle is hidden. It appears in s[1] only after the
        // AI players dropdown is set to 1.
        seen(s[0], "AIAlliesToggle", "NewGameAdvBtnTxt: Advanced Options");
        string[] labels = { "FieldsAmountTxt: None", "ForestAmountTxt: High", "HillsAmountTxt: Low", "MountainsAmountTxt: Normal", "WaterAmountTxt: 30%" };
        seen(s[1], "Advanced Options", labels.Append("AIAlliesToggle: on").Append("NewGameAdvBtnTxt: Hide Advanced").ToArray());
        seen(s[2], "AmountTxt", "NewGameAdvBtnTxt: Advanced Options");
        var conf = GameConf.instance;
        // Index 1 in each dropdown is expected to give a map size of 30, 2 AI players, Random move
        // order and the Classic tileset.
        Assert.Equal((30, 2, true, GameConf.PlayerMoveOrderOption.Random, GameConf.Tileset.Classic, true, false),
            (conf.mapSize, conf.aiPlayers, conf.aiAlliance, conf.playerMoveOrder, conf.tileset, conf.mapRevealed, conf.fogOfWar));
        Assert.Equal(new[] { 0f, 3, 1, 2, 3 }, new[] { "Fields", "Forest", "Hills", "Mountains", "Water" }.Select(t => conf.terrainFreqs[t]));
        // A new start must show the chosen indices again and not MapSizeDropdown 0, so the choices
        // are read back from the stored prefs.
        seen(Play.start("click NewGameBtn\nclick NewGameAdvBtn\nshow"), "MapSizeDropdown: 0", labels.Concat(new[] { "MapSizeDropdown: 1",
            "AIPlayersDropdown: 1", "MoveOrderDropdown: 1", "TilesetDropdown: 1", "MapRevealedToggle: on", "FogOfWarToggle: off" }).ToArray());
    }

    // A 30x30 game with three AI players moving first: terrain, water, islands, towns, units, loading bar, welcome, scores, camera.
    [Fact]
    public void newGameBuildsTheMap()
    {
        // Map size index 1 gives 30x30, which is 900 tiles. AI index 2 adds three AI players, so
        // P4 exists.
        var shown = Play.start("click NewGameBtn\nset MapSizeDropdown 1\nset AIPlayersDropdown 2\nset MoveOrderDropdown 2\nclick StartGameBtn\nshow");
        var c = Context.instance;
        var sectors = c.gridManager.getTileList();
        var tiles = sectors.Select(t => t.tile).ToList();
        var centre = c.gridManager.getTileAtPos(15, 15).GetComponent<TileBehaviour>().tile;
        Assert.Equal(900, tiles.Count);
        Assert.All(tiles, t => Assert.NotNull(t.moveCost));
        Assert.Contains(sectors, t => t.terrain == "Water");
        Assert.Contains(sectors, t => t.terrain == "Shore");
        // A passable tile counts as an Island exactly when no path from it reaches the centre tile
        // at 15,15.
        Assert.All(tiles.Where(t => t.Passable), t => Assert.Equal(t.blockType == Tile.TileBlockType.Island, PathFinder.FindPath(t, centre, null, null) == null));
        foreach (var p in c.playerManager.players)
        {
            Assert.NotNull(PathFinder.FindPath(p.startTile.tile, centre, null, null));
            Assert.Same(p, p.startTown.owner);
            Assert.NotEmpty(c.unitManager.getUnitsForPlayer(p));
        }
        var names = c.townManager.towns.Select(t => t.GetComponent<TownBehaviour>().townInfo.name).ToList();
        // There must be at least 36 towns, and Distinct must not drop any name, so every name is
        // unique.
        Assert.True(names.Count >= 36 && names.Distinct().Count() == names.Count);
        Assert.Contains(tiles, t => t.blockType == Tile.TileBlockType.Town);
        Assert.Equal("100%", c.uiManager.getText("LoadingBarTxt").GetComponent<Text>().text);
        seen(shown, "LoadingBarTxt", "MessageTxt: Welcome...", "P1TownsTxt: 1", "P1TroopsTxt: 50", "P4TroopsTxt");
        // Splitting on " is moving" gives 4 parts, which means 3 messages, one for each AI player
        // that moved before the human.
        Assert.Equal(4, shown.Split(" is moving").Length);
        // Converting to Vector2 drops z, so only the x and y distance to the current player's
        // start town must be under 3.7.
        Assert.True(Vector2.Distance(Camera.main.transform.position, c.playerManager.getCurrentPlayer().startTown.transform.position) < 3.7f);
    }

    // End of game: New Game gives a fresh menu (GameConf gone, turns reset) that starts a game; Quit quits.
    [Fact]
    public void endOfGameButtons()
    {
        Play.start("click NewGameBtn\nclick StartGameBtn\nclick EndTurnBtn");
        var conf = GameConf.instance;
        // One End Turn click moves the counter from 1 to 2.
        Assert.Equal(2, TurnManager.turnCounter);
        Context.instance.uiManager.endGame(Context.instance.playerManager.getCurrentPlayer());
        Assert.Contains("EndGameTxt: You Win!", Play.run("show"));
        seen(Play.run("click EndGameNewGameBtn\nshow"), "EndTurnBtnTxt", "CreditsBtnTxt");
        // !conf uses Unity's object truth test: the old GameConf has been destroyed while a new
        // instance exists.
        Assert.True(!conf); Assert.True(GameConf.instance); Assert.Equal(1, TurnManager.turnCounter); Assert.Null(TurnManager.lastPlayerToMove);
        // "Turn <b>2" must not appear, which proves the second game starts again from turn 1.
        seen(Play.run("click NewGameBtn\nclick StartGameBtn\nshow"), "Turn <b>2", "MessageTxt: Welcome...", "P1TownsTxt: 1");
        Context.instance.uiManager.endGame(Context.instance.playerManager.players[1]);
        Play.run("click EndGameQuitBtn");
        Assert.True(EngineLoop.quitRequested);
    }

    // Help, More Help and the in-game menu open and close; Back returns to the main menu.
    [Fact]
    public void helpAndGameMenu()
    {
        // Six batches run in one program, each continuing from the screen the previous batch left.
        var s = play("click NewGameBtn\nclick StartGameBtn\nclick HelpBtn\nshow", "click MoreHelpBtn\nshow", "click MoreHelpCloseBtn\nshow",
            "click HelpBtn\nclick HelpCloseBtn\nclick MainMenuBtn\nshow", "click CloseMenuBtn\nshow", "click MainMenuBtn\nclick BackBtn\nshow");
        seen(s[0], "MoreHelpContents", "OverviewTxt");
        seen(s[1], "OverviewTxt", "MoreHelpContents");
        seen(s[2], "MoreHelpContents", "EndTurnBtnTxt");
        seen(s[3], "OverviewTxt", "BackBtnTxt: Main Menu");
        seen(s[4], "BackBtnTxt", "EndTurnBtnTxt");
        seen(s[5], "EndTurnBtnTxt", "CreditsBtnTxt");
    }
}
