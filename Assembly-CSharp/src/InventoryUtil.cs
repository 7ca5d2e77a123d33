using System.Collections;
using UnityEngine;
using Fusion;
using Gateway.Contracts;

/// <summary>
/// What the player carries, and the volume it takes in the backpack.
/// </summary>
public class InventoryUtil : NetworkBehaviour
{
    [Networked, Capacity(4)] public NetworkDictionary<Items, int> weapons { get; } = new NetworkDictionary<Items, int>();
    [Networked, Capacity(3)] public NetworkDictionary<Items, int> items { get; } = new NetworkDictionary<Items, int>();

    public float flashlightBattery;
    public float filledVolume;
    public float overallCapacity = 20;

    [Header("Volume of one of each")]
    public float almondWaterVolumeInInventory = 1;
    public float marshmallowVolumeInInventory = 1;
    public float healthKitVolumeInInventory = 2;

    /// <summary>
    /// For the flashlight, amount is battery percent; at 0 the flashlight is gone.
    /// </summary>
    public void RemoveItem(Items item, int amount)
    {
        switch (item)
        {
            case Items.Flashlight:
                flashlightBattery -= amount;
                if (flashlightBattery <= 0)
                {
                    flashlightBattery = 0;
                    weapons.Set(Items.Flashlight, 0);
                }
                break;
            case Items.AlmondWater:
                items.Set(item, items.Get(item) - amount);
                filledVolume -= amount * almondWaterVolumeInInventory;
                UIStuff.almondWaterAmountText.text = items.Get(item).ToString();
                break;
            case Items.GreasyMarshmallows:
                items.Set(item, items.Get(item) - amount);
                filledVolume -= amount * marshmallowVolumeInInventory;
                UIStuff.marshmallowAmountText.text = items.Get(item).ToString();
                break;
            case Items.HealthKit:
                items.Set(item, items.Get(item) - amount);
                filledVolume -= amount * healthKitVolumeInInventory;
                UIStuff.healthKitAmountText.text = items.Get(item).ToString();
                break;
        }

        UIStuff.backpackCapacityBar.fillAmount = filledVolume / overallCapacity;
        StartCoroutine(SyncInventorySilently());
    }

    /// <summary>
    /// Saves the inventory to the account in the format Inventory reads at start, at the end of
    /// the frame, once the caller has finished changing it.
    /// </summary>
    public IEnumerator SyncInventorySilently()
    {
        yield return CommonVars.oneFrame;
        AccountInfo.inventory = string.Join("&",
            weapons.Get(Items.Flashlight) == 1 ? flashlightBattery : 0,
            weapons.Get(Items.SquirtGun),
            items.Get(Items.AlmondWater),
            items.Get(Items.GreasyMarshmallows),
            items.Get(Items.HealthKit));
    }
}
