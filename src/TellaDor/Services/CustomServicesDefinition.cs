using UnityEngine;

namespace TellaDor.Services
{
    /// <summary>
    /// Asset naming the custom services of a vehicle (slot 14 of a user vehicle)
    /// </summary>
    public class CustomServicesDefinition : ScriptableObject
    {
    }
}
