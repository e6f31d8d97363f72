/*
 * Serializable settings types: Stages holds a list of Stage entries, each with an ID, a mute flag,
 * a music sync mode, lines per level, and fpf and bpm arrays.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
class Stages
{ public List<Stage> settings; }

[System.Serializable]
class Stage
{
    public enum MusicSync { NEVER = 0, EVER, ATLEVEL }

    public uint ID;
    public bool mute;
    public MusicSync syncStatus;
    public uint linesPerLevel;
    public bool bpmChangeEachLine;
    public uint[] fpf;
    public float[] bpm;
}
