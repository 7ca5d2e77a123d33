/*
 * Static references to the scene's HUD texts, bars and panels, which are filled in from outside
 * before use, plus helpers that fill and show the notification, error and yes/no panels. The
 * yes/no panel keeps one pending callback: each ShowYesNoPanel replaces it, Yes hides the panel
 * and runs it, and No only hides it. StartGame, the start button's action, closes the start
 * screen, marks the local player as started and locks the cursor.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The HUD and panels of the level, set by the scene, and the messages shown on them.
/// </summary>
public static class UIStuff
{
    // HUD
    public static TextMeshProUGUI actionText;
    public static TextMeshProUGUI totalChipsText;
    public static TextMeshProUGUI flashlightChargeText;
    public static TextMeshProUGUI batteryPercentage;
    public static TextMeshProUGUI almondWaterAmountText;
    public static TextMeshProUGUI marshmallowAmountText;
    public static TextMeshProUGUI healthKitAmountText;
    public static Image batteryBar;
    public static Image backpackCapacityBar;
    public static Image useOrAttackIcon;

    // Panels
    public static GameObject startScreen;
    public static GameObject backpackPanel;
    public static GameObject emotePanel;
    public static GameObject notificationPanel;
    public static TextMeshProUGUI notificationText;
    public static GameObject errorPanel;
    public static TextMeshProUGUI errorTitle;
    public static TextMeshProUGUI errorText;
    public static GameObject yesNoPanel;
    public static TextMeshProUGUI yesNoTitle;
    public static TextMeshProUGUI yesNoText;

    // Backpack Item Info
    public static TextMeshProUGUI itemInfoName;
    public static TextMeshProUGUI itemInfoAmount;
    public static TextMeshProUGUI itemInfoDescription;
    /// <summary>
    /// The backpack component, kept here so its maximumDropAmount can be read through UIStuff.
    /// </summary>
    public static BackpackPanel code;

    static Action onYes;

    public static void ShowNotification(string text)
    {
        notificationText.text = text;
        notificationPanel.SetActive(true);
    }

    public static void ShowError(string title, string text)
    {
        errorTitle.text = title;
        errorText.text = text;
        errorPanel.SetActive(true);
    }

    public static void ShowYesNoPanel(string title, string text, Action onYes)
    {
        yesNoTitle.text = title;
        yesNoText.text = text;
        UIStuff.onYes = onYes;
        yesNoPanel.SetActive(true);
    }

    // Yes/no panel buttons
    public static void Yes()
    {
        // Hiding the panel first lets the callback open a new question without that question being
        // closed again.
        yesNoPanel.SetActive(false);
        onYes();
    }

    public static void No()
    {
        yesNoPanel.SetActive(false);
    }

    // Start screen button
    public static void StartGame()
    {
        startScreen.SetActive(false);
        // Setting gameStarted lets DarkArea begin its checks. This needs CommonVars.ourPlayer,
        // which Player.Spawned sets on the input-authority copy.
        CommonVars.ourPlayer.gameStarted = true;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }
}
