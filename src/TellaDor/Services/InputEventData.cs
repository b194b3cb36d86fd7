namespace TellaDor.Services
{
    /// <summary>
    /// What a subscriber hears of a press: the action that was pressed.
    /// </summary>
    public class InputEventData
    {
        private readonly int _actionId;

        public InputEventData(int actionId)
        {
            _actionId = actionId;
        }

        public int GetActionId()
        {
            return _actionId;
        }
    }
}
