using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
class Sessions
{
    public uint totalPlayers;
    public List<Session> sessions;
}

[System.Serializable]
class Session
{
    public Data.StageId stage;
    public bool vr;
}

/// <summary>
/// Lazily created singleton holding the player and session chosen in the menu. Sessions are listed
/// in the "Sessions" resource.
/// </summary>
public class ApplicationController
{
    private Sessions sessions;
    private uint player, session;
    private Data.StageId stage;
    private bool vr;

    private static ApplicationController instance;
    private ApplicationController()
    {
        sessions = JsonUtility.FromJson<Sessions>(Resources.Load<TextAsset>("Sessions").text);
    }
    public static ApplicationController GetInstance()
    {
        if (instance == null)
        {
            instance = new ApplicationController();
        }

        return instance;
    }

    public uint GetTotalPlayers() {
        return sessions.totalPlayers;
    }

    public uint GetDifferentSessions() {
        return (uint) sessions.sessions.Count;
    }

    /// <summary>
    /// player and session are the menu's dropdown values, so session N is entry N-1 of the list.
    /// Returns whether that session is played in VR.
    /// </summary>
    public bool UpdateInfos(int player, int session)
    {
        this.player = (uint) player;
        this.session = (uint) session;
        stage = sessions.sessions[session - 1].stage;
        vr = sessions.sessions[session - 1].vr;
        return IsVR();
    }

    public uint GetPlayer() {
        return player;
    }

    public uint GetSession() {
        return session;
    }

    public Data.StageId GetStage() {
        return stage;
    }

    public bool IsVR() {
        return vr;
    }

    public void Play()
    {
        LogController.GetInstance().StartLog(LogController.GetInstance().GetNewLogName());
        SceneManager.LoadScene("Game");
    }
}
