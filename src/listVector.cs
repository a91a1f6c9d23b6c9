/*
 * Holds an editable array of 2D points on a GameObject and has no behaviour of its own.
 */
using UnityEngine;

public class listVector : MonoBehaviour{
    public Vector2[] myList;
}
