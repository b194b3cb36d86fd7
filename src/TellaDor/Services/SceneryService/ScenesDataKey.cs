/*
 * Serializable dictionary key for a scenery and localization pair. Id is a readable string of the
 * two enum names separated by a space, and every ChangeKey rebuilds it. The nested comparer
 * ignores Id and IsExpanded and matches on the enum pair alone, so keys built separately find the
 * same entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TellaDor.Services.SceneryService
{
    [System.Serializable]
    public class ScenesDataKey
    {
        [SerializeField] private string _id;
        [SerializeField] private SceneryParams.TScenery _scenery;
        [SerializeField] private SceneryParams.TLocalization _localization;
        [SerializeField] private bool _isExpanded;

        /// <summary>
        /// Defaults to the DEFAULT pair, so Id is filled even for a key made without arguments.
        /// </summary>
        public ScenesDataKey()
        {
            ChangeKey(SceneryParams.TScenery.DEFAULT, SceneryParams.TLocalization.DEFAULT);
        }

        public ScenesDataKey(SceneryParams.TScenery scenery, SceneryParams.TLocalization localization)
        {
            ChangeKey(scenery, localization);
        }

        public void ChangeKey(SceneryParams.TScenery scenery, SceneryParams.TLocalization localization)
        {
            _id = $"{scenery} {localization}";
            _scenery = scenery;
            _localization = localization;
        }

        public SceneryParams.TScenery Scenery => _scenery;

        public SceneryParams.TLocalization Localization => _localization;

        public string Id => _id;

        public bool IsExpanded
        {
            get => _isExpanded;
            set => _isExpanded = value;
        }

        public class EqualityComparer : IEqualityComparer<ScenesDataKey>
        {
            public bool Equals(ScenesDataKey x, ScenesDataKey y)
            {
                // Two nulls count as equal by reference; a single null argument throws on the
                // property access.
                return ReferenceEquals(x, y) || (x.Scenery == y.Scenery && x.Localization == y.Localization);
            }

            public int GetHashCode(ScenesDataKey obj)
            {
                // XOR of the two enum values: 1 and 2 give 3, as do 3 and 0; such collisions only
                // cost extra Equals checks.
                return (int)obj.Scenery ^ (int)obj.Localization;
            }
        }
    }
}
