using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR;
using Xunit;

public class GameTests
{
    [Fact]
    public void StageSettingsFollowTheSessionStageAndLogTheirChanges()
    {
        string folder = Host.NewLogFolder();
        LogController.GetInstance().StartLog("stages.json");
        ApplicationController app = ApplicationController.GetInstance();
        // Player 1, session 5: UpdateInfos reads entry 4 of the Sessions list, which the
        // assertions below expect to be a TETRIS_HINDER session whose dynamic stage starts at
        // apple.
        app.UpdateInfos(1, 5);
        // The game creates the settings once the session is chosen.
        typeof(StageSettingsController).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // With the cached instance nulled just above, GetInstance is expected to build settings
        // for session 5 rather than return those of an earlier test.
        StageSettingsController settings = StageSettingsController.GetInstance();

        Assert.Equal((int)Data.StageId.TETRIS_HINDER, settings.GetCurrentStage());
        Assert.Equal((int)Data.StageId.TETRIS_APPLE, settings.GetDynamicStage());
        Assert.Equal(10u, settings.GetLinesPerLevel());
        // GetNextFpf takes a level: 0 gives 48, 25 gives 38 and 500 gives 6, and each call writes
        // one FPF entry, checked at the end.
        Assert.Equal(48u, settings.GetNextFpf(0));
        Assert.Equal(38u, settings.GetNextFpf(25));
        Assert.Equal(6u, settings.GetNextFpf(500));
        Assert.Equal(120f, settings.GetNextBpm(25));
        Assert.False(settings.IsEverSync() || settings.IsAtLevelSync());
        settings.DynamicStageChange(true);
        Assert.Equal((int)Data.StageId.TETRIS_ORANGE, settings.GetDynamicStage());
        Assert.True(settings.IsAtLevelSync());

        // The same settings instance then follows the new session: the next DynamicStageChange
        // picks up session 2, giving ever-sync and 130 bpm, then session 4, giving mute and 0 bpm.
        app.UpdateInfos(1, 2);
        settings.DynamicStageChange(true);
        Assert.True(settings.IsEverSync());
        Assert.Equal(130f, settings.GetNextBpm(3));
        app.UpdateInfos(1, 4);
        settings.DynamicStageChange(true);
        Assert.True(settings.IsMute());
        Assert.Equal(0f, settings.GetNextBpm(25));
        LogController.GetInstance().StopLog();

        var entries = Host.ReadLog(folder + "stages.json");
        // Only the three GetNextFpf and three GetNextBpm calls above write FPF and BPM entries, in
        // call order.
        Assert.Equal(new[] { 48, 38, 6 }, entries.Where(e => Host.Event(e) == "FPF").Select(e => e.GetProperty("data").GetProperty("fpf").GetInt32()));
        Assert.Equal(new[] { 120, 130, 0 }, entries.Where(e => Host.Event(e) == "BPM").Select(e => e.GetProperty("data").GetProperty("bpm").GetInt32()));
    }

    [Fact]
    public void SessionLogIsOneJsonArrayClosedByStopLog()
    {
        string folder = Host.NewLogFolder();
        LogController log = LogController.GetInstance();
        GameObject cube = new GameObject("cube");
        cube.AddComponent<MeshRenderer>().material.color = new Color(1, 0, 0);
        Tetromino tetromino = new GameObject("T(Clone)").AddComponent<Tetromino>();
        tetromino.type = new GameObject("T");
        tetromino.cubes = new[] { cube };

        // StartLog writes session.lock beside session.json while the log is open; StopLog removes
        // it.
        log.StartLog("session.json");
        Assert.True(File.Exists(folder + "session.lock"));
        log.StartGame(2);
        log.Action(TetrisController.Move.LEFT, LogController.EventStatus.DONE, new Vector3(-1, 0, 0));
        log.Score(4, 0, true);
        log.Launch(tetromino);
        log.DestroyBlock(tetromino);
        log.DestroyLine(3, new[] { cube });
        log.Gameover();
        log.StopLog();

        var entries = Host.ReadLog(folder + "session.json");
        // Each destroy brackets its cubes: DestroyBlock of the one-cube tetromino gives
        // DESTROY_TETRO, DESTROY_CUBE, DESTROY_TETRO, DestroyLine gives DESTROY_LINE,
        // DESTROY_CUBE, DESTROY_LINE, and StopLog appends ENDGAME.
        Assert.Equal(new[] { "STARTGAME", "LEFT", "SCORE", "LAUNCH", "DESTROY_TETRO", "DESTROY_CUBE", "DESTROY_TETRO",
            "DESTROY_LINE", "DESTROY_CUBE", "DESTROY_LINE", "GAMEOVER", "ENDGAME" }, entries.Select(Host.Event));
        Assert.Equal(2, entries[0].GetProperty("data").GetProperty("stage").GetInt32());
        Assert.Equal(-1, entries[1].GetProperty("data").GetProperty("offset").GetProperty("x").GetInt32());
        // LAUNCH records the prefab's name, T, not the clone's.
        Assert.Equal("T", entries[3].GetProperty("data").GetProperty("name").GetString());
        Assert.Equal(1, entries[5].GetProperty("data").GetProperty("color").GetProperty("r").GetInt32());
        Assert.False(File.Exists(folder + "session.lock"));
    }

    [Fact]
    public void LogsLeftOpenAreRenamedCorrupted()
    {
        string folder = Host.NewLogFolder();
        File.WriteAllText(folder + "old.json", "[");
        File.Create(folder + "old.lock").Close();
        File.Create(folder + "orphan.lock").Close();

        // A .json with a matching .lock was left open, so it becomes .corrupted and loses its
        // lock; a lock with no .json is left as it is.
        LogController.GetInstance().ManageCorruptedLogs();

        Assert.Equal(new[] { "old.corrupted", "orphan.lock" }, Directory.GetFiles(folder).Select(Path.GetFileName).Order());
    }

    [Fact]
    public void ScorePanelShowsLinesAndLevel()
    {
        SceneManager.LoadScene("Game");
        // Both panels exist before Scoring is added, since AddComponent runs Awake at once.
        Text lines = Tagged("scorePanelLines"), level = Tagged("scorePanelLevel");
        Scoring scoring = new GameObject("Scoring").AddComponent<Scoring>();

        scoring.AddLines(20);
        scoring.AddLines(3);
        // 20 plus 3 lines is 23, shown with level 2; later 9 plus 2 is 11, level 1, as with 10
        // lines per level.
        Assert.Equal(("23", "2"), (lines.text, level.text));
        scoring.Reset();
        Assert.Equal(("0", "0"), (lines.text, level.text));

        scoring.AddLines(9);
        scoring.AddLines(2);
        Assert.Equal(1u, scoring.GetLevel());
        Assert.True(scoring.IsJustLevelUp());
        // Adding no lines clears the just-levelled-up flag, and Reset clears it too.
        scoring.AddLines(0);
        Assert.False(scoring.IsJustLevelUp());
        scoring.Reset();
        Assert.False(scoring.IsJustLevelUp());
    }

    static Text Tagged(string tag)
    {
        GameObject panel = new GameObject(tag);
        panel.tag = tag;
        return panel.AddComponent<Text>();
    }

    [Fact]
    public void MovementScalerScalesHeadMovementByTen()
    {
        SceneManager.LoadScene("Game");
        GameObject view = new GameObject("View");
        view.transform.position = new Vector3(10, 20, 30);
        view.AddComponent<MovementScaler>();

        InputDevices.headPosition = null;
        Engine.RunFrames(2);
        Assert.Equal(new Vector3(10, 20, 30), view.transform.position);
        // Head at (0.5, 0, 0.25): ten times that added to the start (10, 20, 30) gives (15, 20,
        // 32.5), and the second frame does not add it again.
        InputDevices.headPosition = new Vector3(0.5f, 0, 0.25f);
        Engine.RunFrames(2);
        // headPosition is static, so it is cleared before the assert, which could fail and leave a
        // headset for later tests.
        InputDevices.headPosition = null;
        Assert.Equal(new Vector3(15, 20, 32.5f), view.transform.position);
    }

    [Fact]
    public void MenuSoundPlaysItsCycle()
    {
        string folder = Host.NewLogFolder();
        SceneManager.LoadScene("Menu");
        new GameObject("TetrisSoundController").AddComponent<TetrisSoundController>();
        new GameObject("MenuSound").AddComponent<MenuSound>();

        LogController.GetInstance().StartLog("menu.json");
        // 541 frames cover eleven sounds, whose tick gaps add up to 540.
        Engine.RunFrames(541);
        LogController.GetInstance().StopLog();

        var sounds = Host.ReadLog(folder + "menu.json").Where(e => Host.Event(e) == "SOUNDFX").ToList();
        // Three rounds of TOUCH, TOUCH, DROP, then LINE1, after which the cycle starts over with
        // TOUCH.
        Assert.Equal(new[] { "TOUCH", "TOUCH", "DROP", "TOUCH", "TOUCH", "DROP", "TOUCH", "TOUCH", "DROP", "LINE1", "TOUCH" },
            sounds.Select(e => e.GetProperty("data").GetProperty("fx").GetString()));
        var ticks = sounds.Select(e => e.GetProperty("currentTick").GetInt32()).ToList();
        Assert.Equal(new[] { 30, 30, 60, 30, 30, 60, 30, 30, 60, 180 }, ticks.Zip(ticks.Skip(1), (a, b) => b - a));
    }

    [Fact]
    public void MenuChecksTheChoiceThenOpensTheSessionLogAndTheGame()
    {
        string folder = Host.NewLogFolder();
        SceneManager.LoadScene("Menu");
        MenuController menu = new GameObject("MenuController").AddComponent<MenuController>();
        menu.playerID = new GameObject("PlayerID").AddComponent<Dropdown>();
        menu.sessionID = new GameObject("SessionID").AddComponent<Dropdown>();
        menu.warningMessage = new GameObject("WarningMessage").AddComponent<Text>();
        Engine.RunFrames();

        // Option 0 of each dropdown is a prompt, so value N is player or session N, the numbering
        // UpdateInfos expects.
        Assert.Equal(Enumerable.Range(1, 20).Select(i => "Joueur " + i).Prepend("Selectionnez votre ID de joueur"), menu.playerID.options.Select(o => o.text));
        Assert.Equal(Enumerable.Range(1, 12).Select(i => "Partie " + i).Prepend("Selectionnez votre partie"), menu.sessionID.options.Select(o => o.text));
        // With both dropdowns still at 0, Play only warns and writes no log file.
        menu.CheckInfos();
        Assert.StartsWith("Veuillez indiquer votre ID de joueur", menu.warningMessage.text);
        Assert.Empty(Directory.GetFiles(folder));

        menu.playerID.value = 3;
        menu.sessionID.value = 2;
        // The warning follows the choice on the next frame: session 2 is played on PC, session 9
        // in VR.
        Engine.RunFrames();
        Assert.StartsWith("Vous allez jouer une partie sur PC", menu.warningMessage.text);
        menu.sessionID.value = 9;
        Engine.RunFrames();
        Assert.StartsWith("Vous allez jouer une partie en VR", menu.warningMessage.text);
        menu.CheckInfos();
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        string log = Assert.Single(Directory.GetFiles(folder, "*.json"));
        // The name ends with the player padded to three digits, the session to two, VR and the
        // session's stage.
        Assert.EndsWith("__p003_s09_VR_TETRIS_ORANGE.json", log);
        Assert.True(File.Exists(Path.ChangeExtension(log, ".lock")));

        // Quit here only raises Application.quitting, on which the open log is expected to end
        // with ENDGAME and drop its lock.
        Application.Quit();
        Assert.Equal("ENDGAME", Host.Event(Host.ReadLog(log).Last()));
        Assert.False(File.Exists(Path.ChangeExtension(log, ".lock")));
    }
}
