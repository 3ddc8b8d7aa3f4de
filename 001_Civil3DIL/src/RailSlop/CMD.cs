/*
 * The whole command runs inside the view model's constructor.
 */
using Civil3DIL.RailSlop.ViewModel;

namespace Civil3DIL.RailSlop
{
    public class CMD
    {
        public static void ExecuteRailSlopUpdateCMD()
        {
            var viewModel = new RailSlopUpdateViewModel();
        }
    }
}
