/*
 * Asset holding the frame-rate thresholds, and the render intervals in seconds, that
 * FrameRateService uses for each of its four camera tiers.
 */
using UnityEngine;

namespace TellaDor.Services.FrameRateService
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "FrameRateSetting.asset", menuName = "ScenerySetting/Frame Rate Setting", order = 2000)]
    public class FrameRateSetting : ScriptableObject
    {
        /// <summary>
        /// Must descend from High to Low, since the tiers are tested in that order.
        /// </summary>
        public int HighFrameRate = 45;
        public int MidHighFrameRate = 35;
        public int MidLowFrameRate = 30;
        public int LowFrameRate = 20;

        public float HighUpdateInterval = 0.01f;
        public float MidHighUpdateInterval = 0.01f;
        public float MidLowUpdateInterval = 0.01f;
        public float LowUpdateInterval = 0.01f;
    }
}
