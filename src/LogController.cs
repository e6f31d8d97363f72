/*
 * Records game events as a JSON array in a file in the VRTrisLogs folder under the persistent data
 * path, through one shared instance. StartLog opens the file, writes "[" and creates a matching
 * .lock file. Each public event method builds a data object with the DataToJson helpers, wraps it
 * with EntryToJson into an entry ending in a comma, and appends it through WriteEntry. StopLog
 * writes a final ENDGAME entry without a comma, then "]", closes the file and deletes the lock. A
 * lock left by a run that never reached StopLog is found the next time the instance is created,
 * and its log is renamed to .corrupted.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.IO;

public class LogController {

    /// <summary>
    /// Name passed to the last StartLog, kept so StopLog can derive the matching .lock file name
    /// and delete it.
    /// </summary>
    private string filename;
    /// <summary>
    /// PENDING and DONE bracket multi-step events such as DestroyBlock, whose cube entries fall
    /// between the two. Score logs PENDING when its done flag is false. Action takes its status
    /// from the caller, so FAIL can come only through that argument.
    /// </summary>
    public enum EventStatus
    {
        DONE,
        PENDING,
        FAIL
    }
    /// <summary>
    /// Action casts a TetrisController.Move straight to this enum, so a Move whose integer value is
    /// n is logged under the member at position n. Inserting or reordering members changes those
    /// names and the positions noted beside them. EntryToJson writes the member's name, not its
    /// number.
    /// </summary>
    public enum EventType
    {
        // TetrisController.cs Move
        DROP, // 0
        DOWN,
        LEFT,
        RIGHT,
        CLOCK,
        COUNTER,
        // all
        FALL,
        PAUSE,
        RESUME,

        // destroy
        DESTROY_TETRO, // 9
        DESTROY_CUBE, // 10
        DESTROY_NEXT, // 11
        DESTROY_LINE, // 12
        DESTROY_GRID, // 13

        STARTGAME,
        ENDGAME,

        RELEASE_TETRO, // 16
        RELEASE_CUBE, // 17

        CREATE_NEXT, // 18
        LAUNCH, // 19

        SCORE, // 20
        GAMEOVER,

        // SoundController.cs
        MIDI, // 22
        SOUNDFX, // 23
        BPM, // 24
        FPF, // 25

        PRESS, // 26
        RELEASE, // 27
        HELP, // 28
        HINDER, // 29
        STOPHELP, // 30
        STOPHINDER, // 31
    }
    
    /// <summary>
    /// Private so that only GetInstance creates it. The folder is created first so
    /// ManageCorruptedLogs can list it. Hooking Application.quitting means a log still open at quit
    /// gets its ENDGAME entry and closing bracket.
    /// </summary>
    private LogController() {
        createLogDirectory();
        ManageCorruptedLogs();
        Application.quitting += OnDestroy;
    }
    private StreamWriter writer;
    private static LogController instance;
    /// <summary>
    /// Creates the instance lazily on the first call, so the folder setup and the corrupted-log
    /// scan run once per run.
    /// </summary>
    public static LogController GetInstance() {
        if (instance == null ) {
            instance = new LogController();
        }

        return instance;
    }

    /// <summary>
    /// A FileInfo on a path ending in a slash has the VRTrisLogs folder itself as its Directory,
    /// and Create leaves an existing folder as it is.
    /// </summary>
    public void createLogDirectory()
    {           
        FileInfo info = new FileInfo(Application.persistentDataPath + "/VRTrisLogs/");
        info.Directory.Create();
    }

    /// <summary>
    /// Each .lock file marks a log that StartLog opened and StopLog never closed. Its .json with
    /// the same base name is renamed, so X.lock and X.json become X.corrupted. The lock is deleted
    /// only when that .json exists; otherwise it stays for later runs. File.Move throws if a
    /// .corrupted file of that name already exists.
    /// </summary>
    public void ManageCorruptedLogs() {
        foreach (var locked in GetFiles(".lock")) {
            string corrupted = Application.persistentDataPath + @"/VRTrisLogs/" + Path.GetFileNameWithoutExtension(locked) + ".corrupted";
            string normal = Application.persistentDataPath + @"/VRTrisLogs/" + Path.GetFileNameWithoutExtension(locked) + ".json";
            if (File.Exists(normal)) {
                File.Move(normal, corrupted);
                File.Delete(locked);
            }
        }
    }

    void OnDestroy() {
        StopLog();
    }

    /// <summary>
    /// Builds the name from the local start time, then player, session, mode and stage. For
    /// example, player 7 and session 3 in VR give "__p007_s03_VR_" followed by the stage's enum
    /// name, after a "yyyy-MM-dd_HHhmmminsss" time prefix. The time goes down to the second, so two
    /// calls in the same second with the same player, session, mode and stage yield the same name.
    /// </summary>
    public string GetNewLogName() {
        uint player = ApplicationController.GetInstance().GetPlayer();
        uint session = ApplicationController.GetInstance().GetSession();
        bool vr = ApplicationController.GetInstance().IsVR();
        Data.StageId stage = ApplicationController.GetInstance().GetStage();
        DateTime start = DateTime.Now;
        return start.ToString("yyyy-MM-dd_HH") + "h" + start.ToString("mm") + "min" + start.ToString("ss") + "s" +
        "__p" + player.ToString("000") + "_s" + session.ToString("00") + (vr == true ? "_VR":"_PC")+ "_" + stage + ".json";
    }

    /// <summary>
    /// Closes any open log first, which writes that log's ENDGAME entry, so a second StartLog never
    /// leaves two writers open. The lock file is created before the log, so a run that ends without
    /// StopLog leaves the lock behind. On failure the error only goes to the console, and writer
    /// can stay null, in which case later entries write nothing.
    /// </summary>
    public void StartLog(string fname) {
        StopLog();
        filename = fname;
        try
        {
            Debug.Log("Logfile : " + Application.persistentDataPath + @" / VRTrisLogs/" + fname);
            File.Create(Application.persistentDataPath + @"/VRTrisLogs/" + Path.GetFileNameWithoutExtension(fname) + ".lock").Close();
            writer = new StreamWriter(Application.persistentDataPath + @"/VRTrisLogs/" + fname, true);
            writer.Write("[");
        }
        catch(Exception ex)
        {
            Debug.Log("Can not open/create file " + fname);
            Debug.Log(ex.ToString());
        }
    }

    /// <summary>
    /// The ENDGAME entry is built with last set, so it has no trailing comma and the bracketed
    /// array stays valid JSON. writer is set to null even when no log was open, so a second call,
    /// such as from the quitting hook, writes nothing.
    /// </summary>
    public void StopLog() {
        if (writer != null) {
            string data = EntryToJson(
                EventType.ENDGAME, 
                EventStatus.DONE,
                null,
                true);
            WriteEntry( data );

            writer.Write("]");
            writer.Close();
            File.Delete(Application.persistentDataPath + @"/VRTrisLogs/" + Path.GetFileNameWithoutExtension(filename) + ".lock");
        }
        writer = null;
    }

    /// <summary>
    /// Lists files directly in the log folder whose names end in the given extension; for example,
    /// ".lock" becomes the pattern "*.lock".
    /// </summary>
    public string[] GetFiles(string extension)
    {
        return Directory.GetFiles(Application.persistentDataPath + @"/VRTrisLogs/", "*" + extension);
    }

    /// <summary>
    /// Each entry goes on its own line. With no open writer the entry is discarded, so event
    /// methods called before StartLog or after StopLog write nothing.
    /// </summary>
    private void WriteEntry(string data)
    {
        if (writer != null) {
            writer.WriteLine(data);
        }
    }


    // Events in JSON structure

    private string EntryToJson( EventType eType, EventStatus status, string data = null, bool last=false ) {
        // Builds one array element by concatenation. It holds the frame count, the game time
        // formatted with invariant culture so the decimal separator is a point, the event and
        // status names, and data inserted as ready-made JSON or the literal null. Every entry
        // except the final ENDGAME one ends with a comma, for example {"currentTick":120,
        // "timeStamp":2.5, "event":"SCORE", "status":"DONE", "data":{"lines":4, "level":1}},
        string result = "{" ;
        result +=       "\"currentTick\":"   + Time.frameCount + ", ";
        result +=       "\"timeStamp\":"   + Time.time.ToString(CultureInfo.InvariantCulture) + ", ";
        result +=       "\"event\":\""  + eType.ToString() + "\", ";
        result +=       "\"status\":\"" + status.ToString() + "\", ";
        result +=       "\"data\":";
        if (data == null) {
            result += "null" ;
        } else {
            result += data ;
        }
        result += "}";
        if (!last) {
            result += ",";
        }

        return result;
    }

    /// <summary>
    /// Writes the number unquoted, as a JSON number.
    /// </summary>
    string UintToJson(uint num, string paramName) {
        return "\"" + paramName + "\":" + num;
    }

    /// <summary>
    /// Invariant culture keeps the decimal point a period, so 1.5 stays 1.5 instead of 1,5 under
    /// some locales, which would split the JSON value.
    /// </summary>
    string FloatToJson(float num, string paramName) {
        return "\"" + paramName + "\":" + num.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// JSON needs lowercase literals, while bool.ToString gives True and False.
    /// </summary>
    string BoolToJson(bool val, string paramName) {
        return "\"" + paramName + "\":" + (val == true ? "true" : "false");
    }

    string StringToJson(string text, string paramName) {
        return "\"" + paramName + "\":\"" + text + "\"";
    }

    /// <summary>
    /// Same output shape as StringToJson, with the key defaulting to "name".
    /// </summary>
    string NameToJson(string name, string paramName = "name") {
        return "\"" + paramName + "\":\"" + name +"\"";
    }

    /// <summary>
    /// JsonUtility serializes a Vector3 as an object with x, y and z fields, nested here under the
    /// given key.
    /// </summary>
    string Vector3ToJson(Vector3 vec3, string paramName = "pos") {
        return "\"" + paramName + "\":" + JsonUtility.ToJson(vec3);
    }

    /// <summary>
    /// The key is fixed to color, and JsonUtility writes the r, g, b and a fields as a nested
    /// object.
    /// </summary>
    string ColorToJson(Color color) {
        return "\"color\":" + JsonUtility.ToJson(color);
    }

    /// <summary>
    /// Builds the STARTGAME data object. Fields appear in parameter order, with platform and scene
    /// quoted and the rest written as numbers or a boolean.
    /// </summary>
    string DataToJson(uint id, string platform, uint width, uint height, uint dpi, uint year, uint month, uint day, uint hour, uint min, uint sec, uint player, uint session, string scene, bool vr, uint stage) {
        return "{" + 
            UintToJson(id, "UserId") + ", " + 
            NameToJson(platform, "platform") + ", " + 
            UintToJson(width, "width") + ", " + 
            UintToJson(height, "height") + ", " + 
            UintToJson(dpi, "dpi") + ", " + 
            UintToJson(year, "year") + ", " + 
            UintToJson(month, "month") + ", " + 
            UintToJson(day, "day") + ", " + 
            UintToJson(hour, "hour") + ", " + 
            UintToJson(min, "min") + ", " + 
            UintToJson(sec, "sec") + ", " + 
            UintToJson(player, "playerID") + ", " + 
            UintToJson(session, "sessionID") + ", " + 
            StringToJson(scene, "scene") + ", " + 
            BoolToJson(vr, "vr") + ", " + 
            UintToJson(stage, "stage") + 
            "}";
    }

    /// <summary>
    /// Used for PRESS and RELEASE entries, with the move written by its enum name.
    /// </summary>
    private string DataToJson(TetrisController.Move move, string context) {
        return "{" + 
            NameToJson(move.ToString(), "move") + ", " + 
            NameToJson(context, "context") +
            "}";
    }

    private string DataToJson(Color color, Vector3 pos, string name) {
        return "{" + ColorToJson(color) + ", " + Vector3ToJson(pos, "pos") + ", " + NameToJson(name, "name") + "}";
    }

    private string DataToJson(string name, Vector3 pos) {
        return "{" + NameToJson(name, "name") + ", " + Vector3ToJson(pos, "pos") + "}";
    }

    private string DataToJson(Vector3 offset) {
        return "{" + Vector3ToJson(offset, "offset") + "}";
    }

    private string DataToJson(string name, string paramName="name") {
        return "{" + NameToJson(name, paramName) + "}";
    }

    /// <summary>
    /// rotation is cast to uint, so in the default unchecked context a negative value such as -1
    /// would be written as 4294967295.
    /// </summary>
    private string DataToJson(string name, int rotation) {
        return "{" + NameToJson(name, "name") + ", " + UintToJson((uint)rotation, "rotation") +  "}";
    }

    private string DataToJson(uint num, string paramName) {
        return "{" + UintToJson(num, paramName) + "}";
    }

    private string DataToJson(float num, string paramName) {
        return "{" + FloatToJson(num, paramName) + "}";
    }

    private string DataToJson(uint lines, uint level) {
        return "{" + UintToJson(lines, "lines") + ", " + UintToJson(level, "level") + "}";
    }

    /// <summary>
    /// byType is written as a quoted string, while channel, note and velocity are written as plain
    /// numbers.
    /// </summary>
    private string DataToJson(AkMIDIEventCallbackInfo midiInfo) {
        return "{\"type\":\"" + midiInfo.byType + "\", \"chan\":" + midiInfo.byChan + ", \"onOffNote\":" + midiInfo.byOnOffNote + ", \"velocity\":" + midiInfo.byVelocity + "}";
    }

    /// <summary>
    /// The user id is the hash of the device identifier cast to uint, so a negative hash wraps; for
    /// example, -1 becomes 4294967295. Screen size and dpi are cast the same way, and the date
    /// parts come from local time at the moment of the call.
    /// </summary>
    public void StartGame(int stage) {
        uint player = ApplicationController.GetInstance().GetPlayer();
        uint session = ApplicationController.GetInstance().GetSession();
        bool vr = ApplicationController.GetInstance().IsVR();
        string sceneName = SceneManager.GetActiveScene().name;
        int id = SystemInfo.deviceUniqueIdentifier.GetHashCode();
        DateTime start = DateTime.Now;
        string data = DataToJson( (uint)id, Application.platform.ToString(), (uint)Screen.width, (uint)Screen.height, (uint)Screen.dpi, 
            (uint)start.Year, (uint)start.Month, (uint)start.Day, (uint)start.Hour, (uint)start.Minute, (uint)start.Second, player, session, sceneName, vr, (uint)stage
        );
        string entry = EntryToJson(
            EventType.STARTGAME, 
            EventStatus.DONE,
            data
        );
        WriteEntry( entry );
    }

    public void MidiEvent(AkMIDIEventCallbackInfo midiInfo) {
        string data = DataToJson( midiInfo );
        string entry = EntryToJson(
            EventType.MIDI, 
            EventStatus.DONE,
            data
        );
        WriteEntry( entry );
    }

    /// <summary>
    /// Logs the sound effect by its enum name under the key fx.
    /// </summary>
    public void SoundFxEvent(TetrisSoundController.SoundFx fx) {
        string data = DataToJson( fx.ToString(), "fx" );
        string entry = EntryToJson(
            EventType.SOUNDFX, 
            EventStatus.DONE,
            data
        );
        WriteEntry( entry );
    }

    /// <summary>
    /// StageSettingsController.GetNextBpm calls this whenever its result differs from the previous
    /// one.
    /// </summary>
    public void BpmChange(float bpm) {
        string data = DataToJson( bpm, "bpm" );
        string entry = EntryToJson(
            EventType.BPM, 
            EventStatus.DONE,
            data
        );
        WriteEntry( entry );
    }

    public void FpfChange(uint fpf) {
        string data = DataToJson( fpf, "fpf" );
        string entry = EntryToJson(
            EventType.FPF, 
            EventStatus.DONE,
            data
        );
        WriteEntry( entry );
    }

    /// <summary>
    /// The caller chooses the event type; lines, holes and height go into a single data object.
    /// </summary>
    public void ChangeStage(EventType ev, uint lines, uint holes, uint height) {
        string data = "{" + UintToJson(lines, "lines") + ", " + UintToJson(holes, "holes") + ", " + UintToJson(height, "height") + "}";
        string entry = EntryToJson(
            ev, 
            EventStatus.DONE,
            data
        );
        WriteEntry( entry );
    }

    public void Create(string name) {
        string data = DataToJson( name, "name" );
        string entry = EntryToJson(
            EventType.CREATE_NEXT, 
            EventStatus.DONE,
            data
        );
        WriteEntry( entry );
    }

    /// <summary>
    /// Logs the tetromino's type name and its GetPosition result under name and pos.
    /// </summary>
    public void Launch(Tetromino tetro) {
        string data = DataToJson( tetro.type.name, tetro.GetPosition() );
        string entry = EntryToJson(
            EventType.LAUNCH, 
            EventStatus.DONE,
            data
        );
        WriteEntry( entry );
    }

    /// <summary>
    /// The move becomes the event type by a direct cast (see EventType) and the caller supplies the
    /// status, so one method logs both pending and completed moves.
    /// </summary>
    public void Action(TetrisController.Move move, EventStatus es, Vector3 offset ) {
        EventType ev = (EventType)move;
        string data = DataToJson( offset );
        string entry = EntryToJson(
            ev, 
            es, 
            data
        );
        WriteEntry( entry );
    }

    public void Score(uint lines, uint level, bool done ) {
        string data = DataToJson( lines, level );
        string entry = EntryToJson(
            EventType.SCORE, 
            done == true ? EventStatus.DONE : EventStatus.PENDING,
            data
        );
        WriteEntry( entry );
    }

    public void InputAction(TetrisController.Move move, string context, bool press) {
        string data = DataToJson( move, context );
        string entry = EntryToJson(
            press == true ? EventType.PRESS : EventType.RELEASE, 
            EventStatus.DONE,
            data
        );
        WriteEntry( entry );
    }

    /// <summary>
    /// A release is logged like a destruction, but as RELEASE_TETRO with RELEASE_CUBE entries for
    /// its cubes.
    /// </summary>
    public void ReleaseBlock(Tetromino tetromino) {
        DestroyBlock(tetromino, true);
    }

    /// <summary>
    /// Writes a PENDING entry, then one entry per cube from last to first, then a DONE entry with
    /// the same data. A reader can group the cube entries by that bracketing pair.
    /// </summary>
    public void DestroyBlock(Tetromino tetromino, bool release = false) {
        string data = DataToJson( tetromino.type.name, tetromino.rotation );
        EventType ev = release == true ? EventType.RELEASE_TETRO : EventType.DESTROY_TETRO;
        string entry = EntryToJson(
            ev, 
            EventStatus.PENDING,
            data
        );
        WriteEntry( entry );

        DestroyCubes( tetromino.cubes, release );

        entry = EntryToJson(
            ev, 
            EventStatus.DONE,
            data
        );
        WriteEntry( entry );
    }

    /// <summary>
    /// Same PENDING, cubes, DONE pattern as DestroyBlock for the announced piece, always with
    /// DESTROY_CUBE entries.
    /// </summary>
    public void DestroyAnnounced(Tetromino announced) {
        string data = DataToJson( announced.type.name, announced.rotation );
        string entry = EntryToJson(
            EventType.DESTROY_NEXT, 
            EventStatus.PENDING,
            data
        );
        WriteEntry( entry );

        DestroyCubes( announced.cubes, false );

        entry = EntryToJson(
            EventType.DESTROY_NEXT, 
            EventStatus.DONE,
            data
        );
        WriteEntry( entry );
    }

    /// <summary>
    /// Walks rows by the first index and columns by the second, logs each occupied cell as
    /// DESTROY_CUBE and sets the cell to null, so the caller's array is empty afterwards. The
    /// GameObjects themselves are not destroyed here.
    /// </summary>
    public void DestroyGrid(GameObject[,] grid) {
        string entry = EntryToJson(
            EventType.DESTROY_GRID, 
            EventStatus.PENDING
        );
        WriteEntry( entry );

        for (int y= 0; y < grid.GetLength(0); y++) {
            for (int x = 0; x < grid.GetLength(1); x++) {
                if (grid[y,x] != null) {
                    DestroyCube(grid[y,x]);
                    grid[y,x] = null;
                }
            }
        }

        entry = EntryToJson(
            EventType.DESTROY_GRID, 
            EventStatus.DONE
        );
        WriteEntry( entry );
    }

    /// <summary>
    /// Logs the line index together with its cubes, placed between PENDING and DONE entries.
    /// </summary>
    public void DestroyLine(uint line, GameObject[] cubes) {
        string data = DataToJson( line, "line" );
        string entry = EntryToJson(
            EventType.DESTROY_LINE, 
            EventStatus.PENDING,
            data
        );
        WriteEntry( entry );

        DestroyCubes( cubes );

        entry = EntryToJson(
            EventType.DESTROY_LINE, 
            EventStatus.DONE,
            data
        );
        WriteEntry( entry );
    }

    /// <summary>
    /// Walks the array from the end, so cube entries appear in reverse array order. Every element
    /// must be non-null, because DestroyCube reads its components.
    /// </summary>
    public void DestroyCubes(GameObject[] cubes, bool release = false) {
        for (int i= cubes.Length-1; i>=0; i--) {
            DestroyCube( cubes[i], release );
        }
    }

    /// <summary>
    /// The cube needs a MeshRenderer. Reading .material gives that renderer its own material
    /// instance, and its color is logged with the cube's local position and name.
    /// </summary>
    public void DestroyCube(GameObject cube, bool release = false) {
        EventType ev = release == true ? EventType.RELEASE_CUBE : EventType.DESTROY_CUBE;
        string data = DataToJson( cube.GetComponent<MeshRenderer>().material.color, cube.transform.localPosition, cube.name );
        string entry = EntryToJson(
            ev, 
            EventStatus.DONE,
            data
        );
        WriteEntry( entry );
    }

    /// <summary>
    /// No data is attached, so the entry carries "data":null.
    /// </summary>
    public void Gameover() {
        string entry = EntryToJson(
            EventType.GAMEOVER, 
            EventStatus.DONE
        );
        WriteEntry( entry );
    }
}
