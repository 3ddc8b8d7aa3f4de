using System;

namespace Civil3DIL.Core.Commands
{
    /// <summary>
    /// Command that runs the given action and ignores its parameter; it can always execute.
    /// </summary>
    public class DelegateCommand : RelayCommand
    {
        public DelegateCommand(Action execute)
            : base(parameter => execute())
        {
        }
    }
}
