/*
 * Constructing the view model runs the profile view prompt and hatch report.
 */
using Civil3DIL.Calculation.ViewModel;

namespace Civil3DIL.Calculation
{
    public static class SupportWallCMD
    {
        public static void ExecuteSupportWallCMD()
        {
            SupprortWallViewModel vm = new SupprortWallViewModel();
        }

    }
}
