/*
 * A networked enemy, tagged by kind; an RPC sets or clears the player it attacks.
 */
using Fusion;

public enum EntityType { Smiler }

public class Entity : NetworkBehaviour
{
    public EntityType entityName;
    // The player this entity attacks, if any
    public NetworkObject attackTarget;

    [Rpc]
    public void RPC_SetSmilerAttackState(NetworkObject player, NetworkBool attack, RpcInfo info = default)
    {
        // Clearing removes the target only when it is that same player.
        if (attack)
            attackTarget = player;
        else if (attackTarget == player)
            attackTarget = null;
    }
}
