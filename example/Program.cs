/*
 * Runs the game from text commands. Host fills the account, builds the scene and steps two frames;
 * after that, each Run command presses a key, clicks, aims, moves or waits, steps a second of
 * frames (or the waited time) and returns Screen's snapshot of the panels, HUD, player and world.
 * Main runs that console loop, or, given 002 or 003, one of two standalone examples: finding an
 * asset bundle provider by display name and handing it frame time, or registering driven
 * properties and then resetting playable frame timing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Gateway.Contracts;
using TMPro;
using Unity.LiveCapture.Internal;
using UnityEngine;
using UnityEngine.AddressableAssets.Android;
using UnityEngine.Localization.Settings;
using UnityEngine.Playables;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part for the game: loads the scene, then runs the player's commands frame by
/// frame and prints what the screen shows.
/// </summary>
public class Host
{
    public const float FrameTime = 0.05f;
    // A command takes a second: the key is down in the first frame
    public const int FramesPerCommand = 20;

    /// <summary>
    /// The default inventory follows AccountInfo's order: battery 50, no squirt guns, one almond
    /// water, one marshmallow and one health kit.
    /// </summary>
    public Host(string inventory = "50&0&1&1&1", string username = "player", bool offline = false)
    {
        // The account is filled before Build because Build reads the username for My Car's owner.
        AccountInfo.inventory = inventory;
        AccountInfo.username = username;
        AccountInfo.offlineMode = offline;
        GameScene.Build();
        // Screen and Run read CommonVars.ourPlayer, which Player.Spawned sets for the
        // input-authority player, so the player must have spawned during these frames.
        Frames(2);
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Engine.Frame(FrameTime);
    }

    /// <summary>
    /// An exact, case-insensitive object-name match, so "almond water" finds Almond Water.
    /// </summary>
    static bool Named(UnityEngine.Object o, string name) => string.Equals(o.name, name, StringComparison.OrdinalIgnoreCase);

    public string Run(string line)
    {
        // Splits only once, so "click Health Kit" gives the command click and the argument Health
        // Kit. Command words stay case-sensitive, so Click falls through to the help line.
        var words = line.Trim().Split(' ', 2);
        string arg = words.Length > 1 ? words[1].Trim() : "";
        var player = CommonVars.ourPlayer;
        int frames = FramesPerCommand;
        switch (words[0])
        {
            case "start":
                // Works only while the start screen is active, since click finds active buttons
                // only.
                return Run("click Start");
            case "look":
                // FindObjectsOfType skips inactive objects, so prefabs are never targets, while
                // any active collider counts, including the dark area's.
                var target = UnityEngine.Object.FindObjectsOfType<Collider>().FirstOrDefault(c => Named(c, arg));
                if (!target)
                    return "nothing called " + arg;
                var camera = player.transform.Find("Camera Root/Look Root/Player Camera");
                // While the player's camera rotation is locked, the view stays where it is, though
                // the frames still run.
                if (!player.cameraRotationLocked)
                    camera.rotation = Quaternion.LookRotation(target.transform.position - camera.position);
                break;
            case "press":
                if (!Enum.TryParse(arg, true, out KeyCode key))
                    return "no key " + arg;
                Input.Press(key);
                break;
            case "scroll":
                Input.Scroll(arg == "up" ? 0.1f : -0.1f);
                break;
            case "click":
                // Buttons in hidden panels are not found, which gives the no button reply.
                var button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => Named(b, arg));
                if (!button)
                    return "no button " + arg + " on the screen";
                button.onClick.Invoke();
                break;
            case "type":
                // Drop Amount is the only input field, so this needs the backpack panel open.
                var field = UnityEngine.Object.FindObjectOfType<TMP_InputField>();
                if (!field)
                    return "no field on the screen";
                field.text = arg;
                break;
            case "move":
                // Needs three invariant-culture numbers, such as move 60 1 0; fewer values or a
                // non-number throws.
                var xyz = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                player.transform.position = new Vector3(xyz[0], xyz[1], xyz[2]);
                break;
            case "locale":
                LocalizationSettings.SelectedLocale = arg == "fa" ? GameScene.persian : GameScene.english;
                break;
            case "wait":
                // Seconds become frames: wait 2.5 gives 2.5 / 0.05 = 50 frames instead of the
                // usual 20.
                frames = (int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) / FrameTime);
                break;
            default:
                return "commands: start, look NAME, press E|Tab|Q|H, scroll up|down, click NAME, type TEXT, move X Y Z, locale en|fa, wait SECONDS, quit";
        }
        // Only commands that break out of the switch advance time; the early replies leave the
        // game untouched.
        Frames(frames);
        return Screen();
    }

    /// <summary>
    /// What the screen shows. A notification, an error or a sound is shown once.
    /// </summary>
    public string Screen()
    {
        var player = CommonVars.ourPlayer;
        var inventory = player.GetComponent<Inventory>();
        var mySource = player.GetComponent<AudioSource>();
        var lines = new List<string>();
        if (UIStuff.startScreen.activeSelf)
            lines.Add("start screen (type start)");
        if (UIStuff.actionText.gameObject.activeInHierarchy && UIStuff.actionText.text != "")
            lines.Add("action: " + UIStuff.actionText.text);
        if (UIStuff.notificationPanel.activeSelf)
            lines.Add("notification: " + UIStuff.notificationText.text);
        if (UIStuff.errorPanel.activeSelf)
            lines.Add("error: " + UIStuff.errorTitle.text + " - " + UIStuff.errorText.text);
        if (UIStuff.yesNoPanel.activeSelf)
            lines.Add("question: " + UIStuff.yesNoTitle.text + " - " + UIStuff.yesNoText.text + " (click yes or no)");
        if (mySource.isPlaying)
            lines.Add("sound: " + mySource.clip.name);
        // Notifications, errors and sounds are cleared once they have been read, while the yes/no
        // panel is left open for a click.
        UIStuff.notificationPanel.SetActive(false);
        UIStuff.errorPanel.SetActive(false);
        mySource.Stop();
        if (UIStuff.backpackPanel.activeSelf)
            lines.Add("backpack open" + (UIStuff.itemInfoName.text == "" ? "" : $": {UIStuff.itemInfoName.text} | {UIStuff.itemInfoAmount.text} | {UIStuff.itemInfoDescription.text} | drop at most {UIStuff.code.maximumDropAmount:0}"));
        if (CommonVars.usingTerminal)
            lines.Add("terminal open");
        // Backpack fill is printed as a percent: a fillAmount of 0.25, for example 5 of 20 volume,
        // shows as 25%.
        lines.Add($"hud: almond water {UIStuff.almondWaterAmountText.text} | marshmallows {UIStuff.marshmallowAmountText.text} | health kits {UIStuff.healthKitAmountText.text} | chips {UIStuff.totalChipsText.text} | battery {UIStuff.batteryPercentage.text} | backpack {UIStuff.backpackCapacityBar.fillAmount * 100:0}% | icon {UIStuff.useOrAttackIcon.sprite?.name ?? "-"}");
        // A Smiler is reported as attacking whenever any Entity holds a non-null attackTarget.
        lines.Add($"player: {CommonVars.ourCurrentWeapon} | lamp {(inventory.flashlightLight.activeInHierarchy ? "on" : "off")} | hp {player.hp} | eye {player.GetComponent<Eye>().currentState} | scene {SceneManager.GetActiveScene().name} | at {player.transform.position}"
            + (player.inAVehicle != "" ? " | in " + player.inAVehicle : "")
            + (UnityEngine.Object.FindObjectsOfType<Entity>().Any(e => e.attackTarget) ? " | a Smiler attacks" : ""));
        // Lists active collectibles only, so the world clones appear but the inactive prefabs do
        // not. The flashlight's charge prints as a rounded percent and the others as xCount.
        lines.Add("world: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Item>().Where(i => i.collectible)
            .Select(i => $"{i.name} {(i.itemName == Items.Flashlight ? i.charge.ToString("N0") + "%" : "x" + i.charge)} {i.transform.position}")));
        return string.Join(Environment.NewLine, lines);
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        // A first argument of 002 or 003 runs one of the two examples instead of the game, and
        // their other arguments have defaults.
        if (args.Length > 0 && args[0] == "002")
            ProviderExample(args.Length > 1 ? args[1] : "Play Asset Delivery Provider", args.Length > 2 ? float.Parse(args[2], CultureInfo.InvariantCulture) : 0.016f);
        else if (args.Length > 0 && args[0] == "003")
            LiveCaptureExample(args.Length > 1 ? args[1] : "Driver", args.Length > 2 ? args.Skip(2).ToArray() : new[] { "m_LocalPosition.x", "m_LocalPosition.y" });
        else
        {
            // The arguments are the inventory string, the username, and the word offline anywhere
            // for offline mode.
            var host = new Host(args.Length > 0 ? args[0] : "50&0&1&1&1", args.Length > 1 ? args[1] : "player", args.Contains("offline"));
            Console.WriteLine(host.Screen());
            // Reads until end of input or quit, skips blank lines, and prints each reply after an
            // echo of its command.
            for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
                if (line.Trim() != "")
                    Console.WriteLine("> " + line.Trim() + Environment.NewLine + host.Run(line));
        }
    }

    // Picks the provider by its shown name, as the editor's provider list does, and hands it a frame's time.
    static void ProviderExample(string displayName, float unscaledDeltaTime)
    {
        // Scans the assembly holding PlayAssetDeliveryAssetBundleProvider for the first type whose
        // DisplayName matches exactly.
        var type = typeof(PlayAssetDeliveryAssetBundleProvider).Assembly.GetTypes()
            .FirstOrDefault(t => t.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName == displayName);
        if (type == null)
        {
            Console.WriteLine($"no provider is shown as \"{displayName}\"");
            return;
        }
        var provider = Activator.CreateInstance(type);
        Console.WriteLine($"\"{displayName}\" is {type.FullName}, an {nameof(AssetBundleProvider)}: {provider is AssetBundleProvider}");
        // Only providers that implement IUpdateReceiver take the frame time, and they receive it
        // once.
        if (provider is IUpdateReceiver receiver)
        {
            receiver.Update(unscaledDeltaTime);
            Console.WriteLine($"the resource manager handed it {unscaledDeltaTime} s of frame time");
        }
        else
            Console.WriteLine("it takes no frame time");
    }

    static void LiveCaptureExample(string driverName, string[] propertyPaths)
    {
        var driver = new GameObject(driverName);
        var target = new GameObject("Target");
        // Each path is registered with the driver and the target object.
        foreach (var path in propertyPaths)
            DrivenPropertyManagerInternal.RegisterProperty(driver, target, path);
        PrintDriven("registered");
        // The second print shows whatever remains after this driver's properties are unregistered.
        DrivenPropertyManagerInternal.UnregisterProperties(driver);
        PrintDriven("unregistered " + driverName);
        PlayableDirectorInternal.ResetFrameTiming();
        // Prints nothing after the colon when no reset time is recorded.
        Console.WriteLine("frame timing last reset: " + PlayableDirector.lastFrameTimingReset?.ToString("HH:mm:ss.fff"));
    }

    /// <summary>
    /// Lists each key's name followed by its entries as target.propertyPath, or nothing when the
    /// collection is empty.
    /// </summary>
    static void PrintDriven(string step) =>
        Console.WriteLine(step + ": the engine holds " + (DrivenPropertyManager.driven.Count == 0 ? "nothing" :
            string.Join("; ", DrivenPropertyManager.driven.Select(d => d.Key.name + " drives " + string.Join(", ", d.Value.Select(p => p.target.name + "." + p.propertyPath))))));
}
