/*
 * Plays a repeating rhythm of Tetris sound effects on the menu. The times and sounds lists are
 * paired by index: when the frame countdown reaches zero, it plays sounds[playIdx], reloads the
 * timer from times[playIdx], and advances the index modulo the list length.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuSound : MonoBehaviour
{
    /// <summary>
    /// These are frame counts; one full cycle lasts 30+30+60 three times plus 180, which is 540
    /// frames.
    /// </summary>
    private List<int> times = new List<int>() { 30, 30, 60, 30, 30, 60, 30, 30, 60, 180 };
    private List<TetrisSoundController.SoundFx> sounds = new List<TetrisSoundController.SoundFx>() {
          TetrisSoundController.SoundFx.TOUCH,
          TetrisSoundController.SoundFx.TOUCH,
          TetrisSoundController.SoundFx.DROP,
          TetrisSoundController.SoundFx.TOUCH,
          TetrisSoundController.SoundFx.TOUCH,
          TetrisSoundController.SoundFx.DROP,
          TetrisSoundController.SoundFx.TOUCH,
          TetrisSoundController.SoundFx.TOUCH,
          TetrisSoundController.SoundFx.DROP,
          TetrisSoundController.SoundFx.LINE1 };
    private int playIdx = 0, timer = 0;

    // Start is called before the first frame update
    void Start()
    {
        Debug.Log("sound on menu");
    }

    // Update is called once per frame
    void Update()
    {
        if (timer == 0)
        {
            Debug.Log("play sound");
            TetrisSoundController.GetInstance().PlaySoundEffect(sounds[playIdx]);
            timer = times[playIdx];
            playIdx = (playIdx + 1) % times.Count;
        }
        // Because timer starts at 0, the first sound plays on the first frame, and a reload of 30
        // leaves 30 frames until the next one.
        --timer;
    }
}
