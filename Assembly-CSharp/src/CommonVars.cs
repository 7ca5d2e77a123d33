/*
 * Shared statics read across scripts: the local player, the input manager, the network runner,
 * cached yield instructions, flags for chat, death and terminal use, and the current weapon.
 */
using UnityEngine;
using Fusion;
using Gateway.Contracts;

public static class CommonVars
{
    public static Player ourPlayer;
    public static InputManager inputManager;
    public static NetworkRunner netRunner;
    public static readonly WaitForEndOfFrame oneFrame = new WaitForEndOfFrame();
    public static readonly WaitForSeconds oneSec = new WaitForSeconds(1);
    public static bool chatOpen;
    public static bool died;
    public static bool usingTerminal;
    public static Items ourCurrentWeapon;
}
