/*
 * Exposes a single serialized GUIStyle that can be edited in the Inspector.
 */
using UnityEngine;

public class SingleGUIStyle : MonoBehaviour {
    public GUIStyle style;
}
