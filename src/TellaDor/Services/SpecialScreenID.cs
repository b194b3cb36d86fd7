/*
 * Names the special screens that ShowScreen and HideScreen select by.
 */
namespace TellaDor.Services
{
    public enum SpecialScreenID
    {
        Video,
        Gif,
        Results
    }
}
