/*
 * When the network object spawns, this clones the character model under the player and keeps the
 * clone's Animator. It then passes three hip pockets, the animator and the female flag to the
 * sibling Inventory for its item visuals.
 */
using UnityEngine;
using Fusion;

public class CharacterCustomizationHandler : NetworkBehaviour
{
    [SerializeField] GameObject characterModel;
    public bool female;
    [HideInInspector] public Animator myAnimator;

    public override void Spawned()
    {
        // Put the character on and hand its pockets and hands to the inventory
        GameObject character = Instantiate(characterModel, transform);
        myAnimator = character.GetComponent<Animator>();

        Inventory inventory = GetComponent<Inventory>();
        // These paths must match the model's bone names, because Find returns null for a name it
        // does not find.
        inventory.knifePocket = character.transform.Find("Armature/Hips/Knife Pocket").gameObject;
        inventory.flashlightPocket = character.transform.Find("Armature/Hips/Flashlight Pocket").gameObject;
        inventory.almondWaterPocket = character.transform.Find("Armature/Hips/Almond Water Pocket").gameObject;
        inventory.SpawnItemVisuals(myAnimator, female);
    }
}
