using UnityEngine;

public class Tetromino : MonoBehaviour
{
    // The prefab this tetromino was made from; its name is what the log records.
    public GameObject type;
    public int rotation;
    public GameObject[] cubes;

    public Vector3 GetPosition()
    {
        return transform.localPosition;
    }
}
