using UnityEngine;

namespace TellaDor.Services.Infraction
{
    /// <summary>
    /// Asset with the infractions checked for a vehicle (slot 9 of a user vehicle) or a scenery
    /// </summary>
    public class InfractionFilter : ScriptableObject
    {
    }
}
