/*
 * Tests saving, loading and deleting games, settings persistence and sounds by playing typed
 * commands and checking files in ProjectConstants.saveGameDir. fresh deletes that folder before
 * each start, so a test sees only its own saves. Files are backdated to a fixed old time so a
 * later write shows as a changed write time, which also sets the order of the load list. state
 * turns a running game into one string, so a game before saving and after loading can be compared
 * for equality.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveLoadTests
{
    /// <summary>
    /// Save names are appended directly to this path, so it is expected to end with a separator.
    /// </summary>
    static string dir => ProjectConstants.saveGameDir;

    static readonly DateTime old = new DateTime(2000, 1, 1);

    /// <summary>
    /// Play.init runs first so the temporary data path is set before saveGameDir is read.
    /// </summary>
    static string fresh(string commands)
    {
        Play.init();
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
        return Play.start(commands);
    }

    static string newGame(string commands) => fresh("click NewGameBtn\nclick StartGameBtn\n" + commands);

    /// <summary>
    /// Returns commands rather than running them. The trailing newline lets calls be chained, for
    /// example save("older") + save("newer").
    /// </summary>
    static string save(string name) => "click MainMenuBtn\nclick SaveGameBtn\nset GameNameInputField " + name + "\nclick SaveGameBtn\n";

    static string state()
    {
        Context c = Context.instance;
        // Entries are sorted so dictionary order does not matter. A game after one End Turn starts
        // with "2|".
        return TurnManager.turnCounter + "|" + c.gridManager.getHiddenTilePoints(c.playerManager.getCurrentPlayer()).Count + "|"
            + string.Join(";", c.unitManager.getUnitInfoByLoc().SelectMany(p => p.Value.Select(u => p.Key + " " + u.ownerNum + u.name + u.totalUnitStr() + u.movedThisTurn)).OrderBy(s => s))
            + "|" + string.Join(";", c.townManager.getTownInfoByLoc().Select(p => p.Key + " " + p.Value.ownerNum + p.Value.name + p.Value.population + p.Value.heldFor).OrderBy(s => s));
    }

    // Empty name shows the error; an existing name asks, No brings the panel back and saves nothing.
    [Fact]
    public void saveNeedsANameAndAsksBeforeOverwriting()
    {
        // The second SaveGameBtn click has no name and shows the error. Then "a" is saved, and
        // save("b") reopens the menu to save "b".
        string empty = newGame("click MainMenuBtn\nclick SaveGameBtn\nclick SaveGameBtn\nshow\nset GameNameInputField a\nclick SaveGameBtn\n" + save("b"));
        Assert.Contains("SaveGameErrorTxt: Please enter a name for the save game", empty);
        // Both files are backdated so the check below can tell which one a later save rewrote.
        File.SetLastWriteTime(dir + "a", old);
        File.SetLastWriteTime(dir + "b", old);
        Assert.Contains("ConfirmTxt: The save game 'a' already exists.", Play.run(save("a") + "show\n"));
        string back = Play.run("click ConfirmNoBtn\nshow\n");
        Assert.Contains("GameNameInputField: a", back);
        Assert.DoesNotContain("ConfirmTxt", back);
        // Yes overwrites "b", while "a" keeps the old time because No saved nothing.
        Play.run("set GameNameInputField b\nclick SaveGameBtn\nclick ConfirmYesBtn\n");
        Assert.Equal(old, File.GetLastWriteTime(dir + "a"));
        Assert.NotEqual(old, File.GetLastWriteTime(dir + "b"));
    }

    // The load list from menu and game, newest first; Delete; Cancel; the empty message.
    [Fact]
    public void loadListsSavesNewestFirstAndDeletes()
    {
        Assert.Contains("LoadGameMessageTxt: No save games available", fresh("click LoadGameBtn\nshow\n"));
        Assert.Contains("NewGameBtnTxt", Play.run("click CancelLoadGameBtn\nshow\n"));
        Play.run("click NewGameBtn\nclick StartGameBtn\n" + save("older") + save("newer"));
        // Only "older" is backdated, so "newer" must be listed first.
        File.SetLastWriteTime(dir + "older", old);
        string list = Play.run("click MainMenuBtn\nclick LoadGameBtn\nshow\n");
        // The range check needs "newer" to be present (index 0 or more) and to appear before
        // "older".
        Assert.InRange(list.IndexOf("LoadGameNameTxt: newer"), 0, list.IndexOf("LoadGameNameTxt: older"));
        // Delete index 0 is the top entry, which is "newer".
        string left = Play.run("click LoadGameDelBtn_0\nshow\n");
        Assert.False(File.Exists(dir + "newer"));
        Assert.DoesNotContain("newer", left);
        // Cancelling a load opened from inside a game returns to that game.
        string game = Play.run("click CancelLoadGameBtn\nshow\n");
        Assert.Contains("EndTurnBtnTxt", game);
        Assert.DoesNotContain("LoadGame", game);
        Assert.Contains("LoadGameNameTxt: older", Play.run("click MainMenuBtn\nclick BackBtn\nclick LoadGameBtn\nshow\n"));
    }

    // Each settings control stores its value and comes back at the next start; the name renames the human in the game.
    [Fact]
    public void settingsStoreTheirValuesAndRenameThePlayer()
    {
        Play.init();
        // The preset values differ from the ones set below, so each change is visible.
        PlayerPrefs.SetString("playerName", "Ann");
        PlayerPrefs.SetFloat("AIMoveSpeed", 0.2f);
        newGame("click MainMenuBtn\nclick SettingsBtn\nset SFXVolumeSlider 0.5\nset QualityDropDown 1\nset ResolutionDropDown 3\n"
            + "set FullScreenToggle on\nset AIMoveSpeedSlider 0.9\nset PlayerNameInput Bob\n");
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("SFXVolume"));
        Assert.Equal(0.5f, AudioListener.volume);
        Assert.Equal(1, PlayerPrefs.GetInt("UnityGraphicsQuality"));
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        // Resolution entry 3 is expected to be 1920 by 1080.
        Assert.Equal(1920, PlayerPrefs.GetInt("Screenmanager Resolution Width"));
        Assert.Equal(1080, Screen.height);
        Assert.Equal(1, PlayerPrefs.GetInt("Screenmanager Is Fullscreen mode"));
        Assert.True(Screen.fullScreen);
        Assert.Equal(0.9f, PlayerPrefs.GetFloat("AIMoveSpeed"));
        Assert.Equal("Bob", PlayerPrefs.GetString("playerName"));
        Assert.Equal("Bob", Context.instance.playerManager.getCurrentPlayer().name);
        Play.seen(Play.start("click SettingsBtn\nshow"), "ResolutionDropDown: 3", "QualityDropDown: 1", "FullScreenToggle: on", "SFXVolumeSlider: 0.5");
        // This class has no Dispose, so the test clears its own stored prefs.
        File.Delete(Path.Combine(Application.persistentDataPath, "playerprefs.json"));
        EngineLoop.Reset();
    }

    // Every sound the game plays is in the sound scene; playSounds false silences them.
    [Fact]
    public void gameSoundsExistAndCanBeSilenced()
    {
        Assert.Contains("NewTurnAudioSource", newGame("click EndTurnBtn\n"));
        SoundManager sounds = SoundManager.instance;
        // Plays each unit type's march sound and three named sounds; the test counts on a missing
        // name making a call fail.
        UnitTypes.getTypes().Select(t => t + "March").Concat(new[] { "ButtonClick", "NewTurn", "TownCapture" }).ToList().ForEach(sounds.playSound);
        sounds.playRandomCollectionSound("BattleCry");
        sounds.playRandomCollectionSound("Combat");
        sounds.playSounds = false;
        // With playSounds false, End Turn prints no AudioSource line.
        Assert.DoesNotContain("AudioSource", Play.run("click EndTurnBtn\n"));
    }

    // Round trip: new game, save, main menu, load from its list; units, towns, turn, fog and camera come back; army names go on; a broken save can be saved over.
    [Fact]
    public void savedGameLoadsFromTheMainMenu()
    {
        // Keeps the last printed camera line from the show that follows saving.
        string camera = newGame("click EndTurnBtn\n" + save("trip") + "show\n").Split('\n').Last(l => l.StartsWith("camera"));
        string saved = state();
        Context before = Context.instance;
        Assert.StartsWith("2|", saved);
        string shown = Play.run("click MainMenuBtn\nclick BackBtn\nclick LoadGameBtn\nclick LoadGameLoadBtn_0\nshow\n");
        // A new Context shows that the scene was rebuilt by the load.
        Assert.NotSame(before, Context.instance);
        Assert.Equal(saved, state());
        Assert.EndsWith(camera, shown.TrimEnd());
        Play.run("click SelNextUnitBtn\nclick QuickSplitBtn\n");
        var names = Context.instance.unitManager.getUnitsForPlayer(Context.instance.playerManager.getCurrentPlayer()).Select(u => u.unitInfo.name);
        // The split after loading is expected to name the armies "Army 1" and "Army 2".
        Assert.Equal(new[] { "Army 1", "Army 2" }, names);
        // A save that can't be read stays unloaded and can be saved over.
        File.WriteAllText(dir + "trip", "not a save");
        // The broken file fails to load, Cancel closes the list, and Yes confirms saving over it.
        Play.run("click MainMenuBtn\nclick LoadGameBtn\nclick LoadGameLoadBtn_0\nclick CancelLoadGameBtn\n" + save("trip") + "click ConfirmYesBtn\n");
        Assert.NotEqual("not a save", File.ReadAllText(dir + "trip"));
    }
}
