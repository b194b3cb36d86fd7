// Stand-in for the vegetation asset package's stored-vegetation asset type (third-party).
using UnityEngine;

namespace AwesomeTechnologies.Vegetation.PersistentStorage
{
    public class PersistentVegetationStoragePackage : ScriptableObject
    {
    }
}
