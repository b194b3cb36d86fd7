using UnityEngine;

namespace TellaDor.Services.Statistics
{
    /// <summary>
    /// Asset with the statistics kept for a vehicle (slot 4 of a user vehicle)
    /// </summary>
    public class StatisticsFilter : ScriptableObject
    {
    }
}
