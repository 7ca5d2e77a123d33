/*
 * When the network object spawns, only the copy with input authority passes the account's four
 * equipped skin names to RPC_ImSpawned. UpdateSkins writes four given names into both the skin
 * fields and their cache_ copies.
 */
using Fusion;

public partial class Inventory
{
    public override void Spawned()
    {
        // Tell everyone which skins we have equipped
        if (Object.HasInputAuthority)
            RPC_ImSpawned(new[] { AccountInfo.knifeSkin, AccountInfo.flashlightSkin, AccountInfo.squirtGunSkin, AccountInfo.wallMaskSkin });
    }

    void UpdateSkins(string knife, string flashlight, string squirtGun, string wallMask)
    {
        knifeSkin = cache_knifeSkin = knife;
        flashlightSkin = cache_flashlightSkin = flashlight;
        squirtGunSkin = cache_squirtGunSkin = squirtGun;
        wallMaskSkin = cache_wallMaskSkin = wallMask;
    }
}
