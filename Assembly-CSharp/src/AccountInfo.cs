public static class AccountInfo
{
    public static string username;
    // '&'-separated: flashlight battery, squirt guns, almond water, marshmallows, health kits
    public static string inventory;
    public static bool offlineMode;

    // Equipped skins, by material name
    public static string knifeSkin;
    public static string flashlightSkin;
    public static string squirtGunSkin;
    public static string wallMaskSkin;
}
