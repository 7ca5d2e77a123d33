/// <summary>
/// Holds the English UI messages as static strings: action hints, the amount label, and alerts for
/// a full backpack, item limits, too many chips or drops, offline-only features, locked doors,
/// someone else's or a full vehicle, already-full health, too few items, no room to drop and the
/// knife that can't be dropped. They are plain static fields rather than constants, so any code can
/// reassign them at run time.
/// </summary>
public static class LangStrings
{
    public static string hintPick = "Pick up";
    public static string hintUse = "Use";
    public static string amount = "Amount: ";
    public static string inventoryCapacityAlert = "Your backpack is full.";
    public static string errorHaveItemMaximumReached = "You already have the maximum of this item.";
    public static string errorTooManyChipsCollected = "You have collected too many chips.";
    public static string errorTooManyItemsDroppedInThisLevel = "Too many items have been dropped in this level.";
    public static string errorFeatureNotAvailableInOfflineModeTitle = "Offline mode";
    public static string errorFeatureNotAvailableInOfflineModeText = "This feature is not available in offline mode.";
    public static string notifThisDoorIsLocked = "This door is locked.";
    public static string youAreNotTheOwnerMessage = "You are not the owner of this vehicle.";
    public static string vehicleFullCapacityMessage = "This vehicle is full.";
    public static string healthAlreadyFullTitle = "Health is full";
    public static string healthAlreadyFullMessage = "Your health is already full. Use it anyway?";
    public static string NoItemAlert = "You don't have enough of this item.";
    public static string NoDropSpaceAlert = "There is no space to drop this here.";
    public static string cantDropKnifeAlert = "You can't drop the knife.";
}
