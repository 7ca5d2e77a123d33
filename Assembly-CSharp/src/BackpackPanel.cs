using UnityEngine;
using TMPro;

/// <summary>
/// The backpack panel's buttons: item info, use and drop for the local player's inventory.
/// </summary>
public class BackpackPanel : MonoBehaviour
{
    [HideInInspector] public float maximumDropAmount;
    public TMP_InputField dropAmountField;

    Inventory inventory => CommonVars.ourPlayer.GetComponent<Inventory>();

    // Item buttons pass the item's name
    public void ShowItemInfo(string itemName)
    {
        inventory.ShowItemInfo(itemName);
    }

    public void UseItem()
    {
        inventory.StartCoroutine(inventory.UseItem());
    }

    public void DropItem()
    {
        if (!int.TryParse(dropAmountField.text, out int amount))
            return;

        amount = Mathf.Min(amount, (int)maximumDropAmount);
        if (amount > 0)
            inventory.DropItem(amount);
    }
}
