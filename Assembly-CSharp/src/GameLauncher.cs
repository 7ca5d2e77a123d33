using UnityEngine;
using Fusion;

/// <summary>
/// Starts the level: the network runner, then the local player at this spawn point.
/// </summary>
public class GameLauncher : MonoBehaviour
{
    [SerializeField] NetworkObject playerPrefab;

    async void Start()
    {
        CommonVars.netRunner = gameObject.AddComponent<NetworkRunner>();
        await CommonVars.netRunner.StartGame(new StartGameArgs { GameMode = GameMode.Single });
        CommonVars.netRunner.Spawn(playerPrefab, transform.position, transform.rotation, CommonVars.netRunner.LocalPlayer);
    }
}
