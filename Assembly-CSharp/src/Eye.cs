using UnityEngine;

public enum EyeState { Normal, Item, DarkArea, Drug }

/// <summary>
/// What the player's eye shows: what it looks at, darkness or a drug.
/// </summary>
public class Eye : MonoBehaviour
{
    public EyeState currentState;

    public void Be(EyeState state)
    {
        currentState = state;
    }
}
