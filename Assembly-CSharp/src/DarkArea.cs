using UnityEngine;

/// <summary>
/// Tells the local player's inventory while the player is inside this area's collider, and when
/// the player leaves it.
/// </summary>
public class DarkArea : MonoBehaviour
{
    bool playerInside;

    void Update()
    {
        if (!CommonVars.ourPlayer || !CommonVars.ourPlayer.gameStarted)
            return;

        bool inside = GetComponent<Collider>().bounds.Contains(CommonVars.ourPlayer.transform.position);
        if (inside)
            CommonVars.ourPlayer.GetComponent<Inventory>().InDarkArea();
        else if (playerInside)
            CommonVars.ourPlayer.GetComponent<Inventory>().OutOfDarkArea();

        playerInside = inside;
    }
}
