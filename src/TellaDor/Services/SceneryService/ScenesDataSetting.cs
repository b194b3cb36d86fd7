/*
 * Asset that maps each scenery and localization pair to its ScenesDataModifier and looks settings
 * up by the enums' names. The constructor seeds one entry per pair, and Add and Remove keep at
 * most one entry per pair. All keys compare through ScenesDataKey's comparer.
 */
using System.Collections.Generic;
using Assets.tellador.CommonTools.Utils;
using UnityEngine;

namespace TellaDor.Services.SceneryService
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "ScenesDataSetting.asset", menuName = "ScenesData Setting", order = 2000)]
    public class ScenesDataSetting : ScriptableObject
    {
        [SerializeField] private SerializeDictionaryScenesData _setting = new SerializeDictionaryScenesData();

        public ScenesDataSetting()
        {
            // Casts each index to the enum, so this covers the declared members only when their
            // values run 0, 1, 2 and so on; 3 sceneries and 2 localizations give 6 entries.
            for (int i = 0; i < System.Enum.GetNames(typeof(SceneryParams.TScenery)).Length; i++)
            {
                var scenery = (SceneryParams.TScenery)i;
                for (int j = 0; j < System.Enum.GetNames(typeof(SceneryParams.TLocalization)).Length; j++)
                {
                    var localization = (SceneryParams.TLocalization)j;
                    Add(scenery, localization);
                }
            }
        }

        public SerializeDictionary<ScenesDataKey, ScenesDataModifier> Setting => _setting;

        public void Add(SceneryParams.TScenery scenery, SceneryParams.TLocalization localization)
        {
            var newKey = new ScenesDataKey(scenery, localization);
            // An existing pair is left untouched and keeps its modifier.
            if (!Setting.ContainsKey(newKey))
            {
                Setting.Add(newKey, new ScenesDataModifier());
            }
        }

        public void Remove(SceneryParams.TScenery scenery, SceneryParams.TLocalization localization)
        {
            var key = new ScenesDataKey(scenery, localization);
            // Removing an absent pair does nothing.
            if (Setting.ContainsKey(key))
            {
                Setting.Remove(key);
            }
        }

        public T GetSetting<T>(string scenery, string localization) where T : ScriptableObject
        {
            // Enum.Parse matches member names case-sensitively and throws for a name that is not a
            // member.
            var objKey = new ScenesDataKey(
                (SceneryParams.TScenery)System.Enum.Parse(typeof(SceneryParams.TScenery), scenery),
                (SceneryParams.TLocalization)System.Enum.Parse(typeof(SceneryParams.TLocalization), localization)
                );

            // Null results when the pair has no entry, or when its modifier holds no asset of type
            // T.
            if (Setting.TryGetValue(objKey, out var value))
            {
                return value.GetScenerySetting<T>();
            }

            return null;
        }

        [System.Serializable]
        public class SerializeDictionaryScenesData : SerializeDictionary<ScenesDataKey, ScenesDataModifier>
        {
            /// <summary>
            /// Supplies the pair comparer, so a lookup with a freshly built key finds the stored
            /// one.
            /// </summary>
            public SerializeDictionaryScenesData() : base(new ScenesDataKey.EqualityComparer())
            {

            }
        }
    }
}
