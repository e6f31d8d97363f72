using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

// The game's singletons are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Host
{
    /// <summary>Points persistentDataPath at a new temporary folder and returns its log folder.</summary>
    public static string NewLogFolder()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory("vrtris").FullName;
        LogController.GetInstance().createLogDirectory();
        return Application.persistentDataPath + "/VRTrisLogs/";
    }

    public static List<JsonElement> ReadLog(string file)
    {
        return JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateArray().ToList();
    }

    public static string Event(JsonElement entry)
    {
        return entry.GetProperty("event").GetString();
    }
}
