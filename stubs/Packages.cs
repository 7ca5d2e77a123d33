// Stand-in for the engine packages that the parts use: UnityEngine.SceneManagement, UnityEngine.UI,
// UnityEngine.Events, TMPro, UnityEngine.Localization, UnityEngine.ResourceManagement and
// UnityEngine.Playables, and the engine's internal DrivenPropertyManager. Nothing is drawn or loaded:
// each keeps its state so that a caller can see the effect.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Localization.Settings;

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name { get; internal set; } }

    public static class SceneManager
    {
        static Scene active;
        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => active.name = sceneName;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        event UnityAction listeners;
        public void AddListener(UnityAction call) => listeners += call;
        public void Invoke() => listeners?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Button : Component { public UnityEvent onClick = new(); }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component { public string text = ""; }
    public class TMP_InputField : UnityEngine.Component { public string text = ""; }
}

namespace UnityEngine.Localization
{
    public class Locale
    {
        public string LocaleName;
        /// <summary>The locale's string table, by entry.</summary>
        public Dictionary<string, string> strings = new();
    }

    public class LocalizedString
    {
        public string TableEntryReference;
        public bool IsEmpty => string.IsNullOrEmpty(TableEntryReference);
        public string GetLocalizedString() => LocalizationSettings.SelectedLocale.strings.GetValueOrDefault(TableEntryReference, "");
    }
}

namespace UnityEngine.Localization.Settings
{
    public static class LocalizationSettings { public static Locale SelectedLocale { get; set; } }
}

namespace UnityEngine.ResourceManagement
{
    /// <summary>The resource manager calls Update on each receiver every frame.</summary>
    public interface IUpdateReceiver { void Update(float unscaledDeltaTime); }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public class AssetBundleProvider { }
}

namespace UnityEngine.Playables
{
    public class PlayableDirector : Component
    {
        internal static DateTime? lastFrameTimingReset;
        internal static void ResetFrameTiming() => lastFrameTimingReset = DateTime.Now;
    }
}

namespace UnityEngine
{
    /// <summary>Not public in the engine: what each driver drives, as (target, property path).</summary>
    internal static class DrivenPropertyManager
    {
        internal static readonly Dictionary<Object, List<(Object target, string propertyPath)>> driven = new();

        public static void RegisterProperty(Object driver, Object target, string propertyPath)
        {
            if (!driven.TryGetValue(driver, out var properties)) driven[driver] = properties = new();
            properties.Add((target, propertyPath));
        }

        public static void UnregisterProperties(Object driver) => driven.Remove(driver);
    }
}
