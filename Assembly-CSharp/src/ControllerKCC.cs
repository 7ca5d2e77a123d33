/*
 * A network component holding energy use and regeneration rates, with defaults 1 and 0.2.
 */
using Fusion;

public class ControllerKCC : NetworkBehaviour
{
    public float energyConsumptionSpeed = 1f;
    public float energyRegenSpeed = 0.2f;
}
