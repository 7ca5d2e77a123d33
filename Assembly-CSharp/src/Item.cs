using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Localization;
using Fusion;
using Gateway.Contracts;

/// <summary>
/// Anything in the level the player can look at: collectibles, doors, vehicles and terminals.
/// </summary>
public class Item : NetworkBehaviour
{
    public Items itemName;
    public LocalizedString itemDisplayName;
    // Count for stacks, percent for the flashlight
    [Networked] public float charge { get; set; }
    public float volumeInInventory = 1;
    public bool collectible;
    public GameObject outline;
    // Owner of a vehicle, or the access of a door
    public string access;

    [Header("Doors")]
    public bool isExit;
    public bool locked;
    public string nextLevel;
    public Transform doorTeleportTarget;

    [Header("Vehicles")]
    public Transform[] seats;
    [Networked] public NetworkBool hasADriver { get; set; }

    [Header("Office Terminal")]
    public GameObject terminalScreen;

    [Rpc]
    public void RPC_KillYourselfRightNow(RpcInfo info = default)
    {
        Runner.Despawn(Object);
    }

    // Opens the terminal, or closes it from its close button
    public void ToggleTerminal()
    {
        CommonVars.usingTerminal = !CommonVars.usingTerminal;
        terminalScreen.SetActive(CommonVars.usingTerminal);
        Cursor.lockState = CommonVars.usingTerminal ? CursorLockMode.None : CursorLockMode.Locked;
        Cursor.visible = CommonVars.usingTerminal;
    }

    public void ExitThePlayerFromThisLevel()
    {
        SceneManager.LoadScene(nextLevel);
    }
}
