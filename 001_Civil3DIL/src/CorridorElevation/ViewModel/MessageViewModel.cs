using Civil3DIL.Core.BaseVM;

namespace Civil3DIL.CorridorElevation.ViewModel
{
    /// <summary>
    /// Data context for MessageView: the text shown, and CloseCommand for its OK button.
    /// </summary>
    public class MessageViewModel : BaseViewModel
    {
        public MessageViewModel(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}
