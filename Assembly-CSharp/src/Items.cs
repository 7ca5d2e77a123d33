/*
 * Item kinds: held items, consumables, chips, and fixed interactables such as doors, vehicles and
 * terminals.
 */
namespace Gateway.Contracts
{
    public enum Items
    {
        Fists,
        Knife,
        Flashlight,
        SquirtGun,
        AlmondWater,
        GreasyMarshmallows,
        HealthKit,
        Chips,
        Door,
        Vehicle,
        OfficeTerminal
    }
}
