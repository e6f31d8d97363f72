/*
 * Tracks cleared lines and the level derived from them, and mirrors both into two UI Text elements
 * found by tag in Awake. GetInstance looks up the scene's Scoring component on first use. AddLines
 * recomputes the level from the running total and records whether that call raised it;
 * IsJustLevelUp reports this until the next AddLines or Reset.
 */
using UnityEngine;
using UnityEngine.UI;

public class Scoring : MonoBehaviour
{
    private Text linesValue, levelValue;
    private uint lines, level;
    private bool justLevelUp;

    private static Scoring instance;
    private Scoring() { }

    public static Scoring GetInstance()
    {
        if (instance == null) instance = FindObjectOfType<Scoring>();
        return instance;
    }

    private void Awake()
    {
        linesValue = GameObject.FindGameObjectWithTag("scorePanelLines").GetComponent<Text>();
        levelValue = GameObject.FindGameObjectWithTag("scorePanelLevel").GetComponent<Text>();
    }

    public void AddLines(uint num) {
        lines += num;
        linesValue.text = lines.ToString();
        uint previous = level;
        // Integer division: at 10 lines per level, going from 19 to 21 lines moves the level from
        // 1 to 2.
        level = lines / StageSettingsController.GetInstance().GetLinesPerLevel();
        justLevelUp = level > previous;
        levelValue.text = level.ToString();
    }

    public bool IsJustLevelUp()
    {
        return justLevelUp;
    }

    public uint GetLines() { return lines; }
    public uint GetLevel() { return level; }

    public void Reset()
    {
        lines = 0;
        linesValue.text = lines.ToString();
        level = 0;
        levelValue.text = level.ToString();
        justLevelUp = false;
    }
}
