/*
 * Holds a public four-value drop state, including the in-between Enabling and Disabling steps; the
 * class has no logic of its own.
 */
using UnityEngine;

public class DroppableObject : MonoBehaviour
{
    public DropState currentState;
    public enum DropState
    {
        Disabled,
        Enabling,
        Enabled,
        Disabling
    }
}
