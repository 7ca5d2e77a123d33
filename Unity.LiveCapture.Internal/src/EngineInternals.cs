/*
 * Wraps engine calls so the rest of this namespace can register and release the properties a
 * driver object controls, and reset frame timing for playable directors; each method passes its
 * arguments straight through.
 */
using System;
using UnityEngine.Playables;

namespace Unity.LiveCapture.Internal
{
    static class DrivenPropertyManagerInternal
    {
        public static void RegisterProperty(UnityEngine.Object driver, UnityEngine.Object target, string propertyPath)
        {
            UnityEngine.DrivenPropertyManager.RegisterProperty(driver, target, propertyPath);
        }

        /// <summary>
        /// Counterpart to RegisterProperty: it takes only the driver, so it releases registrations
        /// by the driver that made them.
        /// </summary>
        public static void UnregisterProperties(UnityEngine.Object driver)
        {
            UnityEngine.DrivenPropertyManager.UnregisterProperties(driver);
        }
    }

    static class PlayableDirectorInternal
    {
        public static void ResetFrameTiming()
        {
            PlayableDirector.ResetFrameTiming();
        }
    }
}
