/*
 * Posts a Wwise event named "Play_" plus the effect's name on the first TetrisSoundController in
 * the scene, found lazily, and logs each effect through LogController.
 */
using UnityEngine;

public class TetrisSoundController : MonoBehaviour
{
    public enum SoundFx { TOUCH, DROP, LINE1 }

    private static TetrisSoundController instance;
    private TetrisSoundController() { }

    public static TetrisSoundController GetInstance()
    {
        if (instance == null) instance = FindObjectOfType<TetrisSoundController>();
        return instance;
    }

    public void PlaySoundEffect(SoundFx fx)
    {
        AkSoundEngine.PostEvent("Play_" + fx, gameObject);
        LogController.GetInstance().SoundFxEvent(fx);
    }
}
