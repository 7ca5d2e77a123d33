/*
 * Registers itself in CommonVars on Awake and reports single-frame key presses: E for use, Tab for
 * inventory, Q for switch weapons, H for horn.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
    public bool onScreenInput;

    public bool use => Input.GetKeyDown(KeyCode.E);
    public bool inventory => Input.GetKeyDown(KeyCode.Tab);
    public bool switchWeapons => Input.GetKeyDown(KeyCode.Q);
    public bool horn => Input.GetKeyDown(KeyCode.H);

    void Awake()
    {
        CommonVars.inputManager = this;
    }
}
