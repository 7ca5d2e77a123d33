/*
 * Runs the local player's inventory on a networked Fusion player. Start fills the backpack from
 * the '&'-separated account inventory string. Update turns each frame's input into weapon cycling,
 * a short raycast for items, item pickup, door, terminal and vehicle use, or an attack, and
 * FixedUpdateNetwork drains the flashlight battery. Counts, battery and volumes live in the
 * InventoryUtil component, and the UIStuff texts and bars are rewritten after each change.
 * Held-weapon, lamp and animation changes go through RPCs so every client shows them, while
 * coroutines hold the usingItem, doingAnimation and cooldown flags for fixed waits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Fusion;
using TMPro;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using Gateway.Contracts;

public partial class Inventory : NetworkBehaviour
{
    /// <summary>
    /// The knife visual prefab is instantiated under the right-hand bone by SpawnItemVisuals. The
    /// name and description below feed the backpack info panel in ShowItemInfo.
    /// </summary>
    [Header("Knife")]
    [SerializeField] GameObject knifeVisualPrefab;
    [SerializeField] LocalizedString knifeName;
    [SerializeField] LocalizedString knifeDescription;

    /// <summary>
    /// The item prefab here is what DropItem spawns in the world, and the visual prefab is the
    /// model held in the right hand.
    /// </summary>
    [Header("Flashlight")]
    [SerializeField] Item flashlightItemPrefab;
    [SerializeField] GameObject flashlightVisualPrefab;
    [SerializeField] Color flashlightEmission;
    [SerializeField] LocalizedString flashlightName;
    [SerializeField] LocalizedString flashlightDescription;

    [Header("Almond Water")]
    [SerializeField] Item almondWaterItemPrefab;
    /// <summary>
    /// Instantiated under the left-hand bone and shown only while PlayingAnimation runs the drink,
    /// with almondWaterPocket hidden at the same time.
    /// </summary>
    [SerializeField] GameObject almondWaterVisualPrefab;
    [SerializeField] LocalizedString almondWaterName;
    [SerializeField] LocalizedString almondWaterDescription;
    /// <summary>
    /// Played through mySource when the drink animation starts.
    /// </summary>
    [SerializeField] AudioClip almondWaterClip;

    /// <summary>
    /// Health kits have no held model, so PlayingAnimation only fires the animator trigger and
    /// plays this clip.
    /// </summary>
    [Header("Health Kit")]
    [SerializeField] Item healthKitItemPrefab;
    [SerializeField] LocalizedString healthKitName;
    [SerializeField] LocalizedString healthKitDescription;
    [SerializeField] AudioClip healthKitClip;

    [Header("Marshmallow")]
    [SerializeField] Item marshmallowItemPrefab;
    /// <summary>
    /// Instantiated under the left hand next to the almond water model and shown only during the
    /// eating animation.
    /// </summary>
    [SerializeField] GameObject marshmallowVisualPrefab;
    [SerializeField] LocalizedString marshmallowName;
    [SerializeField] LocalizedString marshmallowDescription;
    [SerializeField] AudioClip marshmallowClip;

    /// <summary>
    /// Materials are matched by their name against the networked knifeSkin and flashlightSkin
    /// strings in LoadSkinsAfterASecond, and the match is put on both the hand model and its pocket
    /// copy.
    /// </summary>
    [Header("Skins")]
    [SerializeField] Material[] skins;

    /// <summary>
    /// Update's use ray is cast against the interactables layers. A hit then counts only if a line
    /// from the camera to a point one unit above the hit object's origin crosses nothing in
    /// blockables. DropItem probes the four drop directions against dropBlockables.
    /// </summary>
    [Header("Raycasting Layers")]
    [SerializeField] LayerMask interactables;
    [SerializeField] LayerMask blockables;
    [SerializeField] LayerMask dropBlockables;

    [Header("Sounds")]
    [SerializeField] AudioSource mySource;
    /// <summary>
    /// Every clip here is played by swapping mySource.clip and calling Play, so a new sound cuts
    /// off whatever that source was playing.
    /// </summary>
    [SerializeField] AudioClip grabClip;
    [SerializeField] AudioClip doorOpenAndCloseClip;
    [SerializeField] AudioClip elevatorClip;
    [SerializeField] AudioClip hornClip;

    /// <summary>
    /// The grab icon replaces the weapon icon while an interactable is in view. Update swaps it
    /// back through UpdateWeaponIcon only when the icon still shows the grab sprite.
    /// </summary>
    [Header("Attack/Use Icons")]
    [SerializeField] Sprite grabItemIcon;
    [SerializeField] Sprite knifeIcon;
    [SerializeField] Sprite fistIcon;
    [SerializeField] Sprite flashlightIcon;
    [SerializeField] Sprite squirtGunIcon;

    /// <summary>
    /// The weapon in hand is replicated through Fusion. It also picks which icon, cooldown length
    /// and fire behaviour apply.
    /// </summary>
    [Networked]
    Items equippedWeapon { get; set; }

    /// <summary>
    /// Read by LoadSkinsAfterASecond a second after the visuals spawn, so each client can put the
    /// owner's chosen materials on the knife and flashlight.
    /// </summary>
    [Networked] string knifeSkin { get; set; }
    [Networked] string flashlightSkin { get; set; }
    [Networked] string squirtGunSkin { get; set; }
    [Networked] string wallMaskSkin { get; set; }

    int equippedWeaponIndex { get; set; }

    /// <summary>
    /// SpawnItemVisuals fills in the hand models. Each pocket object is switched on whenever its
    /// hand model is switched off, so an item shows either in the hand or in the pocket.
    /// </summary>
    [HideInInspector] public GameObject knifeVisual;
    [HideInInspector] public GameObject flashlightVisual;
    [HideInInspector] public GameObject almondWaterVisual;
    [HideInInspector] public GameObject knifePocket;
    [HideInInspector] public GameObject flashlightPocket;
    [HideInInspector] public GameObject almondWaterPocket;
    [HideInInspector] public GameObject greasyMarshmallowsVisual;
    /// <summary>
    /// The flashlight's first child; whether it is active is the lamp state that Update, the RPCs
    /// and FixedUpdateNetwork all read.
    /// </summary>
    [HideInInspector] public GameObject flashlightLight;
    [HideInInspector] public Animator playerSkin;
    /// <summary>
    /// Found by path in Start and used as the origin and direction of the item raycast.
    /// </summary>
    Transform cameraTran;
    /// <summary>
    /// Reused by every Update raycast and then read to find the Item under the cursor.
    /// </summary>
    RaycastHit hitInfo;
    /// <summary>
    /// Set the first time an interactable is seen and never cleared afterwards. From then on, every
    /// frame with nothing in view clears the outline, the action text and the eye state.
    /// </summary>
    bool shownOnce;
    AudioSource flashlightSource;
    RandomSoundPlayer2000 swooshSource;
    /// <summary>
    /// True while AttackCooldown waits. The owner passes it to the fire RPC so another cooldown is
    /// not started on top of it.
    /// </summary>
    bool attackCooldown;
    /// <summary>
    /// Set by Horn for half a second so holding the horn key does not restart the clip every frame.
    /// </summary>
    bool hornCooldown;
    /// <summary>
    /// Cached waits, created once in Start and reused by the coroutines for each attack, horn or
    /// item use.
    /// </summary>
    WaitForSeconds knifeCooldownAmount;
    WaitForSeconds flashlightCooldownAmount;
    WaitForSeconds hornCooldownAmount;
    WaitForSeconds fistsCooldownAmount;
    WaitForSeconds drinkingWait;
    WaitForSeconds marshmallowAnimWait;
    WaitForSeconds healthkitAnimWait;
    WaitForSeconds marshmallowWait;
    Eye eye;
    /// <summary>
    /// True while PlayingAnimation waits. It blocks weapon switching, raycasting and attacking in
    /// Update, and it pauses the battery drain in FixedUpdateNetwork.
    /// </summary>
    bool usingItem;
    /// <summary>
    /// The item's display name such as "Almond Water", set by ShowItemInfo. UseItem reads it, and
    /// so does DropItem when called with its default item argument.
    /// </summary>
    string currentItem;
    /// <summary>
    /// Holds the Item that DropItem spawned last, so its charge and transform can be set right
    /// after spawning.
    /// </summary>
    Item tempItem;
    public bool inDarkArea;
    /// <summary>
    /// Battery percent drained per second while the lamp is lit. At 0.5, a full 100% lasts 200
    /// seconds of lamp time.
    /// </summary>
    public float batteryDrainingSpeed = 0.5f;
    /// <summary>
    /// Holds the weapon and item counts, the flashlight battery, the filled and overall volume, and
    /// the per-item volumes that every pickup, use and drop reads and changes.
    /// </summary>
    InventoryUtil ThingsInInventory;
    /// <summary>
    /// The Item the ray hit most recently. It is kept after the ray leaves so its outline can be
    /// switched off.
    /// </summary>
    Item itemInView;
    ObjectSpawner spawner;
    /// <summary>
    /// Guards PlayingAnimation so a second animation request is ignored until the current one's
    /// wait ends.
    /// </summary>
    bool doingAnimation;
    /// <summary>
    /// The outline currently lit, kept so that only one collectible is outlined at a time.
    /// </summary>
    GameObject previousOutline;

    //Textures
    Material flashlightMat;

    // Skin Caches
    string cache_knifeSkin;
    string cache_flashlightSkin;
    string cache_squirtGunSkin;
    string cache_wallMaskSkin;

    /// <summary>
    /// Runs as a coroutine so the owning client can wait for the game to start before touching the
    /// action text. Every client still gets its components and waits set.
    /// </summary>
    IEnumerator Start()
    {
        // The animator comes from the character customization component. Update and
        // FixedUpdateNetwork do nothing while it is missing.
        playerSkin = GetComponent<CharacterCustomizationHandler>().myAnimator;

        // Get components
        flashlightLight = flashlightVisual.transform.GetChild(0).gameObject;
        // Renderer.material gives this renderer its own material instance, so toggling emission
        // lights only this flashlight and not others sharing the asset.
        flashlightSource = flashlightVisual.GetComponent<AudioSource>();
        flashlightMat = flashlightVisual.GetComponent<Renderer>().material;
        // The lamp starts dark: black emission with the emission keyword off, matching the
        // inactive light child.
        flashlightMat.SetColor("_EmissionColor", Color.black);
        flashlightMat.DisableKeyword("_EMISSION");
        spawner = FindObjectOfType<ObjectSpawner>();
        // Found by child path, so the raycast fails if the camera hierarchy is renamed.
        cameraTran = transform.Find("Camera Root/Look Root/Player Camera");
        swooshSource = GetComponent<RandomSoundPlayer2000>();
        eye = GetComponent<Eye>();
        ThingsInInventory = GetComponent<InventoryUtil>();

        // Set waits
        fistsCooldownAmount = new WaitForSeconds(1.5f);
        knifeCooldownAmount = new WaitForSeconds(2f);
        flashlightCooldownAmount = new WaitForSeconds(0.2f);
        hornCooldownAmount = new WaitForSeconds(0.5f);
        drinkingWait = new WaitForSeconds(5f);
        marshmallowAnimWait = new WaitForSeconds(4f);
        healthkitAnimWait = new WaitForSeconds(3f);
        marshmallowWait = new WaitForSeconds(30f);

        // Only the client controlling this player fills the inventory and the HUD. Other clients
        // keep an empty InventoryUtil for this player.
        if (Object.HasInputAuthority)
        {
            //Total Chips
            UIStuff.totalChipsText.text = CommonVars.ourPlayer.score.ToString("N0");

            // Show the action box in case it was hidden by the start screen/darkness/smiler
            yield return new WaitUntil(() => CommonVars.ourPlayer.gameStarted);
            UIStuff.actionText.gameObject.SetActive(true);

            // Wait one frame then empty it
            yield return CommonVars.oneFrame;
            // In the scenes named here, the action text is emptied one frame after it is shown. In
            // other scenes it keeps whatever text it already holds.
            if (SceneManager.GetActiveScene().name == "The Hub" || SceneManager.GetActiveScene().name == "The Manila Room" || SceneManager.GetActiveScene().name == "Level 6" || SceneManager.GetActiveScene().name == "Level 12" || SceneManager.GetActiveScene().name == "Level 202" || SceneManager.GetActiveScene().name == "Level 69")
                UIStuff.actionText.text = "";

            // Give things to player
            ThingsInInventory.weapons.Add(Items.Fists, 1);
            // Fists and the knife are always held at a count of 1. The later fields come from the
            // account inventory string.
            ThingsInInventory.weapons.Add(Items.Knife, 1);
            // The account string holds five '&'-separated fields: flashlight battery, squirt gun
            // count, almond water, marshmallows and health kits. For example "75&1&3&0&2" gives a
            // flashlight at 75%, one squirt gun, three almond waters, no marshmallows and two
            // health kits. A missing field throws IndexOutOfRangeException, and a non-numeric
            // field throws FormatException.
            ThingsInInventory.weapons.Add(Items.SquirtGun, int.Parse(AccountInfo.inventory.Split('&')[1]));

            // The text "0" in the battery field means no flashlight: its weapon count is set to 0
            // and the battery is left as it was.
            if (AccountInfo.inventory.Split('&')[0] != "0")
            {
                ThingsInInventory.weapons.Add(Items.Flashlight, 1);
                // A stored battery over 100 is capped at 100, so "130" loads as 100%.
                ThingsInInventory.flashlightBattery = float.Parse(AccountInfo.inventory.Split('&')[0]);
                if (ThingsInInventory.flashlightBattery > 100)
                    ThingsInInventory.flashlightBattery = 100;

                // The bar fills by battery over 100, so 75% gives a fill of 0.75.
                UIStuff.batteryBar.fillAmount = ThingsInInventory.flashlightBattery / 100;
            }
            else
                ThingsInInventory.weapons.Add(Items.Flashlight, 0);

            ThingsInInventory.items.Add(Items.AlmondWater, int.Parse(AccountInfo.inventory.Split('&')[2]));
            ThingsInInventory.items.Add(Items.GreasyMarshmallows, int.Parse(AccountInfo.inventory.Split('&')[3]));
            ThingsInInventory.items.Add(Items.HealthKit, int.Parse(AccountInfo.inventory.Split('&')[4]));

            // Filled volume is each consumable count times its per-unit volume. Weapons take no
            // space here, so with three almond waters at volume 2 this line adds 6.
            ThingsInInventory.filledVolume += ThingsInInventory.items.Get(Items.AlmondWater) * ThingsInInventory.almondWaterVolumeInInventory;
            ThingsInInventory.filledVolume += ThingsInInventory.items.Get(Items.GreasyMarshmallows) * ThingsInInventory.marshmallowVolumeInInventory;
            ThingsInInventory.filledVolume += ThingsInInventory.items.Get(Items.HealthKit) * ThingsInInventory.healthKitVolumeInInventory;

            UIStuff.flashlightChargeText.text = ThingsInInventory.flashlightBattery.ToString("N0") + "%";
            UIStuff.batteryPercentage.text = ThingsInInventory.flashlightBattery.ToString("N0") + "%";
            UIStuff.almondWaterAmountText.text = ThingsInInventory.items.Get(Items.AlmondWater).ToString();
            UIStuff.marshmallowAmountText.text = ThingsInInventory.items.Get(Items.GreasyMarshmallows).ToString();
            UIStuff.healthKitAmountText.text = ThingsInInventory.items.Get(Items.HealthKit).ToString();
            // The capacity bar shows the filled share of overall capacity, e.g. 6 of 20 gives a
            // fill of 0.3.
            UIStuff.backpackCapacityBar.fillAmount = ThingsInInventory.filledVolume / ThingsInInventory.overallCapacity;
        }
    }

    void Update()
    {
        // Input is ignored for other players, before the skin exists or the game starts, while
        // dead or at a terminal, and while chat is open unless on-screen input is in use.
        if (!Object.HasInputAuthority || !playerSkin || !CommonVars.ourPlayer.gameStarted || (CommonVars.chatOpen && !CommonVars.inputManager.onScreenInput) || CommonVars.died || CommonVars.usingTerminal)
            return;

        // Horn
        if (CommonVars.inputManager.horn && !string.IsNullOrEmpty(CommonVars.ourPlayer.inAVehicle) && !hornCooldown)
            if (SceneManager.GetActiveScene().name != "Level 3")
                RPC_Horn();

        // The horn check above still runs in a vehicle, but nothing below it does. That includes
        // the backpack, switching, pickups and attacks, both while in a vehicle and while
        // wasInACar is set.
        if (!string.IsNullOrEmpty(CommonVars.ourPlayer.inAVehicle) || CommonVars.ourPlayer.wasInACar)
            return;

        // Inventory
        if (CommonVars.inputManager.inventory && !CommonVars.died && !UIStuff.yesNoPanel.activeInHierarchy)
        {
            // The inventory key toggles the backpack and closes the emote panel. The camera
            // rotation lock follows whether the backpack is now open.
            UIStuff.backpackPanel.SetActive(!UIStuff.backpackPanel.activeInHierarchy);
            UIStuff.emotePanel.SetActive(false);
            CommonVars.ourPlayer.SetCameraRotationLockState(UIStuff.backpackPanel.activeInHierarchy);

            // Mouse
            if (!CommonVars.inputManager.onScreenInput)
            {
                // With mouse input, an open backpack frees and shows the cursor. The visible
                // cursor is what the next check reads to block world interaction while the
                // backpack is open.
                Cursor.lockState = UIStuff.backpackPanel.activeInHierarchy ? CursorLockMode.None : CursorLockMode.Locked;
                Cursor.visible = UIStuff.backpackPanel.activeInHierarchy;
            }
        }

        // If these exist and we're not in the menu
        // Cursor should only be visible when the backpack is open
        // If it's visible it means the player's using the backpack
        // So when it's visible they CANNOT pickup items in the level
        if (!usingItem && (!Cursor.visible || CommonVars.inputManager.onScreenInput))
        {
            // Switch weapons
            if (CommonVars.inputManager.switchWeapons || Input.GetAxis("Mouse ScrollWheel") > 0f)
            {
                // The switch key or scrolling up moves forward through Fists, Knife, Flashlight,
                // SquirtGun and back to Fists. A weapon is skipped unless its count is exactly 1,
                // so with no flashlight the knife goes to the squirt gun or to fists.
                switch (equippedWeapon)
                {
                    case Items.Fists:
                        equippedWeapon = Items.Knife;
                        break;

                    case Items.Knife:
                        if (ThingsInInventory.weapons.Get(Items.Flashlight) == 1)
                            equippedWeapon = Items.Flashlight;
                        else if (ThingsInInventory.weapons.Get(Items.SquirtGun) == 1)
                            equippedWeapon = Items.SquirtGun;
                        else
                            equippedWeapon = Items.Fists;
                        break;

                    case Items.Flashlight:
                        if (ThingsInInventory.weapons.Get(Items.SquirtGun) == 1)
                            equippedWeapon = Items.SquirtGun;
                        else
                            equippedWeapon = Items.Fists;
                        break;

                    case Items.SquirtGun:
                        equippedWeapon = Items.Fists;
                        break;
                }

                // The new weapon is sent to every client together with the lamp state from before
                // the switch, so the RPC can release Smilers if the lamp was lit.
                RPC_UpdateVisualBasedOnEquippedWeapon(equippedWeapon, flashlightLight.activeInHierarchy);
            }
            // Scrolling down walks the same ring backwards, again skipping a flashlight or squirt
            // gun whose count is not 1. For example, Fists with no squirt gun goes to the
            // flashlight, or to the knife if there is no flashlight either.
            if (Input.GetAxis("Mouse ScrollWheel") < 0f)
            {
                switch (equippedWeapon)
                {
                    case Items.Flashlight:
                        equippedWeapon = Items.Knife;
                        break;

                    case Items.Knife:
                        equippedWeapon = Items.Fists;
                        break;

                    case Items.Fists:
                        if (ThingsInInventory.weapons.Get(Items.SquirtGun) == 1)
                            equippedWeapon = Items.SquirtGun;
                        else if (ThingsInInventory.weapons.Get(Items.Flashlight) == 1)
                            equippedWeapon = Items.Flashlight;
                        else
                            equippedWeapon = Items.Knife;
                        break;

                    case Items.SquirtGun:
                        if (ThingsInInventory.weapons.Get(Items.Flashlight) == 1)
                            equippedWeapon = Items.Flashlight;
                        else
                            equippedWeapon = Items.Knife;
                        break;
                }

                RPC_UpdateVisualBasedOnEquippedWeapon(equippedWeapon, flashlightLight.activeInHierarchy);
            }

            // Raycast
            if (Physics.Raycast(cameraTran.position, cameraTran.forward, out hitInfo, 2, interactables) && !Physics.Linecast(cameraTran.position, hitInfo.collider.transform.position + Vector3.up, blockables))
            {
                // Marks that an interactable has been seen, which turns on the clearing branch
                // below for later frames with nothing in view.
                shownOnce = true;
                UIStuff.useOrAttackIcon.sprite = grabItemIcon;
                // The eye is switched only when it is not already in the Item state, so the state
                // is not reset every frame while looking at the same thing.
                if (eye.currentState != EyeState.Item)
                    eye.Be(EyeState.Item);

                // Get item
                itemInView = hitInfo.collider.gameObject.GetComponent<Item>() ? hitInfo.collider.gameObject.GetComponent<Item>() : hitInfo.collider.transform.parent.gameObject.GetComponent<Item>();
                // The Item may sit on the hit collider or on its parent. Only collectibles get an
                // outline, and the previous outline is switched off before the new one is lit.
                if (itemInView.collectible && !itemInView.outline.activeInHierarchy)
                {
                    if (previousOutline)
                        previousOutline.SetActive(false);

                    previousOutline = itemInView.outline;
                    previousOutline.SetActive(true);
                }

                // Show the name of item in view
                if (!itemInView.itemDisplayName.IsEmpty && !string.IsNullOrEmpty(itemInView.itemDisplayName.GetLocalizedString()))
                {
                    // The label shows the access value in parentheses if one is set. Flashlights
                    // and squirt guns show their charge as a percent, and other items add their
                    // count only when it is above 1. Doors get no use hint. With the Persian
                    // locale the hint goes after the name instead of before it.
                    if (!string.IsNullOrEmpty(itemInView.access))
                        UIStuff.actionText.text = itemInView.itemDisplayName.GetLocalizedString() + " (" + itemInView.access + ")";
                    else if (itemInView.itemName == Items.Flashlight || itemInView.itemName == Items.SquirtGun)
                        UIStuff.actionText.text = LocalizationSettings.SelectedLocale.LocaleName == "Persian (fa)" ? itemInView.itemDisplayName.GetLocalizedString() + " (" + itemInView.charge.ToString("N0") + "%) " + LangStrings.hintPick : LangStrings.hintPick + " " + itemInView.itemDisplayName.GetLocalizedString() + " (" + itemInView.charge.ToString("N0") + "%)";
                    else if (itemInView.collectible)
                        UIStuff.actionText.text = LocalizationSettings.SelectedLocale.LocaleName == "Persian (fa)" ? itemInView.itemDisplayName.GetLocalizedString() + (itemInView.charge > 1 ? " (" + itemInView.charge + ")" : "") + " " + LangStrings.hintPick : LangStrings.hintPick + " " + itemInView.itemDisplayName.GetLocalizedString() + (itemInView.charge > 1 ? " (" + itemInView.charge + ")" : "");
                    else
                        UIStuff.actionText.text = LocalizationSettings.SelectedLocale.LocaleName == "Persian (fa)" ? "از " + itemInView.itemDisplayName.GetLocalizedString() + (itemInView.charge > 1 ? " (" + itemInView.charge + ")" : "") + " " + (itemInView.itemName == Items.Door ? "" : LangStrings.hintUse + " ") : (itemInView.itemName == Items.Door ? "" : LangStrings.hintUse + " ") + itemInView.itemDisplayName.GetLocalizedString() + (itemInView.charge > 1 ? " (" + itemInView.charge + ")" : "");
                }

                // Use/pickup
                if (CommonVars.inputManager.use)
                {
                    // Capacity is checked against one unit's volume, so a stack is still picked up
                    // in part when at least one unit fits.
                    if (itemInView.collectible)
                    {
                        if (ThingsInInventory.overallCapacity - ThingsInInventory.filledVolume >= itemInView.volumeInInventory)
                        {
                            // Partial pickup example: capacity 10, filled 7, unit volume 1 and a
                            // stack of 5 almond waters. Free space is 3 against a need of 5, so
                            // the item's charge becomes 3 and 2 are dropped back into the world.
                            // Flashlights and squirt guns always count as one unit, whatever their
                            // charge.
                            float overflow = 0;
                            float volumeLeftInInventory = ThingsInInventory.overallCapacity - ThingsInInventory.filledVolume;
                            float charge = itemInView.itemName == Items.Flashlight || itemInView.itemName == Items.SquirtGun ? 1 : itemInView.charge;
                            float totalItemVolume = itemInView.volumeInInventory * charge;
                            if (volumeLeftInInventory < totalItemVolume)
                            {
                                float pickUpAmount = Mathf.Floor(volumeLeftInInventory / itemInView.volumeInInventory);
                                itemInView.charge = pickUpAmount;
                                overflow = charge - pickUpAmount;
                            }
                            // The overflow is dropped as the same item, named as DropItem spells it
                            // ("AlmondWater" as "Almond Water").
                            if (overflow > 0)
                                DropItem(int.Parse(Mathf.Floor(overflow).ToString()), System.Text.RegularExpressions.Regex.Replace(itemInView.itemName.ToString(), "(?<=[a-z])(?=[A-Z])", " "), false);

                            // If it's the flashlight and we're already at 100%
                            if (itemInView.itemName == Items.Flashlight && ThingsInInventory.flashlightBattery == 100)
                            {
                                // A full battery stops the pickup here, before any animation,
                                // volume change or despawn.
                                UIStuff.ShowNotification(LangStrings.errorHaveItemMaximumReached);
                                return;
                            }

                            // Animation
                            if (!doingAnimation)
                                RPC_DoAnimation("Pick Item");

                            // Adds the volume of what is actually taken. For a stack this uses the
                            // charge that may have been cut down above, e.g. 3 units of volume 1
                            // add 3.
                            ThingsInInventory.filledVolume += itemInView.volumeInInventory * (itemInView.itemName == Items.Flashlight || itemInView.itemName == Items.SquirtGun ? 1 : itemInView.charge);
                            UIStuff.backpackCapacityBar.fillAmount = ThingsInInventory.filledVolume / ThingsInInventory.overallCapacity;
                            // The changed inventory is pushed by InventoryUtil's own coroutine,
                            // started before the item-specific counts below are updated.
                            StartCoroutine(ThingsInInventory.SyncInventorySilently());

                            switch (itemInView.itemName)
                            {
                                case Items.Flashlight:
                                    // At zero battery, picking up a flashlight counts as getting
                                    // one again. Its count is set to 1 and it is equipped and
                                    // shown on all clients.
                                    if (ThingsInInventory.flashlightBattery == 0)
                                    {
                                        ThingsInInventory.weapons.Set(Items.Flashlight, 1);
                                        equippedWeapon = Items.Flashlight;

                                        RPC_UpdateVisualBasedOnEquippedWeapon(equippedWeapon, flashlightLight.activeInHierarchy);
                                    }

                                    // Handler for overlap
                                    var overlap = 0f;
                                    // Overflow example: battery 80 plus a pickup charge of 50
                                    // gives 130. The overlap of 30 is dropped as a flashlight with
                                    // charge 30, and the battery is then capped at 100.
                                    if (ThingsInInventory.flashlightBattery + itemInView.charge > 100)
                                        overlap = (ThingsInInventory.flashlightBattery + itemInView.charge) - 100;

                                    // Drop it if it's full
                                    ThingsInInventory.flashlightBattery += itemInView.charge;
                                    if (overlap != 0)
                                        DropItem(int.Parse(Mathf.Floor(overlap).ToString()), "Flashlight");

                                    if (ThingsInInventory.flashlightBattery > 100)
                                        ThingsInInventory.flashlightBattery = 100;

                                    UIStuff.batteryBar.fillAmount = ThingsInInventory.flashlightBattery / 100;
                                    UIStuff.batteryPercentage.text = ThingsInInventory.flashlightBattery.ToString("N0") + "%";
                                    UIStuff.flashlightChargeText.text = ThingsInInventory.flashlightBattery.ToString("N0") + "%";
                                    break;

                                // Adds one unit per pass. The charge is a float, so the loop runs
                                // as many times as the rounded-up charge: a charge of 3 adds 3.
                                case Items.AlmondWater:
                                    for (int i = 0; i < itemInView.charge; i++)
                                        ThingsInInventory.items.Set(Items.AlmondWater, ThingsInInventory.items.Get(Items.AlmondWater) + 1);

                                    UIStuff.almondWaterAmountText.text = ThingsInInventory.items.Get(Items.AlmondWater).ToString();
                                    break;
                                case Items.GreasyMarshmallows:
                                    for (int i = 0; i < itemInView.charge; i++)
                                        ThingsInInventory.items.Set(Items.GreasyMarshmallows, ThingsInInventory.items.Get(Items.GreasyMarshmallows) + 1);

                                    UIStuff.marshmallowAmountText.text = ThingsInInventory.items.Get(Items.GreasyMarshmallows).ToString();
                                    break;
                                case Items.HealthKit:
                                    for (int i = 0; i < itemInView.charge; i++)
                                        ThingsInInventory.items.Set(Items.HealthKit, ThingsInInventory.items.Get(Items.HealthKit) + 1);

                                    // The per-unit health kit volume is taken from the picked
                                    // item. Later volume sums therefore use whatever volume the
                                    // last picked kit carried.
                                    ThingsInInventory.healthKitVolumeInInventory = itemInView.volumeInInventory;
                                    UIStuff.healthKitAmountText.text = ThingsInInventory.items.Get(Items.HealthKit).ToString();
                                    break;
                                case Items.Chips:
                                    // The chip total is read back from its own "N0" text, so
                                    // thousands separators are allowed when parsing. Below 2000
                                    // the floored charge is added. At 2000 or more only a notice
                                    // is shown, but the chip item is still despawned below.
                                    if (int.Parse(UIStuff.totalChipsText.text, System.Globalization.NumberStyles.AllowThousands) < 2000)
                                    {
                                        CommonVars.ourPlayer.AddChips(int.Parse(Mathf.Floor(itemInView.charge).ToString()));
                                        UIStuff.totalChipsText.text = CommonVars.ourPlayer.score.ToString("N0");
                                    }
                                    else
                                        UIStuff.ShowNotification(LangStrings.errorTooManyChipsCollected);

                                    break;
                            }
                            // Each accepted pickup ends with the world item removing itself over
                            // the network, whatever its type.
                            itemInView.RPC_KillYourselfRightNow();
                        }
                        else
                            UIStuff.ShowNotification(LangStrings.inventoryCapacityAlert);
                    }

                    else
                    {
                        switch (itemInView.itemName)
                        {
                            // Terminals open only for the controlling client. In offline mode an
                            // error dialog is shown instead.
                            case Items.OfficeTerminal:
                                if (!Object.HasInputAuthority)
                                    break;

                                if (!AccountInfo.offlineMode)
                                    itemInView.ToggleTerminal();
                                else
                                    UIStuff.ShowError(LangStrings.errorFeatureNotAvailableInOfflineModeTitle, LangStrings.errorFeatureNotAvailableInOfflineModeText);

                                break;
                            // An unlocked exit door leaves the level, and an unlocked normal door
                            // teleports to its target. A locked door of either kind shows a notice
                            // and returns before any sound plays.
                            case Items.Door:
                                if (itemInView.isExit && !itemInView.locked)
                                    itemInView.ExitThePlayerFromThisLevel();
                                else if (itemInView.isExit && itemInView.locked)
                                {
                                    UIStuff.ShowNotification(LangStrings.notifThisDoorIsLocked);
                                    return;
                                }
                                else if (!itemInView.locked)
                                    CommonVars.ourPlayer.TeleportTo(itemInView.doorTeleportTarget.position, itemInView.doorTeleportTarget.rotation);
                                else
                                {
                                    UIStuff.ShowNotification(LangStrings.notifThisDoorIsLocked);
                                    return;
                                }

                                // The sound is chosen by the object's name: a name containing
                                // "Elevator" plays the elevator clip, any other door plays the
                                // door clip.
                                if (itemInView.name.Contains("Elevator"))
                                    mySource.clip = elevatorClip;
                                else
                                    mySource.clip = doorOpenAndCloseClip;

                                mySource.Play();
                                break;
                            // With no driver, only the player named in access, or any player when
                            // access is "Unlocked", takes seat 0 as driver. The action text is
                            // cleared before entering.
                            case Items.Vehicle:
                                if (!itemInView.hasADriver)
                                {
                                    if (itemInView.access == AccountInfo.username || itemInView.access == "Unlocked")
                                    {
                                        UIStuff.actionText.text = "";
                                        CommonVars.ourPlayer.EnterOrExitVehicle(true, itemInView, 0);
                                    }
                                    else
                                        UIStuff.ShowNotification(LangStrings.youAreNotTheOwnerMessage);
                                }
                                else
                                {
                                    // Passenger seats are searched from index 1, and the first
                                    // seat whose transform has exactly two children is taken. With
                                    // four seats where only seat 2 matches, the player enters seat
                                    // 2. If none matches, freeSeat ends at seats.Length and the
                                    // full-vehicle notice is shown.
                                    byte freeSeat = 1;
                                    for (freeSeat = 1; freeSeat <= itemInView.seats.Length; freeSeat++)
                                        if (freeSeat < itemInView.seats.Length && itemInView.seats[freeSeat].childCount == 2)
                                            break;

                                    if (freeSeat <= itemInView.seats.Length - 1)
                                    {
                                        UIStuff.actionText.text = "";
                                        CommonVars.ourPlayer.EnterOrExitVehicle(true, itemInView, freeSeat);
                                    }
                                    else
                                        UIStuff.ShowNotification(LangStrings.vehicleFullCapacityMessage);
                                }
                                break;
                        }
                    }
                    // A use press on an interactable ends this frame's input, so it never also
                    // fires the equipped weapon.
                    return;
                }
            }
            else
            {
                // Attack
                if (CommonVars.inputManager.use)
                    RPC_FireVisualBasedOnEquippedWeapon(equippedWeapon, flashlightLight.activeInHierarchy, (ThingsInInventory.flashlightBattery > 0), attackCooldown);
                else // Nothing
                {
                    // Disable and clear action/use alerts
                    if (shownOnce)
                    {
                        // Only a collectible's outline that is still lit is switched off, and the
                        // action text is cleared only if it holds something.
                        if (itemInView && itemInView.collectible && itemInView.outline.activeInHierarchy)
                            itemInView.outline.SetActive(false);

                        if (!string.IsNullOrEmpty(UIStuff.actionText.text))
                            UIStuff.actionText.text = "";

                        // The eye goes back to Normal only when the item view set it. Other
                        // states, such as DarkArea, are left alone.
                        if (eye.currentState == EyeState.Item)
                            eye.Be(EyeState.Normal);
                    }

                    // Update attack/use icon
                    if (UIStuff.useOrAttackIcon.sprite == grabItemIcon)
                        UpdateWeaponIcon();
                }
            }
        }
    }

    /// <summary>
    /// Maps the equipped weapon to its HUD icon. Any other value leaves the icon as it is.
    /// </summary>
    void UpdateWeaponIcon()
    {
        switch (equippedWeapon)
        {
            case Items.Fists:
                UIStuff.useOrAttackIcon.sprite = fistIcon;
                break;

            case Items.Knife:
                UIStuff.useOrAttackIcon.sprite = knifeIcon;
                break;

            case Items.Flashlight:
                UIStuff.useOrAttackIcon.sprite = flashlightIcon;
                break;

            case Items.SquirtGun:
                UIStuff.useOrAttackIcon.sprite = squirtGunIcon;
                break;
        }
    }

    /// <summary>
    /// Drains the battery once per network tick while the owner's lamp is lit and no item is in
    /// use. At 0.5 per second, a 60 Hz tick removes about 0.0083 percent.
    /// </summary>
    public override void FixedUpdateNetwork()
    {
        // If we're not using an item and the player's got a flashlight
        if (!usingItem && Object.HasInputAuthority && playerSkin && flashlightLight && flashlightLight.activeInHierarchy)
        {
            if (ThingsInInventory.flashlightBattery > 0)
            {
                // The subtraction is not clamped, so the last tick can take the battery slightly
                // below zero before the drained branch runs on the next tick.
                ThingsInInventory.flashlightBattery -= batteryDrainingSpeed * Runner.DeltaTime;
                UIStuff.batteryBar.fillAmount = ThingsInInventory.flashlightBattery / 100;
                UIStuff.batteryPercentage.text = ThingsInInventory.flashlightBattery.ToString("N0") + "%";
                UIStuff.flashlightChargeText.text = ThingsInInventory.flashlightBattery.ToString("N0") + "%";
            }
            else // Flashlight battery is drained
            {
                // A drained battery puts the lamp out on all clients and removes one flashlight.
                // It then falls back to fists for everyone and plays the battery bar's animation.
                RPC_TurnOffFlashlight();
                ThingsInInventory.RemoveItem(Items.Flashlight, 1);
                equippedWeapon = Items.Fists;
                RPC_UpdateVisualBasedOnEquippedWeapon(equippedWeapon, flashlightLight.activeInHierarchy);
                UIStuff.batteryBar.GetComponent<Animation>().Play();
            }
        }
    }

    /// <summary>
    /// Fills the backpack info panel for the chosen item and stores its name for UseItem and
    /// DropItem. The drop limit is the item count, the battery percent for the flashlight, or 100
    /// for the knife. Any other name only updates currentItem.
    /// </summary>
    public void ShowItemInfo(string itemName)
    {
        currentItem = itemName;
        switch (itemName)
        {
            case "Almond Water":
                UIStuff.itemInfoName.text = almondWaterName.GetLocalizedString();
                UIStuff.itemInfoAmount.text = LangStrings.amount + ThingsInInventory.items.Get(Items.AlmondWater).ToString();
                UIStuff.code.maximumDropAmount = ThingsInInventory.items.Get(Items.AlmondWater);
                UIStuff.itemInfoDescription.text = almondWaterDescription.GetLocalizedString();
                break;

            case "Flashlight":
                UIStuff.itemInfoName.text = flashlightName.GetLocalizedString();
                UIStuff.itemInfoAmount.text = LangStrings.amount + ThingsInInventory.flashlightBattery.ToString("N0") + "%";
                UIStuff.code.maximumDropAmount = ThingsInInventory.flashlightBattery;
                UIStuff.itemInfoDescription.text = flashlightDescription.GetLocalizedString();
                break;

            case "Knife":
                UIStuff.itemInfoName.text = knifeName.GetLocalizedString();
                UIStuff.itemInfoAmount.text = "";
                UIStuff.code.maximumDropAmount = 100;
                UIStuff.itemInfoDescription.text = knifeDescription.GetLocalizedString();
                break;

            case "Health Kit":
                UIStuff.itemInfoName.text = healthKitName.GetLocalizedString();
                UIStuff.itemInfoAmount.text = LangStrings.amount + ThingsInInventory.items.Get(Items.HealthKit).ToString();
                UIStuff.code.maximumDropAmount = ThingsInInventory.items.Get(Items.HealthKit);
                UIStuff.itemInfoDescription.text = healthKitDescription.GetLocalizedString();
                break;

            case "Greasy Marshmallows":
                UIStuff.itemInfoName.text = marshmallowName.GetLocalizedString();
                UIStuff.itemInfoAmount.text = LangStrings.amount + ThingsInInventory.items.Get(Items.GreasyMarshmallows).ToString();
                UIStuff.code.maximumDropAmount = ThingsInInventory.items.Get(Items.GreasyMarshmallows);
                UIStuff.itemInfoDescription.text = marshmallowDescription.GetLocalizedString();
                break;

        }
    }

    /// <summary>
    /// Plays one named use animation with its sound. usingItem is held true for that animation's
    /// wait (5 s drink, 4 s marshmallow, 3 s health kit, 1 s pickup) so input and battery drain
    /// pause. doingAnimation stays true for the whole coroutine, and an unknown name ends at once.
    /// </summary>
    IEnumerator PlayingAnimation(string what)
    {
        doingAnimation = true;
        switch (what)
        {
            case "Almond Water":
                almondWaterVisual.SetActive(true);
                almondWaterPocket.SetActive(false);
                playerSkin.SetTrigger("drink");

                mySource.clip = almondWaterClip;
                mySource.Play();

                usingItem = true;
                yield return drinkingWait;
                almondWaterVisual.SetActive(false);
                almondWaterPocket.SetActive(true);
                usingItem = false;
                break;
            case "Greasy Marshmallows":
                greasyMarshmallowsVisual.SetActive(true);
                playerSkin.SetTrigger("greasy marshmallows");

                mySource.clip = marshmallowClip;
                mySource.Play();

                usingItem = true;
                yield return marshmallowAnimWait;
                greasyMarshmallowsVisual.SetActive(false);
                usingItem = false;
                break;
            case "Health Kit":
                playerSkin.SetTrigger("health kit");

                mySource.clip = healthKitClip;
                mySource.Play();

                usingItem = true;
                yield return healthkitAnimWait;
                usingItem = false;
                break;
            case "Pick Item":
                playerSkin.SetTrigger("pick");
                mySource.clip = grabClip;
                mySource.Play();

                usingItem = true;
                yield return CommonVars.oneSec;
                usingItem = false;
                break;
        }
        doingAnimation = false;

    }

    /// <summary>
    /// Plays the horn and holds hornCooldown for the 0.5 second wait, so the owner's next horn RPC
    /// waits until it ends.
    /// </summary>
    IEnumerator Horn()
    {
        hornCooldown = true;
        // Horn
        mySource.clip = hornClip;
        mySource.Play();
        yield return hornCooldownAmount;
        hornCooldown = false;
    }

    /// <summary>
    /// Uses the item picked in ShowItemInfo. Healing items ask for confirmation above 98 HP; on
    /// confirmation one is consumed and animated without any healing. Weapons are simply equipped.
    /// Marshmallows run an effect for 30 seconds, which is why this is a coroutine.
    /// </summary>
    public IEnumerator UseItem()
    {
        switch (currentItem)
        {
            case "Almond Water":
                if (ThingsInInventory.items.Get(Items.AlmondWater) > 0)
                {
                    if (CommonVars.ourPlayer.hp > 98)
                    {
                        UIStuff.ShowYesNoPanel(LangStrings.healthAlreadyFullTitle, LangStrings.healthAlreadyFullMessage, () =>
                        {
                            ThingsInInventory.RemoveItem(Items.AlmondWater, 1);
                            if (!doingAnimation)
                                RPC_DoAnimation("Almond Water");
                        });
                        yield break;
                    }
                    // Almond water heals 20, capped at 100. For example, 85 + 20 = 105 is not
                    // below 100, so HP becomes 100, while 70 becomes 90.
                    if (CommonVars.ourPlayer.hp + 20 < 100)
                        CommonVars.ourPlayer.hp += 20;
                    else
                        CommonVars.ourPlayer.hp = 100;

                    ThingsInInventory.RemoveItem(Items.AlmondWater, 1);
                    if (!doingAnimation)
                        RPC_DoAnimation("Almond Water");

                }
                else
                    UIStuff.ShowNotification(LangStrings.NoItemAlert);
                break;
            case "Flashlight":
                if (ThingsInInventory.weapons.Get(Items.Flashlight) > 0)
                {
                    equippedWeapon = Items.Flashlight;
                    RPC_UpdateVisualBasedOnEquippedWeapon(equippedWeapon, flashlightLight.activeInHierarchy);
                }
                else
                    UIStuff.ShowNotification(LangStrings.NoItemAlert);
                break;
            case "Knife":
                if (ThingsInInventory.weapons.Get(Items.Knife) > 0)
                {
                    equippedWeapon = Items.Knife;
                    RPC_UpdateVisualBasedOnEquippedWeapon(equippedWeapon, flashlightLight.activeInHierarchy);
                }
                else
                    UIStuff.ShowNotification(LangStrings.NoItemAlert);
                break;
            case "Health Kit":
                if (ThingsInInventory.items.Get(Items.HealthKit) > 0)
                {
                    if (CommonVars.ourPlayer.hp > 98)
                    {
                        UIStuff.ShowYesNoPanel(LangStrings.healthAlreadyFullTitle, LangStrings.healthAlreadyFullMessage, () =>
                        {
                            ThingsInInventory.RemoveItem(Items.HealthKit, 1);
                            if (!doingAnimation)
                                RPC_DoAnimation("Health Kit");
                        });
                        yield break;
                    }
                    // A health kit heals 50, capped at 100, so 40 becomes 90 and 60 becomes 100.
                    if (CommonVars.ourPlayer.hp + 50 < 100)
                        CommonVars.ourPlayer.hp += 50;
                    else
                        CommonVars.ourPlayer.hp = 100;

                    ThingsInInventory.RemoveItem(Items.HealthKit, 1);
                    if (!doingAnimation)
                        RPC_DoAnimation("Health Kit");
                }
                else
                    UIStuff.ShowNotification(LangStrings.NoItemAlert);
                break;
            case "Greasy Marshmallows":
                if (ThingsInInventory.items.Get(Items.GreasyMarshmallows) > 0)
                {
                    if (!doingAnimation)
                        RPC_DoAnimation("Greasy Marshmallows");

                    // For 30 seconds, energy consumption is halved and regen is set to 0.4 with
                    // the drugged eye shown. Afterwards consumption is doubled back and regen set
                    // to 0.2.
                    CommonVars.ourPlayer.gameObject.GetComponent<ControllerKCC>().energyConsumptionSpeed /= 2;
                    CommonVars.ourPlayer.gameObject.GetComponent<ControllerKCC>().energyRegenSpeed = 0.4f;
                    eye.Be(EyeState.Drug);
                    ThingsInInventory.RemoveItem(Items.GreasyMarshmallows, 1);

                    yield return marshmallowWait;

                    eye.Be(EyeState.Normal);
                    CommonVars.ourPlayer.gameObject.GetComponent<ControllerKCC>().energyConsumptionSpeed *= 2;
                    CommonVars.ourPlayer.gameObject.GetComponent<ControllerKCC>().energyRegenSpeed = 0.2f;
                }
                else
                    UIStuff.ShowNotification(LangStrings.NoItemAlert);

                break;
        }
    }

    /// <summary>
    /// In the editor, draws a one-unit cyan ray along the player's forward direction from one unit
    /// above its origin while the object is selected.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawRay(new Vector3(transform.position.x, transform.position.y + 1, transform.position.z), transform.forward);
    }

    /// <summary>
    /// Spawns a networked copy of an item next to the player carrying dropAmount as its charge, and
    /// removes the same amount from the inventory. Pickup overflow passes false for the last
    /// argument so the copy is spawned without removing anything.
    /// </summary>
    public void DropItem(int dropAmount, string item = "CURRENT ITEM", bool checkForExistanceInInventory = true)
    {
        // No drop is made while the scene already holds more than 256 Item objects.
        if (FindObjectsOfType<Item>().Length > 256)
        {
            UIStuff.ShowNotification(LangStrings.errorTooManyItemsDroppedInThisLevel);
            return;
        }

        Vector3 dropLocation = new Vector3();
        Vector3 position = transform.position;
        // One-unit lines are probed in order forward, right, left and back, and the first clear
        // direction is used. With a wall ahead and a clear right, the item lands one unit to the
        // right. Only when all four are blocked is the drop refused.
        if (Physics.Linecast(position, position + transform.forward, dropBlockables))
            if (Physics.Linecast(position, position + transform.right, dropBlockables))
                if (Physics.Linecast(position, position - transform.right, dropBlockables))
                    if (Physics.Linecast(position, position - transform.forward, dropBlockables))
                    {
                        UIStuff.ShowNotification(LangStrings.NoDropSpaceAlert);
                        return;
                    }
                    else
                        dropLocation = transform.position - transform.forward;
                else
                    dropLocation = transform.position - transform.right;
            else
                dropLocation = transform.position + transform.right;
        else
            dropLocation = transform.position + transform.forward;

        // Raises the drop point one unit so the spawned item starts above the ground.
        dropLocation.y++;

        // The default argument means "the item open in the backpack panel", taken from
        // currentItem.
        if (item == "CURRENT ITEM")
            item = currentItem;

        switch (item)
        {
            case "Almond Water":
                if (ThingsInInventory.items.Get(Items.AlmondWater) >= dropAmount || !checkForExistanceInInventory)
                {
                    tempItem = CommonVars.netRunner.Spawn(almondWaterItemPrefab, dropLocation, Quaternion.identity, null);
                    tempItem.charge = dropAmount;
                    tempItem.transform.SetPositionAndRotation(dropLocation, Quaternion.identity);

                    if (checkForExistanceInInventory)
                        ThingsInInventory.RemoveItem(Items.AlmondWater, dropAmount);
                }
                else
                    UIStuff.ShowNotification(LangStrings.NoItemAlert);
                break;
            case "Flashlight":
                // For the flashlight, dropAmount is battery percent: dropping 30 from 80 needs at
                // least 30 battery. The battery HUD is refreshed afterwards.
                if (ThingsInInventory.flashlightBattery >= dropAmount || !checkForExistanceInInventory)
                {
                    tempItem = CommonVars.netRunner.Spawn(flashlightItemPrefab, dropLocation, Quaternion.identity, null);
                    tempItem.charge = dropAmount;
                    tempItem.transform.SetPositionAndRotation(dropLocation, Quaternion.identity);

                    if (checkForExistanceInInventory)
                        ThingsInInventory.RemoveItem(Items.Flashlight, dropAmount);

                    UIStuff.batteryBar.fillAmount = ThingsInInventory.flashlightBattery / 100;
                    UIStuff.batteryPercentage.text = ThingsInInventory.flashlightBattery.ToString("N0") + "%";
                    UIStuff.flashlightChargeText.text = ThingsInInventory.flashlightBattery.ToString("N0") + "%";
                }
                else
                    UIStuff.ShowNotification(LangStrings.NoItemAlert);
                break;
            case "Knife":
                // The knife can never be dropped; asking to drop it only shows a notice.
                UIStuff.ShowNotification(LangStrings.cantDropKnifeAlert);
                break;
            case "Health Kit":
                if (ThingsInInventory.items.Get(Items.HealthKit) >= dropAmount || !checkForExistanceInInventory)
                {
                    tempItem = CommonVars.netRunner.Spawn(healthKitItemPrefab, dropLocation, Quaternion.identity, null);
                    tempItem.charge = dropAmount;
                    tempItem.transform.SetPositionAndRotation(dropLocation, Quaternion.identity);

                    if (checkForExistanceInInventory)
                        ThingsInInventory.RemoveItem(Items.HealthKit, dropAmount);
                }
                else
                    UIStuff.ShowNotification(LangStrings.NoItemAlert);
                break;
            case "Greasy Marshmallows":
                if (ThingsInInventory.items.Get(Items.GreasyMarshmallows) >= dropAmount || !checkForExistanceInInventory)
                {
                    tempItem = CommonVars.netRunner.Spawn(marshmallowItemPrefab, dropLocation, Quaternion.identity, null);
                    tempItem.charge = dropAmount;
                    tempItem.transform.SetPositionAndRotation(dropLocation, Quaternion.identity);

                    if (checkForExistanceInInventory)
                        ThingsInInventory.RemoveItem(Items.GreasyMarshmallows, dropAmount);
                }
                else
                    UIStuff.ShowNotification(LangStrings.NoItemAlert);
                break;
        }
    }

    /// <summary>
    /// Builds this player's held models on the given rig. The knife and flashlight go under the
    /// right-hand bone, the drink and marshmallows under the left. Female rigs get their own
    /// offsets, and on other players' copies the flashlight gets another position that overrides
    /// them. Everything starts hidden with pockets shown, and skins load a second later.
    /// </summary>
    public void SpawnItemVisuals(Animator skin, bool female)
    {
        playerSkin = skin;
        knifeVisual = Instantiate(knifeVisualPrefab, skin.transform.Find("Armature/Hips/Spine/Spine1/Spine2/RightShoulder/RightArm/RightForeArm/RightHand"));
        flashlightVisual = Instantiate(flashlightVisualPrefab, skin.transform.Find("Armature/Hips/Spine/Spine1/Spine2/RightShoulder/RightArm/RightForeArm/RightHand"));
        // The light child, audio source and later material are taken from the new flashlight
        // instance, so the lamp RPCs act on this model.
        flashlightLight = flashlightVisual.transform.GetChild(0).gameObject;
        flashlightSource = flashlightVisual.GetComponent<AudioSource>();

        if (female)
        {
            flashlightVisual.transform.localPosition = new Vector3(-0.1797f, 0.3186f, 0.1129f);
            flashlightVisual.transform.localEulerAngles = new Vector3(28.238f, -28.517f, -68.286f);
            knifeVisual.transform.localPosition = new Vector3(-0.0149f, 0.0761f, 0.0291f);
            knifeVisual.transform.localEulerAngles = new Vector3(3.474f, 77.026f, 152.039f);
        }
        if (!Object.HasInputAuthority)
        {
            flashlightVisual.transform.localPosition = new Vector3(-0.2083f, 0.2058f, -0.0356f);
            flashlightVisual.transform.localEulerAngles = new Vector3(45.839f, -60.208f, -44.775f);
        }
        almondWaterVisual = Instantiate(almondWaterVisualPrefab, skin.transform.Find("Armature/Hips/Spine/Spine1/Spine2/LeftShoulder/LeftArm/LeftForeArm/LeftHand"));
        greasyMarshmallowsVisual = Instantiate(marshmallowVisualPrefab, skin.transform.Find("Armature/Hips/Spine/Spine1/Spine2/LeftShoulder/LeftArm/LeftForeArm/LeftHand"));

        // OFF
        knifeVisual.SetActive(false);
        knifePocket.SetActive(true);

        flashlightVisual.SetActive(false);
        flashlightLight.SetActive(false);
        flashlightPocket.SetActive(true);
        flashlightVisual.GetComponent<Renderer>().material.SetColor("_EmissionColor", Color.black);
        flashlightVisual.GetComponent<Renderer>().material.DisableKeyword("_EMISSION");

        almondWaterVisual.SetActive(false);
        almondWaterPocket.SetActive(true);

        greasyMarshmallowsVisual.SetActive(false);

        StartCoroutine(LoadSkinsAfterASecond());
    }

    /// <summary>
    /// Waits one second before reading the networked skin names. The materials are put on both the
    /// hand and pocket models.
    /// </summary>
    IEnumerator LoadSkinsAfterASecond()
    {
        yield return CommonVars.oneSec; // NEEDS A BIT OF TIME

        // CHANGE SKINS TO BE VISIBLE FOR ALL CLIENTS
        if (!string.IsNullOrEmpty(knifeSkin))
            for (int i = 0; i < skins.Length; i++)
                if (skins[i].name == knifeSkin)
                {
                    knifeVisual.GetComponent<MeshRenderer>().material = skins[i];
                    knifePocket.GetComponent<MeshRenderer>().material = skins[i];
                }
        if (!string.IsNullOrEmpty(flashlightSkin))
            for (int i = 0; i < skins.Length; i++)
                if (skins[i].name == flashlightSkin)
                {
                    flashlightVisual.GetComponent<Renderer>().material = skins[i];
                    flashlightPocket.GetComponent<Renderer>().material = skins[i];
                }

        // Get mat
        flashlightMat = flashlightVisual.GetComponent<Renderer>().material;
        // Assigning a skin replaces the renderer's material, so the lamp material is fetched again
        // and set dark. Without this, the RPCs would toggle emission on the old material.
        flashlightMat.SetColor("_EmissionColor", Color.black);
        flashlightMat.DisableKeyword("_EMISSION");
    }

    /// <summary>
    /// Holds attackCooldown for the equipped weapon's wait: fists 1.5 s, knife 2 s, flashlight 0.2
    /// s. The squirt gun has no wait, so the flag clears at once.
    /// </summary>
    IEnumerator AttackCooldown()
    {
        attackCooldown = true;
        switch (equippedWeapon)
        {
            case Items.Fists:
                yield return fistsCooldownAmount;
                break;
            case Items.Knife:
                yield return knifeCooldownAmount;
                break;
            case Items.Flashlight:
                yield return flashlightCooldownAmount;
                break;
        }
        attackCooldown = false;
    }

    /// <summary>
    /// Marks the player as in the dark and shows the dark eye unless the item view owns the eye. If
    /// the owner's lamp is lit, each Smiler within 5 units is set to attack this player.
    /// </summary>
    public void InDarkArea()
    {
        inDarkArea = true;
        if (eye.currentState != EyeState.DarkArea && eye.currentState != EyeState.Item)
            // Update eye for smilers
            eye.Be(EyeState.DarkArea);

        // Check if flashlight's on and Smilers are nearby
        if (flashlightLight.activeInHierarchy && Object.HasInputAuthority && FindObjectsOfType<Entity>().Length > 0)
            foreach (Entity ent in FindObjectsOfType<Entity>())
                if (Vector3.Distance(ent.transform.position, transform.position) < 5 && ent.entityName == EntityType.Smiler)
                    ent.RPC_SetSmilerAttackState(Object, true);
    }

    /// <summary>
    /// Leaves the dark. Only the DarkArea eye is reset, and the owner releases every Smiler's
    /// attack on this player regardless of distance.
    /// </summary>
    public void OutOfDarkArea()
    {
        inDarkArea = false;
        if (eye.currentState == EyeState.DarkArea)
            eye.Be(EyeState.Normal);

        // Check if flashlight's on and Smilers are nearby
        if (Object.HasInputAuthority && FindObjectsOfType<Entity>().Length > 0)
            foreach (Entity ent in FindObjectsOfType<Entity>())
                if (ent.entityName == EntityType.Smiler)
                    ent.RPC_SetSmilerAttackState(Object, false);
    }

    // Fusion RPCs:
    [Rpc]
    public void RPC_ImSpawned(string[] data, RpcInfo info = default)
    {
        // The data array needs at least four entries. Empty ones become "None" before they are
        // passed to UpdateSkins.
        if (string.IsNullOrEmpty(data[0]))
            data[0] = "None";
        if (string.IsNullOrEmpty(data[1]))
            data[1] = "None";
        if (string.IsNullOrEmpty(data[2]))
            data[2] = "None";
        if (string.IsNullOrEmpty(data[3]))
            data[3] = "None";

        UpdateSkins(data[0], data[1], data[2], data[3]);
    }

    /// <summary>
    /// Puts the lamp out on every client that runs it: light child off, hum stopped, emission dark.
    /// It also releases every Smiler's attack on this player.
    /// </summary>
    [Rpc]
    void RPC_TurnOffFlashlight(RpcInfo info = default)
    {
        flashlightLight.SetActive(false);
        flashlightSource.Stop();
        flashlightMat.SetColor("_EmissionColor", Color.black);
        flashlightMat.DisableKeyword("_EMISSION");

        // Stop those Smilers
        if (FindObjectsOfType<Entity>().Length > 0)
            foreach (Entity ent in FindObjectsOfType<Entity>())
                if (ent.entityName == EntityType.Smiler)
                    ent.RPC_SetSmilerAttackState(Object, false);
    }

    /// <summary>
    /// Lights the lamp on each client that runs it. Smilers are only set to attack by InDarkArea,
    /// not here.
    /// </summary>
    [Rpc]
    void RPC_TurnOnFlashlight(RpcInfo info = default)
    {
        flashlightLight.SetActive(true);
        flashlightSource.Play();
        flashlightMat.SetColor("_EmissionColor", Color.white);
        flashlightMat.EnableKeyword("_EMISSION");
    }

    /// <summary>
    /// Only the controlling client plays use animations. "Pick Item" is also played on every other
    /// client, and a call arriving mid-animation is ignored.
    /// </summary>
    [Rpc]
    void RPC_DoAnimation(string what, RpcInfo info = default)
    {
        if (!doingAnimation)
        {
            if (Object.HasInputAuthority || !Object.HasInputAuthority && what == "Pick Item")
                StartCoroutine(PlayingAnimation(what));
        }
    }

    /// <summary>
    /// Sent so every client plays this player's horn.
    /// </summary>
    [Rpc]
    void RPC_Horn(RpcInfo info = default)
    {
        StartCoroutine(Horn());
    }

    /// <summary>
    /// Shows the newly equipped weapon on each client that runs it. lampIsOn is the lamp state from
    /// before the switch and is used only to decide whether Smilers must be released.
    /// </summary>
    [Rpc]
    void RPC_UpdateVisualBasedOnEquippedWeapon(Items visual, NetworkBool lampIsOn, RpcInfo info = default)
    {
        switch (visual)
        {
            // Switching to fists, the squirt gun or the knife always puts the lamp out, and if it
            // was lit, Smilers stop attacking.
            case Items.Fists:
            // Both fists and the squirt gun put every hand model away, since no squirt gun model
            // is handled here.
            case Items.SquirtGun:
                CommonVars.ourCurrentWeapon = visual;

                flashlightLight.SetActive(false);
                knifeVisual.SetActive(false);
                flashlightVisual.SetActive(false);
                flashlightSource.Stop();
                flashlightMat.SetColor("_EmissionColor", Color.black);
                flashlightMat.DisableKeyword("_EMISSION");

                // Show knife in pocket
                knifePocket.SetActive(true);
                flashlightPocket.SetActive(true);

                if (lampIsOn && Object.HasInputAuthority && FindObjectsOfType<Entity>().Length > 0)
                    foreach (Entity ent in FindObjectsOfType<Entity>())
                        if (ent.entityName == EntityType.Smiler)
                            ent.RPC_SetSmilerAttackState(Object, false); // Show fists instead of flashlight? Stop attacks
                break;

            case Items.Knife:
                CommonVars.ourCurrentWeapon = visual;

                flashlightLight.SetActive(false);
                knifeVisual.SetActive(true);
                flashlightVisual.SetActive(false);
                flashlightSource.Stop();
                flashlightMat.SetColor("_EmissionColor", Color.black);
                flashlightMat.DisableKeyword("_EMISSION");

                // Hide knife from pocket
                knifePocket.SetActive(false);
                flashlightPocket.SetActive(true);

                if (lampIsOn && Object.HasInputAuthority && FindObjectsOfType<Entity>().Length > 0)
                    foreach (Entity ent in FindObjectsOfType<Entity>())
                        if (ent.entityName == EntityType.Smiler)
                            ent.RPC_SetSmilerAttackState(Object, false); // Show Knife instead of flashlight? Stop Smiler's attack
                break;

            // Equipping the flashlight lights it right away when the battery is above zero;
            // otherwise the model is shown dark.
            case Items.Flashlight:
                CommonVars.ourCurrentWeapon = visual;

                knifeVisual.SetActive(false);
                flashlightVisual.SetActive(true);
                knifePocket.SetActive(true);
                flashlightPocket.SetActive(false);

                // If the flashlight has battery when we swap to it, turn it on
                if (ThingsInInventory.flashlightBattery > 0)
                {
                    flashlightLight.SetActive(true);
                    flashlightSource.Play();
                    flashlightMat.SetColor("_EmissionColor", Color.white);
                    flashlightMat.EnableKeyword("_EMISSION");
                }
                break;
        }
    }

    /// <summary>
    /// Plays the equipped weapon's fire action. Fists and the squirt gun do nothing here.
    /// </summary>
    [Rpc]
    void RPC_FireVisualBasedOnEquippedWeapon(Items visual, NetworkBool isFlashlightOn, NetworkBool hasBattery, NetworkBool cooldown, RpcInfo info = default)
    {
        switch (visual)
        {
            case Items.Knife:
                // The owner starts the knife cooldown unless one is already running. Other clients
                // play the swing only when SoundSyncer allows an attack.
                if (Object.HasInputAuthority && !cooldown)
                    StartCoroutine(AttackCooldown());

                // Play him an animation to slash the knife if we don't have input authority
                if (!Object.HasInputAuthority && playerSkin && GetComponent<SoundSyncer>().canAttack)
                    switch (Random.Range(1, 3))
                    {
                        // Random.Range(1, 3) gives 1 or 2. Swing 1 plays at volume 0.8 with a clip
                        // index from 1 to 5, and swing 2 at 0.6 with an index from 6 to 11.
                        case 1:
                            playerSkin.SetTrigger("attack1");
                            swooshSource.source.volume = 0.2f * 4;
                            swooshSource.JustPlayAt(Random.Range(1, 6), 1);
                            break;
                        case 2:
                            swooshSource.source.volume = 0.2f * 3;
                            playerSkin.SetTrigger("attack2");
                            swooshSource.JustPlayAt(Random.Range(6, 12), 1);
                            break;
                    }
                break;
            case Items.Flashlight:
                // For the owner, attacking with the flashlight toggles the lamp while there is
                // battery. With no battery, it only starts the short flashlight cooldown.
                if (Object.HasInputAuthority && !isFlashlightOn && hasBattery)
                    RPC_TurnOnFlashlight();
                else if (Object.HasInputAuthority && isFlashlightOn && hasBattery)
                    RPC_TurnOffFlashlight();
                else if (Object.HasInputAuthority && !cooldown)
                    StartCoroutine(AttackCooldown());
                break;
        }
    }
}
