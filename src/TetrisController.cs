using UnityEngine;

public class TetrisController : MonoBehaviour
{
    /// <summary>
    /// LogController.Action casts a Move straight to its EventType, so this order must match.
    /// </summary>
    public enum Move
    {
        DROP,
        DOWN,
        LEFT,
        RIGHT,
        CLOCK,
        COUNTER
    }
}
