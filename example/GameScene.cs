/*
 * Builds the hub level in code. After resetting the engine and loading The Hub, it makes every
 * prefab under an inactive Prefabs root and wires the player prefab, filling Inventory's private
 * fields by reflection. It then lays the interactables out along the x axis, creates the HUD and
 * panels straight into UIStuff's static fields, and adds the input manager, object spawner and
 * launcher last. The helpers share one pattern: Make creates a named object under a parent, Fixed
 * turns it into an interactable Item, and Set writes a field by name whatever its access.
 */
using System.Reflection;
using Fusion;
using Gateway.Contracts;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The level as the engine would load it, built out of blank placeholders: prefabs, the world, the
/// HUD and panels, the input manager, the spawner and the launcher.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Layer indices: Fixed puts every interactable on 8 and Wall puts every wall on 9, and the
    /// Inventory masks below select them by bit.
    /// </summary>
    public const int InteractableLayer = 8, WallLayer = 9;

    /// <summary>
    /// Table entries keyed by the names that Text stores in each LocalizedString. Build selects
    /// this locale first, and Program's locale command switches between it and the Persian locale,
    /// which has the same fifteen keys.
    /// </summary>
    public static readonly Locale english = new()
    {
        LocaleName = "English (en)",
        strings =
        {
            ["knifeName"] = "Knife", ["knifeDescription"] = "A sharp knife. It stays with you.",
            ["flashlightName"] = "Flashlight", ["flashlightDescription"] = "Lights the dark. Its battery drains while lit.",
            ["almondWaterName"] = "Almond Water", ["almondWaterDescription"] = "Heals 20 HP.",
            ["healthKitName"] = "Health Kit", ["healthKitDescription"] = "Heals 50 HP.",
            ["marshmallowName"] = "Greasy Marshmallows", ["marshmallowDescription"] = "Halves energy use for 30 seconds.",
            ["chipsName"] = "Chips", ["terminalName"] = "Office Terminal", ["doorName"] = "Door",
            ["elevatorName"] = "Elevator", ["carName"] = "Car",
        },
    };

    public static readonly Locale persian = new()
    {
        LocaleName = "Persian (fa)",
        strings =
        {
            ["knifeName"] = "چاقو", ["knifeDescription"] = "یک چاقوی تیز. همیشه با شماست.",
            ["flashlightName"] = "چراغ قوه", ["flashlightDescription"] = "تاریکی را روشن می‌کند. باتری‌اش در حال روشن بودن خالی می‌شود.",
            ["almondWaterName"] = "آب بادام", ["almondWaterDescription"] = "۲۰ سلامتی برمی‌گرداند.",
            ["healthKitName"] = "جعبه کمک‌های اولیه", ["healthKitDescription"] = "۵۰ سلامتی برمی‌گرداند.",
            ["marshmallowName"] = "مارشمالوی چرب", ["marshmallowDescription"] = "مصرف انرژی را تا ۳۰ ثانیه نصف می‌کند.",
            ["chipsName"] = "چیپس", ["terminalName"] = "ترمینال اداری", ["doorName"] = "در",
            ["elevatorName"] = "آسانسور", ["carName"] = "ماشین",
        },
    };

    /// <summary>
    /// AccountInfo must already be filled when this runs, because My Car's owner is read from
    /// AccountInfo.username here.
    /// </summary>
    public static void Build()
    {
        Engine.Reset();
        SceneManager.LoadScene("The Hub");
        UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale = english;
        var prefabs = Make("Prefabs").transform;
        // An inactive root makes everything built under it inactive in the hierarchy. Prefabs
        // therefore stay out of play, and FindObjectsOfType searches skip them until they are
        // cloned out from under the root.
        prefabs.gameObject.SetActive(false);

        // Items that can be picked up or dropped
        var almondWater = ItemPrefab("Almond Water", Items.AlmondWater, "almondWaterName", 1, prefabs);
        var flashlight = ItemPrefab("Flashlight", Items.Flashlight, "flashlightName", 2, prefabs);
        var healthKit = ItemPrefab("Health Kit", Items.HealthKit, "healthKitName", 2, prefabs);
        var marshmallows = ItemPrefab("Greasy Marshmallows", Items.GreasyMarshmallows, "marshmallowName", 1, prefabs);
        var chips = ItemPrefab("Chips", Items.Chips, "chipsName", 0, prefabs);

        // The character model: hands and pockets
        var character = Make("Character", prefabs);
        character.AddComponent<Animator>();
        Path(character.transform, "Armature/Hips/Spine/Spine1/Spine2/RightShoulder/RightArm/RightForeArm/RightHand");
        // Path reuses the bones it already made, so this second arm shares
        // Armature/Hips/Spine/Spine1/Spine2 with the first and adds only the left-side chain.
        Path(character.transform, "Armature/Hips/Spine/Spine1/Spine2/LeftShoulder/LeftArm/LeftForeArm/LeftHand");
        // CharacterCustomizationHandler finds the three pockets by these exact paths and hands
        // them to the Inventory, so renaming a path breaks that lookup.
        Path(character.transform, "Armature/Hips/Knife Pocket").gameObject.AddComponent<MeshRenderer>().material = new Material { name = "Knife" };
        Path(character.transform, "Armature/Hips/Flashlight Pocket").gameObject.AddComponent<MeshRenderer>().material = new Material { name = "Flashlight" };
        Path(character.transform, "Armature/Hips/Almond Water Pocket");

        // Held items; the flashlight's light is its first child
        var knifeVisual = Make("Knife Visual", prefabs);
        knifeVisual.AddComponent<MeshRenderer>().material = new Material { name = "Knife" };
        var flashlightVisual = Make("Flashlight Visual", prefabs);
        flashlightVisual.AddComponent<MeshRenderer>().material = new Material { name = "Flashlight" };
        flashlightVisual.AddComponent<AudioSource>();
        Make("Light", flashlightVisual.transform);

        // The player
        var player = Make("Player", prefabs);
        player.AddComponent<NetworkObject>();
        player.AddComponent<Player>();
        player.AddComponent<InventoryUtil>();
        var inventory = player.AddComponent<Inventory>();
        // characterModel is a private serialized field, so Set writes it by reflection; Spawned
        // later instantiates this model under the player.
        Set(player.AddComponent<CharacterCustomizationHandler>(), "characterModel", character);
        var swoosh = player.AddComponent<RandomSoundPlayer2000>();
        player.AddComponent<Eye>();
        player.AddComponent<SoundSyncer>();
        player.AddComponent<ControllerKCC>();
        var mySource = player.AddComponent<AudioSource>();
        // Program's look command finds the camera by this exact path, and only the Player Camera
        // end is raised 1.6 units.
        Path(player.transform, "Camera Root/Look Root/Player Camera").localPosition = new Vector3(0, 1.6f, 0);
        swoosh.source = Make("Swoosh", player.transform).AddComponent<AudioSource>();
        // Twelve clips, named swoosh 0 to swoosh 11, fill the sound player's private list that
        // JustPlayAt indexes.
        var swooshes = new AudioClip[12];
        for (int i = 0; i < swooshes.Length; i++)
            swooshes[i] = new AudioClip { name = "swoosh " + i };
        Set(swoosh, "clips", swooshes);

        // The inventory's texts, sounds and icons are named after their fields
        foreach (var field in typeof(Inventory).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            if (field.FieldType == typeof(LocalizedString))
                field.SetValue(inventory, Text(field.Name));
            else if (field.FieldType == typeof(AudioClip))
                field.SetValue(inventory, new AudioClip { name = field.Name });
            else if (field.FieldType == typeof(Sprite))
                field.SetValue(inventory, new Sprite { name = field.Name });
        Set(inventory, "knifeVisualPrefab", knifeVisual);
        Set(inventory, "flashlightVisualPrefab", flashlightVisual);
        Set(inventory, "almondWaterVisualPrefab", Make("Almond Water Visual", prefabs));
        Set(inventory, "marshmallowVisualPrefab", Make("Greasy Marshmallows Visual", prefabs));
        Set(inventory, "flashlightItemPrefab", flashlight);
        Set(inventory, "almondWaterItemPrefab", almondWater);
        Set(inventory, "healthKitItemPrefab", healthKit);
        Set(inventory, "marshmallowItemPrefab", marshmallows);
        Set(inventory, "skins", new[] { new Material { name = "Gold Knife" }, new Material { name = "Neon Flashlight" } });
        // A LayerMask is a bit set: 1 << 8 is 256 and selects only the interactable layer, while
        // walls at 1 << 9 = 512 block both sight and drops.
        Set(inventory, "interactables", (LayerMask)(1 << InteractableLayer));
        Set(inventory, "blockables", (LayerMask)(1 << WallLayer));
        Set(inventory, "dropBlockables", (LayerMask)(1 << WallLayer));
        // Screen's GetComponent<AudioSource> on the player root finds this source, not the swoosh
        // source, which sits on a child.
        Set(inventory, "mySource", mySource);

        // The world: each object at x, in front of the spot (x, 0, 0)
        Place(almondWater, "Almond Water", 0, 3);
        Place(flashlight, "Flashlight", 3, 45);
        Place(healthKit, "Health Kit", 6, 2);
        Place(marshmallows, "Greasy Marshmallows", 9, 2);
        Place(chips, "Chips", 12, 50);
        // Fixed interactables continue every 3 units along x: the terminal at 15, doors from 18 to
        // 27 and cars from 30 to 39. The door targets are bare transforms made by Spot.
        var terminal = Fixed("Office Terminal", Items.OfficeTerminal, "terminalName", 15, new Vector3(0.6f, 0.6f, 0.6f));
        Fixed("Door", Items.Door, "doorName", 18, new Vector3(1, 2, 0.2f)).doorTeleportTarget = Spot("Door Target", new Vector3(0, 0, -10));
        // The locked exit has both isExit and locked set. The exit below sets nextLevel to Level
        // 1, the scene that ExitThePlayerFromThisLevel loads.
        var lockedExit = Fixed("Locked Exit", Items.Door, "doorName", 21, new Vector3(1, 2, 0.2f));
        lockedExit.isExit = lockedExit.locked = true;
        var exit = Fixed("Exit Door", Items.Door, "doorName", 24, new Vector3(1, 2, 0.2f));
        exit.isExit = true;
        exit.nextLevel = "Level 1";
        Fixed("Elevator Door", Items.Door, "elevatorName", 27, new Vector3(1, 2, 0.2f)).doorTeleportTarget = Spot("Elevator Target", new Vector3(27, 0, -20));
        // The arguments are x, owner, seat count and seats already taken. Only My Car is owned by
        // the account's username; Taxi has its driver's seat taken, Full Van has both seats taken,
        // and the others have none taken.
        Vehicle("My Car", 30, AccountInfo.username, 2, 0);
        Vehicle("Taxi", 33, "taxi driver", 3, 1);
        Vehicle("Full Van", 36, "van driver", 2, 2);
        Vehicle("Stranger's Car", 39, "stranger", 2, 0);
        // The wall at x 42 is on the wall layer, so it blocks sight and drops but is not
        // interactable.
        Wall(new Vector3(42, 0.5f, 1), new Vector3(3, 3, 0.2f));
        // The Smiler at (60, 1, 3) stands inside the dark area: the 10×4×10 box centred on (60, 1,
        // 0) spans x 55–65, y −1–3 and z −5–5. The command move 60 1 0 puts the player inside it
        // too.
        var smiler = Make("Smiler");
        smiler.AddComponent<NetworkObject>();
        smiler.AddComponent<Entity>().entityName = EntityType.Smiler;
        smiler.AddComponent<BoxCollider>();
        smiler.transform.position = new Vector3(60, 1, 3);
        var darkArea = Make("Dark Area");
        darkArea.AddComponent<BoxCollider>().size = new Vector3(10, 4, 10);
        darkArea.AddComponent<DarkArea>();
        darkArea.transform.position = new Vector3(60, 1, 0);

        // HUD and panels
        var canvas = Make("Canvas").transform;
        UIStuff.actionText = Label("Action Text", canvas);
        UIStuff.totalChipsText = Label("Total Chips", canvas);
        UIStuff.flashlightChargeText = Label("Flashlight Charge", canvas);
        UIStuff.batteryPercentage = Label("Battery Percentage", canvas);
        UIStuff.almondWaterAmountText = Label("Almond Water Amount", canvas);
        UIStuff.marshmallowAmountText = Label("Marshmallow Amount", canvas);
        UIStuff.healthKitAmountText = Label("Health Kit Amount", canvas);
        UIStuff.batteryBar = Make("Battery Bar", canvas).AddComponent<Image>();
        UIStuff.batteryBar.gameObject.AddComponent<Animation>();
        UIStuff.backpackCapacityBar = Make("Backpack Capacity Bar", canvas).AddComponent<Image>();
        UIStuff.useOrAttackIcon = Make("Use Or Attack Icon", canvas).AddComponent<Image>();
        UIStuff.emotePanel = Panel("Emote Panel", canvas, false);
        UIStuff.notificationPanel = Panel("Notification", canvas, false);
        UIStuff.notificationText = Label("Text", UIStuff.notificationPanel.transform);
        UIStuff.errorPanel = Panel("Error", canvas, false);
        UIStuff.errorTitle = Label("Title", UIStuff.errorPanel.transform);
        UIStuff.errorText = Label("Text", UIStuff.errorPanel.transform);
        UIStuff.yesNoPanel = Panel("Yes No Panel", canvas, false);
        UIStuff.yesNoTitle = Label("Title", UIStuff.yesNoPanel.transform);
        UIStuff.yesNoText = Label("Text", UIStuff.yesNoPanel.transform);
        Button("Yes", UIStuff.yesNoPanel.transform, UIStuff.Yes);
        Button("No", UIStuff.yesNoPanel.transform, UIStuff.No);
        UIStuff.startScreen = Panel("Start Screen", canvas, true);
        Button("Start", UIStuff.startScreen.transform, UIStuff.StartGame);
        // The terminal screen is a hidden panel handed to this terminal. Its Close button calls
        // ToggleTerminal, which flips usingTerminal back.
        terminal.terminalScreen = Panel("Terminal Screen", canvas, false);
        Button("Close", terminal.terminalScreen.transform, terminal.ToggleTerminal);

        // UIStuff.code points at the backpack component so Screen can read its maximumDropAmount.
        UIStuff.backpackPanel = Panel("Backpack Panel", canvas, false);
        var backpack = UIStuff.code = UIStuff.backpackPanel.AddComponent<BackpackPanel>();
        // Each button captures its own name, because a foreach variable is fresh on every pass, so
        // clicking Knife calls ShowItemInfo("Knife").
        foreach (var name in new[] { "Almond Water", "Flashlight", "Knife", "Health Kit", "Greasy Marshmallows" })
            Button(name, backpack.transform, () => backpack.ShowItemInfo(name));
        Button("Use", backpack.transform, backpack.UseItem);
        Button("Drop", backpack.transform, backpack.DropItem);
        // This is the only TMP_InputField in the scene, so Program's type command writes here, and
        // it can only be reached while the backpack panel is active.
        backpack.dropAmountField = Make("Drop Amount", backpack.transform).AddComponent<TMP_InputField>();
        UIStuff.itemInfoName = Label("Item Name", backpack.transform);
        UIStuff.itemInfoAmount = Label("Item Amount", backpack.transform);
        UIStuff.itemInfoDescription = Label("Item Description", backpack.transform);

        // These are added after the HUD exists. The launcher spawns the player prefab at its own
        // position, the origin.
        Make("Input Manager").AddComponent<InputManager>();
        Make("Object Spawner").AddComponent<ObjectSpawner>();
        Set(Make("Launcher").AddComponent<GameLauncher>(), "playerPrefab", player.GetComponent<NetworkObject>());
    }

    /// <summary>A wall: it blocks the view of items and drops.</summary>
    public static GameObject Wall(Vector3 position, Vector3 size)
    {
        var wall = Make("Wall");
        wall.layer = WallLayer;
        wall.AddComponent<BoxCollider>().size = size;
        wall.transform.position = position;
        return wall;
    }

    /// <summary>
    /// Passing false keeps the new object's local transform, so a child starts at its parent's
    /// origin; a null parent leaves the object at the scene root.
    /// </summary>
    static GameObject Make(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    // Finds or makes each child on the path
    static Transform Path(Transform root, string path)
    {
        // Splits the path on '/' and, for each part, reuses an existing child or makes one. For
        // example, "A/B" under a root that already has A only adds B under that A.
        foreach (var part in path.Split('/'))
            root = root.Find(part) ?? Make(part, root).transform;
        return root;
    }

    /// <summary>
    /// Searches the public and non-public instance fields of the target's runtime type. If the name
    /// is not found, GetField returns null and SetValue throws.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    static LocalizedString Text(string entry) => new() { TableEntryReference = entry };

    static TextMeshProUGUI Label(string name, Transform parent) => Make(name, parent).AddComponent<TextMeshProUGUI>();

    static GameObject Panel(string name, Transform parent, bool active)
    {
        var panel = Make(name, parent);
        panel.SetActive(active);
        return panel;
    }

    static void Button(string name, Transform parent, UnityAction onClick) =>
        Make(name, parent).AddComponent<Button>().onClick.AddListener(onClick);

    /// <summary>
    /// Starts as a Fixed interactable at x 0, then moves under the inactive prefab root, becomes
    /// collectible with a per-unit volume and gets a hidden Outline child.
    /// </summary>
    static Item ItemPrefab(string name, Items kind, string text, float volume, Transform prefabs)
    {
        var item = Fixed(name, kind, text, 0, new Vector3(0.5f, 0.5f, 0.5f));
        item.transform.SetParent(prefabs, false);
        item.collectible = true;
        item.volumeInInventory = volume;
        item.outline = Make("Outline", item.transform);
        item.outline.SetActive(false);
        return item;
    }

    static void Place(Item prefab, string name, float x, float charge)
    {
        // The clone has no parent, so it is active even though its prefab sits under the inactive
        // root.
        var item = Object.Instantiate(prefab);
        item.name = name;
        item.charge = charge;
        item.transform.position = new Vector3(x, 1, 1.5f);
    }

    static Item Fixed(string name, Items kind, string text, float x, Vector3 size)
    {
        var go = Make(name);
        go.layer = InteractableLayer;
        go.AddComponent<NetworkObject>();
        go.AddComponent<BoxCollider>().size = size;
        go.transform.position = new Vector3(x, 1, 1.5f);
        var item = go.AddComponent<Item>();
        item.itemName = kind;
        item.itemDisplayName = Text(text);
        return item;
    }

    static Transform Spot(string name, Vector3 position)
    {
        var spot = Make(name).transform;
        spot.position = position;
        return spot;
    }

    // Seats below taken have someone in them; seat 0 is the driver's
    static void Vehicle(string name, float x, string owner, int seats, int taken)
    {
        var vehicle = Fixed(name, Items.Vehicle, "carName", x, new Vector3(2, 1.5f, 2));
        vehicle.transform.position = new Vector3(x, 1, 2);
        vehicle.access = owner;
        // Taken seats start at seat 0, so any occupant fills the driver's seat. For example, Taxi
        // (3 seats, 1 taken) gets hasADriver true and a Somebody child only under Seat 0.
        vehicle.hasADriver = taken > 0;
        vehicle.seats = new Transform[seats];
        for (int i = 0; i < seats; i++)
        {
            vehicle.seats[i] = Make("Seat " + i, vehicle.transform).transform;
            Make("Cushion", vehicle.seats[i]);
            Make("Exit Point", vehicle.seats[i]);
            if (i < taken)
                Make("Somebody", vehicle.seats[i]);
        }
    }
}
