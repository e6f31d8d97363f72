/*
 * Loads per-stage music and speed settings from the StagesSettings text resource and answers
 * lookups against the entry for the current dynamic stage. The dynamic stage follows the
 * application's stage, except that TETRIS_HINDER and TETRIS_HELP start on APPLE and PEAR, and
 * DynamicStageChange moves them to ORANGE and BANANA or back. GetNextBpm and GetNextFpf map a
 * cleared-line count to a value, clamp to the last array entry, and report each change to
 * LogController.
 */
using System;
using UnityEngine;

public class StageSettingsController
{
    private TextAsset stageSettingFile;
    private Stages stages; 

    private uint lastFpf;
    private float lastBpm;

    /// <summary>
    /// Its integer value is used as the index into stages.settings, so the settings list must hold
    /// an entry at each StageId value in use.
    /// </summary>
    private Data.StageId dynamicStage;

    private static StageSettingsController instance;
    private StageSettingsController()
    {
        
        Awake();
    }
    public static StageSettingsController GetInstance()
    {
        if (instance == null)
        {
            instance = new StageSettingsController();
        }

        return instance;
    }

    /// <summary>
    /// An ordinary method run once from the constructor. It reads the application's stage at that
    /// moment and sets the target frame rate to 60.
    /// </summary>
    void Awake()
    {
        stageSettingFile = Resources.Load<TextAsset>("StagesSettings");
        stages = JsonUtility.FromJson<Stages>(stageSettingFile.text);

        Application.targetFrameRate = 60;

        Data.StageId stage = ApplicationController.GetInstance().GetStage();
        switch (stage)
        {
            case Data.StageId.TETRIS_HINDER:
                dynamicStage = Data.StageId.TETRIS_APPLE;
                break;
            case Data.StageId.TETRIS_HELP:
                dynamicStage = Data.StageId.TETRIS_PEAR;
                break;
            default:
                dynamicStage = stage;
                break;
        }
    }

    public int GetCurrentStage() {
        return (int) ApplicationController.GetInstance().GetStage();
    }

    public int GetDynamicStage()
    {
        return (int) dynamicStage;
    }

    public uint GetLinesPerLevel() {
        return stages.settings[GetDynamicStage()].linesPerLevel;
    }

    public float GetNextBpm(uint line) {

        float result;

        // does not make sense to update bmp if we are mute, but we keep it for logging purposes 
        // (it will not be played)
        if (stages.settings[GetDynamicStage()].mute == true) {
            result = 0;
        } else if (stages.settings[GetDynamicStage()].bpmChangeEachLine == true) {
            result = stages.settings[GetDynamicStage()].bpm[Math.Min(line, stages.settings[GetDynamicStage()].bpm.Length-1)];
        } else {
            uint level = line / stages.settings[GetDynamicStage()].linesPerLevel;
            result = stages.settings[GetDynamicStage()].bpm[Math.Min(level, stages.settings[GetDynamicStage()].bpm.Length-1)];
        }

        if (lastBpm != result) {
            lastBpm = result;
            LogController.GetInstance().BpmChange( result );
        }
        Debug.Log("line=" + line + " bpm=" + result);
        return result;
    }

    /// <summary>
    /// Uses the same level lookup as GetNextBpm, against fpf, and logs changes through FpfChange.
    /// linesPerLevel must be non-zero and the fpf array non-empty.
    /// </summary>
    public uint GetNextFpf(uint line) {
        uint level = line / stages.settings[GetDynamicStage()].linesPerLevel;
        uint result = stages.settings[GetDynamicStage()].fpf[Math.Min(level, stages.settings[GetDynamicStage()].fpf.Length-1)];

        if (lastFpf != result) {
            lastFpf = result;
            LogController.GetInstance().FpfChange( result );
        }

        return result;
    }

    public bool IsEverSync() {
        return stages.settings[GetDynamicStage()].syncStatus == Stage.MusicSync.EVER;
    }

    public  bool IsAtLevelSync() {
        return stages.settings[GetDynamicStage()].syncStatus == Stage.MusicSync.ATLEVEL;

    }

    public bool IsMute() {
        return stages.settings[GetDynamicStage()].mute;
    }

    public bool IsStage(Data.StageId stage) {
        return stage == ApplicationController.GetInstance().GetStage();
    }

    /// <summary>
    /// second picks the second stage of the HINDER or HELP pair. Any other stage resets to the
    /// application's stage.
    /// </summary>
    public void DynamicStageChange(bool second)
    {   
        Data.StageId stage = ApplicationController.GetInstance().GetStage();
        switch (stage)
        {
            case Data.StageId.TETRIS_HINDER:
                if (second)
                    dynamicStage = Data.StageId.TETRIS_ORANGE;
                else
                     dynamicStage = Data.StageId.TETRIS_APPLE;
                break;
            case Data.StageId.TETRIS_HELP:
                if (second)
                    dynamicStage = Data.StageId.TETRIS_BANANA;
                else
                    dynamicStage = Data.StageId.TETRIS_PEAR;
                break;
            default:
                dynamicStage = stage;
                break;
        }
    }

}
