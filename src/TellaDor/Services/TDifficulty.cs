/*
 * Difficulty levels that the traffic service's spawn methods take.
 */
namespace TellaDor.Services
{
    public enum TDifficulty
    {
        Easy,
        Medium,
        Hard
    }
}
