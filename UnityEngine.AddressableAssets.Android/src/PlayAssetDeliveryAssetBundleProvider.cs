/*
 * Asset bundle provider that keeps all loading behavior of its base class and answers update calls
 * without doing anything.
 */
using System.ComponentModel;
using UnityEngine;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.ResourceProviders;

namespace UnityEngine.AddressableAssets.Android
{
    [DisplayName("Play Asset Delivery Provider")]
    public class PlayAssetDeliveryAssetBundleProvider : AssetBundleProvider, IUpdateReceiver
    {
        /// <summary>
        /// Ignores the elapsed time it is given, so update calls leave the provider's state
        /// unchanged.
        /// </summary>
        public void Update(float unscaledDeltaTime)
        {
        }
    }
}
