/*
 * Drives the game on the example scene through a Host that takes text commands (press, scroll,
 * look, move, click, type, wait, locale), then checks HUD text, the static CommonVars and UIStuff
 * state, the saved AccountInfo.inventory string and scene objects. Each test starts a fresh game
 * with Play. The assertions show that its save string holds five '&' fields: battery percent,
 * squirt gun, almond water, marshmallows and health kits. Reflection helpers reach non-public
 * members, and OtherCopy spawns a second copy of the player so the RPC side can be tested without
 * input authority.
 */
using System.Linq;
using System.Reflection;
using Fusion;
using Gateway.Contracts;
using UnityEngine;
using Xunit;

/// <summary>The game's jobs on the example's scene, then the rules they rest on.</summary>
public class GameTests
{
    /// <summary>
    /// Public and non-public instance members both match, so Equipped, Get and Call can reach
    /// private fields, properties and RPC methods.
    /// </summary>
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// The terminal flag is static and survives from the previous test, so it is reset first. Then
    /// a new Host is built from the save string, named "player", and given its start command;
    /// afterwards CommonVars.ourPlayer is the new local player.
    /// </summary>
    static Host Play(string inventory = "50&0&1&1&1", bool offline = false)
    {
        CommonVars.usingTerminal = false;
        var host = new Host(inventory, "player", offline);
        host.Run("start");
        return host;
    }

    static Player Me => CommonVars.ourPlayer;
    static Inventory Inv => Me.GetComponent<Inventory>();
    static InventoryUtil Util => Me.GetComponent<InventoryUtil>();
    /// <summary>
    /// equippedWeapon is read as a property through reflection, not as a field.
    /// </summary>
    static Items Equipped => (Items)typeof(Inventory).GetProperty("equippedWeapon", Members).GetValue(Inv);
    static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, Members).GetValue(o);
    /// <summary>
    /// A default RpcInfo is appended as the last argument, so callers pass only the RPC's own
    /// parameters.
    /// </summary>
    static void Call(object o, string method, params object[] args) => o.GetType().GetMethod(method, Members).Invoke(o, args.Append(new RpcInfo()).ToArray());
    /// <summary>
    /// Matches the exact object name, so spilled or dropped copies must be looked up as
    /// "Name(Clone)"; the result is null once the item has been picked up.
    /// </summary>
    static Item World(string name) => Object.FindObjectsOfType<Item>().FirstOrDefault(i => i.name == name);
    static string Notification => UIStuff.notificationText.text;

    static void Do(Host host, params string[] commands)
    {
        foreach (var command in commands)
        {
            // Cleared before every command so that Notification reflects only what the last
            // command wrote.
            UIStuff.notificationText.text = "";
            host.Run(command);
        }
    }

    // The local player's other copy on another peer: same prefab, no input authority
    static Inventory OtherCopy(bool female)
    {
        // The prefab comes from the launcher's non-public playerPrefab field. Setting female on
        // the prefab itself makes the spawned copy start with that flag.
        var prefab = Get<NetworkObject>(Object.FindObjectOfType<GameLauncher>(), "playerPrefab");
        prefab.GetComponent<CharacterCustomizationHandler>().female = female;
        // Null input authority keeps this copy from being the local player's own.
        var other = CommonVars.netRunner.Spawn(prefab, new Vector3(5, 0, 5), Quaternion.identity, null);
        // One frame lets the spawned object run its setup before its Inventory is read.
        Engine.Frame(Host.FrameTime);
        return other.GetComponent<Inventory>();
    }

    /// <summary>
    /// "42&amp;1&amp;2&amp;3&amp;4" loads as 42% battery, one squirt gun, two almond water, three
    /// marshmallows and four health kits; a nonzero battery also grants the flashlight.
    /// </summary>
    [Fact]
    public void SavedInventoryFillsTheHud()
    {
        Play("42&1&2&3&4");
        Assert.Equal(1, Util.weapons.Get(Items.SquirtGun));
        Assert.Equal(1, Util.weapons.Get(Items.Flashlight));
        Assert.Equal(("2", "3", "4", "42%"), (UIStuff.almondWaterAmountText.text, UIStuff.marshmallowAmountText.text, UIStuff.healthKitAmountText.text, UIStuff.batteryPercentage.text));
        Assert.Equal(13f / 20, UIStuff.backpackCapacityBar.fillAmount, 3);
    }

    /// <summary>
    /// Opening the backpack hides the emote panel, locks camera rotation and frees the cursor, and
    /// a second Tab undoes all of this. While the yes/no panel is up, Tab leaves the backpack
    /// closed.
    /// </summary>
    [Fact]
    public void BackpackOpensAndClosesButNotOverTheQuestion()
    {
        var host = Play();
        UIStuff.emotePanel.SetActive(true);
        host.Run("press Tab");
        Assert.True(UIStuff.backpackPanel.activeSelf && !UIStuff.emotePanel.activeSelf && Me.cameraRotationLocked && Cursor.visible);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        host.Run("press Tab");
        Assert.True(!UIStuff.backpackPanel.activeSelf && !Me.cameraRotationLocked && !Cursor.visible);
        UIStuff.ShowYesNoPanel("?", "?", () => { });
        host.Run("press Tab");
        Assert.False(UIStuff.backpackPanel.activeSelf);
    }

    /// <summary>
    /// From Fists, Q gives Knife and scroll up steps forward to Flashlight, lighting its lamp.
    /// Scroll down steps back to Knife. Two more Q presses pass Flashlight and land on the squirt
    /// gun, with both flashlight objects off.
    /// </summary>
    [Fact]
    public void SwitchKeyAndWheelCycleTheWeapons()
    {
        var host = Play("50&1&0&0&0");
        Do(host, "press Q", "scroll up");
        Assert.Equal(Items.Flashlight, Equipped);
        Assert.True(Inv.flashlightLight.activeSelf);
        Do(host, "scroll down");
        Assert.Equal(Items.Knife, Equipped);
        Assert.False(Inv.flashlightLight.activeSelf);
        Do(host, "press Q", "press Q");
        Assert.Equal(Items.SquirtGun, CommonVars.ourCurrentWeapon);
        Assert.False(Inv.flashlightLight.activeSelf || Inv.flashlightVisual.activeSelf);
    }

    /// <summary>
    /// The action text shows the item's stack count. Looking away clears the text and the outline
    /// and returns the eye to Normal.
    /// </summary>
    [Fact]
    public void LookingAtAnItemOutlinesItAndNamesIt()
    {
        var host = Play();
        Do(host, "look Almond Water");
        Assert.Equal("Pick up Almond Water (3)", UIStuff.actionText.text);
        Assert.True(World("Almond Water").outline.activeSelf);
        Assert.Equal(EyeState.Item, Me.GetComponent<Eye>().currentState);
        Do(host, "look Dark Area");
        Assert.Equal("", UIStuff.actionText.text);
        Assert.False(World("Almond Water").outline.activeSelf);
        Assert.Equal(EyeState.Normal, Me.GetComponent<Eye>().currentState);
    }

    /// <summary>
    /// Taking the stack of three onto one almond water gives 4, removes the world item and rewrites
    /// the third save field from 1 to 4.
    /// </summary>
    [Fact]
    public void PickingUpAStackAddsItAndSavesTheInventory()
    {
        var host = Play();
        Do(host, "look Almond Water", "press E");
        Assert.Equal("4", UIStuff.almondWaterAmountText.text);
        Assert.Null(World("Almond Water"));
        Assert.Equal("50&0&4&1&1", AccountInfo.inventory);
        Assert.Equal(7f / 20, UIStuff.backpackCapacityBar.fillAmount, 3);
    }

    [Fact]
    public void TerminalDoorVehicleAndHorn()
    {
        var host = Play();
        Do(host, "move 15 0 0", "look Office Terminal", "press E");
        Assert.True(CommonVars.usingTerminal && GameObject.Find("Terminal Screen") && Cursor.visible);
        Do(host, "click Close", "move 18 0 0", "look Door", "press E");
        Assert.False(CommonVars.usingTerminal);
        // The vectors are compared through ToString, which rounds each component, so tiny float
        // drift does not fail the check.
        Assert.Equal(new Vector3(0, 0, -10).ToString(), Me.transform.position.ToString());
        Assert.Equal("doorOpenAndCloseClip", Me.GetComponent<AudioSource>().clip.name);
        Do(host, "move 30 0 0", "look My Car", "press E");
        // The vehicle is recorded on the player by its object name, and the car marks itself as
        // driven. Pressing E again clears both.
        Assert.Equal("My Car", Me.inAVehicle);
        Assert.True(World("My Car").hasADriver);
        Do(host, "press H");
        Assert.Equal("hornClip", Me.GetComponent<AudioSource>().clip.name);
        Do(host, "press E");
        Assert.Equal("", Me.inAVehicle);
        Assert.False(World("My Car").hasADriver);
    }

    /// <summary>
    /// Scroll up from Fists equips the knife, and E attacks; the cooldown flag is set and clears
    /// within two seconds. One more scroll reaches the flashlight with its emissive lamp, and each
    /// E toggles the light.
    /// </summary>
    [Fact]
    public void KnifeCoolsDownAndTheFlashlightTogglesItsLamp()
    {
        var host = Play();
        Do(host, "scroll up", "press E");
        Assert.True(Get<bool>(Inv, "attackCooldown"));
        Do(host, "wait 2");
        Assert.False(Get<bool>(Inv, "attackCooldown"));
        Do(host, "scroll up");
        Assert.True(Inv.flashlightLight.activeSelf && Inv.flashlightVisual.GetComponent<Renderer>().material.IsKeywordEnabled("_EMISSION"));
        Do(host, "press E");
        Assert.False(Inv.flashlightLight.activeSelf);
        Do(host, "press E");
        Assert.True(Inv.flashlightLight.activeSelf);
    }

    /// <summary>
    /// The battery starts at 1%. Scroll down from Fists equips the flashlight, and the battery
    /// drains within three seconds. The flashlight is then removed, fists are equipped, the battery
    /// bar animation plays and the saved battery field becomes 0.
    /// </summary>
    [Fact]
    public void AnEmptyBatteryTakesTheFlashlightAway()
    {
        var host = Play("1&0&0&0&0");
        Do(host, "scroll down", "wait 3");
        Assert.False(Inv.flashlightLight.activeSelf);
        Assert.Equal(0, Util.weapons.Get(Items.Flashlight));
        Assert.Equal(Items.Fists, Equipped);
        Assert.True(UIStuff.batteryBar.GetComponent<Animation>().isPlaying);
        Assert.StartsWith("0&", AccountInfo.inventory);
    }

    /// <summary>
    /// maximumDropAmount follows the selected item: the battery percent (64) for the flashlight and
    /// the count (5) for a stack.
    /// </summary>
    [Fact]
    public void ItemInfoAndItsDropCap()
    {
        var host = Play("64&0&5&0&0");
        Do(host, "press Tab", "click Flashlight");
        Assert.Equal(("Flashlight", "Amount: 64%", 64f), (UIStuff.itemInfoName.text, UIStuff.itemInfoAmount.text, UIStuff.code.maximumDropAmount));
        Do(host, "click Almond Water");
        Assert.Equal(("Almond Water", 5f), (UIStuff.itemInfoName.text, UIStuff.code.maximumDropAmount));
    }

    [Fact]
    public void UsingItemsHealsEquipsAndDrugs()
    {
        var host = Play("50&0&1&1&1");
        // Ten below full, so one health kit brings hp to 100 and uses the only kit.
        Me.hp = 90;
        Do(host, "press Tab", "click Health Kit", "click Use");
        Assert.Equal((100f, "0"), (Me.hp, UIStuff.healthKitAmountText.text));
        Do(host, "click Almond Water", "click Use");
        // Using almond water at full health asks for confirmation first; Yes consumes it.
        Assert.True(UIStuff.yesNoPanel.activeSelf);
        Do(host, "click Yes");
        Assert.Equal("0", UIStuff.almondWaterAmountText.text);
        Do(host, "click Knife", "click Use");
        Assert.Equal(Items.Knife, Equipped);
        var controller = Me.GetComponent<ControllerKCC>();
        Do(host, "click Greasy Marshmallows", "click Use");
        // Marshmallows change the energy speeds and put the eye in its Drug state; after 30
        // seconds the values go back to 1 and 0.2.
        Assert.Equal((0.5f, 0.4f, EyeState.Drug), (controller.energyConsumptionSpeed, controller.energyRegenSpeed, Me.GetComponent<Eye>().currentState));
        Do(host, "wait 30");
        Assert.Equal((1f, 0.2f, EyeState.Normal), (controller.energyConsumptionSpeed, controller.energyRegenSpeed, Me.GetComponent<Eye>().currentState));
    }

    [Fact]
    public void DroppingSpawnsTheItemAndRemovesIt()
    {
        var host = Play("50&0&3&0&0");
        // "type 9" asks for more than the three held. The drop takes all three as one clone at
        // (0,1,1) with charge 3.
        Do(host, "press Tab", "click Almond Water", "type 9", "click Drop");
        var dropped = World("Almond Water(Clone)");
        Assert.Equal(3, dropped.charge);
        Assert.Equal(new Vector3(0, 1, 1).ToString(), dropped.transform.position.ToString());
        Assert.Equal("0", UIStuff.almondWaterAmountText.text);
        Do(host, "click Knife", "click Drop");
        // The knife cannot be dropped, and the refusal arrives as a notification.
        Assert.Equal(LangStrings.cantDropKnifeAlert, Notification);
    }

    [Fact]
    public void HeldItemsSitOnTheHandsAndSkinsFollowAfterASecond()
    {
        // The skin is set only around Play, so it has to be applied during start. Afterwards both
        // the held knife and the pocket knife use it.
        AccountInfo.knifeSkin = "Gold Knife";
        var host = Play();
        AccountInfo.knifeSkin = null;
        Assert.Equal("RightHand", Inv.knifeVisual.transform.parent.name);
        Assert.Equal("LeftHand", Inv.almondWaterVisual.transform.parent.name);
        Assert.Equal("Gold Knife", Inv.knifeVisual.GetComponent<MeshRenderer>().material.name);
        Assert.Equal("Gold Knife", Inv.knifePocket.GetComponent<MeshRenderer>().material.name);
        Assert.Equal("Flashlight", Inv.flashlightVisual.GetComponent<Renderer>().material.name);
    }

    [Fact]
    public void SmilersNearALitLampAttackInTheDarkUntilThePlayerLeaves()
    {
        // Moving to x=60 enters a dark area, but the smiler targets no one until the flashlight is
        // lit. Two scrolls from Fists pass Knife and reach Flashlight. Leaving the area clears the
        // target and the eye state.
        var host = Play();
        var smiler = Object.FindObjectOfType<Entity>();
        Do(host, "move 60 0 0");
        Assert.Equal(EyeState.DarkArea, Me.GetComponent<Eye>().currentState);
        Assert.Null(smiler.attackTarget);
        Do(host, "scroll up", "scroll up");
        Assert.Same(Me.Object, smiler.attackTarget);
        Do(host, "move 0 0 0");
        Assert.Null(smiler.attackTarget);
        Assert.Equal(EyeState.Normal, Me.GetComponent<Eye>().currentState);
    }

    // The rules the jobs rest on

    [Fact]
    public void SavedBatteryOfZeroMeansNoFlashlightAndMoreThan100IsClamped()
    {
        // A saved battery of 0 grants no flashlight, and 150 is clamped to 100.
        Play("0&0&0&0&0");
        Assert.Equal(0, Util.weapons.Get(Items.Flashlight));
        Play("150&0&0&0&0");
        Assert.Equal(100, Util.flashlightBattery);
    }

    [Fact]
    public void WeaponCyclesSkipWhatThePlayerLacks()
    {
        // Q steps Knife, Flashlight, SquirtGun, Fists, and scroll down walks the same ring in
        // reverse.
        var host = Play("50&1&0&0&0");
        foreach (var expected in new[] { Items.Knife, Items.Flashlight, Items.SquirtGun, Items.Fists })
        {
            Do(host, "press Q");
            Assert.Equal(expected, Equipped);
        }
        foreach (var expected in new[] { Items.SquirtGun, Items.Flashlight, Items.Knife, Items.Fists })
        {
            Do(host, "scroll down");
            Assert.Equal(expected, Equipped);
        }
        // With no battery and no squirt gun, only Knife and Fists remain: two Q presses go Knife
        // then Fists, and scroll down wraps to Knife.
        host = Play("0&0&0&0&0");
        Do(host, "press Q", "press Q");
        Assert.Equal(Items.Fists, Equipped);
        Do(host, "scroll down");
        Assert.Equal(Items.Knife, Equipped);
    }

    [Fact]
    public void LookTextFollowsAccessChargeAndPersianWordOrder()
    {
        var host = Play();
        Do(host, "move 3 0 0", "look Flashlight", "locale fa");
        // In Persian the item name and charge come first and the verb last. A car shows its
        // owner's name, and a locked exit still reads "Door".
        Assert.Equal("چراغ قوه (45%) Pick up", UIStuff.actionText.text);
        Do(host, "locale en", "move 30 0 0", "look My Car");
        Assert.Equal("Car (player)", UIStuff.actionText.text);
        Do(host, "move 21 0 0", "look Locked Exit");
        Assert.Equal("Door", UIStuff.actionText.text);
        // A wall between the player and the exit blocks the look, so the action text clears.
        GameScene.Wall(new Vector3(21, 1, 1), new Vector3(2, 3, 0.1f));
        Do(host, "look Locked Exit");
        Assert.Equal("", UIStuff.actionText.text);
    }

    [Fact]
    public void CapacityPartialStacksAndOverflow()
    {
        // With 15 almond water and 2 health kits, only one of the stack's three almond water fits.
        // The count goes to 16, and a clone keeps the other 2. A health kit then overflows, is
        // refused and stays in the world.
        var host = Play("0&0&15&0&2");
        Do(host, "look Almond Water", "press E");
        Assert.Equal("16", UIStuff.almondWaterAmountText.text);
        Assert.Equal(2, World("Almond Water(Clone)").charge);
        Do(host, "wait 1", "move 6 0 0", "look Health Kit", "press E");
        Assert.Equal(LangStrings.inventoryCapacityAlert, Notification);
        Assert.NotNull(World("Health Kit"));
    }

    [Fact]
    public void FlashlightChargeMergesSpillsAndIsRefusedWhenFull()
    {
        // 80% plus the world flashlight's 45 makes 125, so the battery clamps at 100 and a clone
        // keeps the remaining 25. Picking that clone up at full battery is refused. Starting from
        // 0%, the same pickup gives 45%, grants the flashlight and equips it.
        var host = Play("80&0&0&0&0");
        Do(host, "move 3 0 0", "look Flashlight", "press E");
        Assert.Equal(100, Util.flashlightBattery);
        Assert.Equal(25, World("Flashlight(Clone)").charge);
        Do(host, "wait 1", "look Flashlight(Clone)", "press E");
        Assert.Equal(LangStrings.errorHaveItemMaximumReached, Notification);
        host = Play("0&0&0&0&0");
        Do(host, "move 3 0 0", "look Flashlight", "press E");
        Assert.Equal((45f, 1, Items.Flashlight), (Util.flashlightBattery, Util.weapons.Get(Items.Flashlight), Equipped));
    }

    [Fact]
    public void ChipsCountUntil2000()
    {
        // One chips pickup adds 50 to the score and the HUD.
        var host = Play();
        Do(host, "move 12 0 0", "look Chips", "press E");
        Assert.Equal((50, "50"), (Me.score, UIStuff.totalChipsText.text));
        host = Play();
        // The limit is read from the HUD text, so writing 2000 there triggers the refusal, and the
        // score stays 0.
        UIStuff.totalChipsText.text = 2000.ToString("N0");
        Do(host, "move 12 0 0", "look Chips", "press E");
        Assert.Equal(LangStrings.errorTooManyChipsCollected, Notification);
        Assert.Equal(0, Me.score);
    }

    [Fact]
    public void TerminalAndDoorsRefuseWhatTheyMust()
    {
        // Offline, the terminal stays closed and shows an error. The locked exit only notifies and
        // leaves the scene on The Hub. The elevator door plays its clip, and the exit door loads
        // Level 1.
        var host = Play(offline: true);
        Do(host, "move 15 0 0", "look Office Terminal", "press E");
        Assert.False(CommonVars.usingTerminal);
        Assert.Equal(LangStrings.errorFeatureNotAvailableInOfflineModeText, UIStuff.errorText.text);
        Do(host, "move 21 0 0", "look Locked Exit", "press E");
        Assert.Equal(LangStrings.notifThisDoorIsLocked, Notification);
        Assert.Equal("The Hub", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Do(host, "move 27 0 0", "look Elevator Door", "press E");
        Assert.Equal("elevatorClip", Me.GetComponent<AudioSource>().clip.name);
        Do(host, "move 24 0 0", "look Exit Door", "press E");
        Assert.Equal("Level 1", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void VehicleSeatsGoToTheOwnerThenToFreeSeats()
    {
        var host = Play();
        // The taxi places the player under seats[1]. E followed by a wait unparents the player
        // again. A full van and a car owned by someone else both refuse, and the player stays out
        // of any vehicle.
        Do(host, "move 33 0 0", "look Taxi", "press E");
        Assert.Same(World("Taxi").seats[1], Me.transform.parent);
        Assert.Equal(3, World("Taxi").seats[1].childCount);
        Do(host, "press E", "wait 1");
        Assert.Null(Me.transform.parent);
        Do(host, "move 36 0 0", "look Full Van", "press E");
        Assert.Equal(LangStrings.vehicleFullCapacityMessage, Notification);
        Do(host, "move 39 0 0", "look Stranger's Car", "press E");
        Assert.Equal(LangStrings.youAreNotTheOwnerMessage, Notification);
        Assert.Equal("", Me.inAVehicle);
    }

    [Fact]
    public void DropGoesToAFreeSideOrNowhere()
    {
        var host = Play("50&0&3&0&0");
        // At x=42 the first single drop lands at (43,1,0).
        Do(host, "move 42 0 0", "press Tab", "click Almond Water", "type 1", "click Drop");
        Assert.Equal(new Vector3(43, 1, 0).ToString(), World("Almond Water(Clone)").transform.position.ToString());
        // Walls at x=43, at x=41 and at z=-1 leave no place to drop, so the drop is refused and
        // the count stays at 2.
        GameScene.Wall(new Vector3(43, 0.5f, 0), new Vector3(0.2f, 3, 3));
        GameScene.Wall(new Vector3(41, 0.5f, 0), new Vector3(0.2f, 3, 3));
        GameScene.Wall(new Vector3(42, 0.5f, -1), new Vector3(3, 3, 0.2f));
        Do(host, "click Drop");
        Assert.Equal(LangStrings.NoDropSpaceAlert, Notification);
        Assert.Equal("2", UIStuff.almondWaterAmountText.text);
        // 260 extra clones push the level's dropped-item count past its limit.
        for (int i = 0; i < 260; i++)
            Object.Instantiate(World("Almond Water(Clone)"));
        Do(host, "click Drop");
        Assert.Equal(LangStrings.errorTooManyItemsDroppedInThisLevel, Notification);
    }

    [Fact]
    public void HealAndDropsAreCappedAndAFullPlayerCanDecline()
    {
        var host = Play("50&0&2&0&0");
        // 95 plus the almond water is capped at 100. After the wait, using another at full health
        // asks first, and No keeps the last one. Asking to drop 80 from a 50% flashlight drops all
        // 50 and removes the flashlight.
        Me.hp = 95;
        Do(host, "press Tab", "click Almond Water", "click Use");
        Assert.Equal(100, Me.hp);
        Do(host, "wait 5", "click Use", "click No");
        Assert.Equal("1", UIStuff.almondWaterAmountText.text);
        Do(host, "click Flashlight", "type 80", "click Drop");
        Assert.Equal(50, World("Flashlight(Clone)").charge);
        Assert.Equal(0, Util.weapons.Get(Items.Flashlight));
    }

    [Fact]
    public void OtherCopiesShowWhatTheOwnerDoes()
    {
        Play();
        // Spawning the copy leaves ourPlayer unchanged. The female copy has its own hand offsets
        // for the knife and flashlight.
        var other = OtherCopy(female: true);
        Assert.Same(Me, CommonVars.ourPlayer);
        Assert.Equal(new Vector3(-0.0149f, 0.0761f, 0.0291f).ToString(), other.knifeVisual.transform.localPosition.ToString());
        Assert.Equal(new Vector3(-0.2083f, 0.2058f, -0.0356f).ToString(), other.flashlightVisual.transform.localPosition.ToString());
        // A knife fire RPC plays an attack trigger and a swoosh sound on the copy without setting
        // its cooldown.
        Call(other, "RPC_FireVisualBasedOnEquippedWeapon", Items.Knife, (NetworkBool)false, (NetworkBool)true, (NetworkBool)false);
        Assert.Contains(other.playerSkin.triggers, t => t == "attack1" || t == "attack2");
        Assert.StartsWith("swoosh", other.GetComponent<RandomSoundPlayer2000>().source.clip.name);
        Assert.False(Get<bool>(other, "attackCooldown"));
        Call(other, "RPC_UpdateVisualBasedOnEquippedWeapon", Items.Flashlight, (NetworkBool)false);
        Assert.True(other.flashlightVisual.activeSelf);
        // "Almond Water" plays no drink trigger on the copy, while "Pick Item" plays pick.
        Call(other, "RPC_DoAnimation", "Almond Water");
        Assert.DoesNotContain("drink", other.playerSkin.triggers);
        Call(other, "RPC_DoAnimation", "Pick Item");
        Assert.Contains("pick", other.playerSkin.triggers);
    }
}
