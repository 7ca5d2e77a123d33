/*
 * A network component with one attack flag, canAttack, which starts true.
 */
using Fusion;

public class SoundSyncer : NetworkBehaviour
{
    public bool canAttack = true;
}
