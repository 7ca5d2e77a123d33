/*
 * Tests engine-side pieces on their own: a provider type found only through its DisplayName, the
 * driven-property registry keyed by driver, and the director's frame-timing reset. Parallel test
 * runs are switched off for the whole assembly, so tests that touch shared static state, such as
 * DrivenPropertyManager.driven and PlayableDirector.lastFrameTimingReset, run one at a time.
 */
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Unity.LiveCapture.Internal;
using UnityEngine;
using UnityEngine.AddressableAssets.Android;
using UnityEngine.Playables;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.ResourceProviders;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PartsTests
{
    [Fact]
    public void ProviderIsShownByItsNameAndTakesTheFrameTime()
    {
        // Single throws unless exactly one type in the assembly carries that display name.
        var type = typeof(PlayAssetDeliveryAssetBundleProvider).Assembly.GetTypes()
            .Single(t => t.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName == "Play Asset Delivery Provider");
        var provider = System.Activator.CreateInstance(type);
        Assert.IsAssignableFrom<AssetBundleProvider>(provider);
        ((IUpdateReceiver)provider).Update(0.016f);
    }

    [Fact]
    public void DrivenPropertiesReachTheEngine()
    {
        var driver = new GameObject("Driver");
        var target = new GameObject("Target");
        DrivenPropertyManagerInternal.RegisterProperty(driver, target, "m_LocalPosition.x");
        DrivenPropertyManagerInternal.RegisterProperty(driver, target, "m_LocalPosition.y");
        // Paths are kept in registration order under their driver.
        Assert.Equal(new[] { "m_LocalPosition.x", "m_LocalPosition.y" }, DrivenPropertyManager.driven[driver].Select(p => p.propertyPath));
        Assert.Same(target, DrivenPropertyManager.driven[driver][0].target);
        DrivenPropertyManagerInternal.UnregisterProperties(driver);
        // Unregistering removes the driver's whole entry, not just its paths.
        Assert.False(DrivenPropertyManager.driven.ContainsKey(driver));
    }

    [Fact]
    public void ResetFrameTimingReachesTheDirector()
    {
        // Cleared first so that a non-null value can only come from this call.
        PlayableDirector.lastFrameTimingReset = null;
        PlayableDirectorInternal.ResetFrameTiming();
        Assert.NotNull(PlayableDirector.lastFrameTimingReset);
    }
}
