/*
 * Shows the corridor elevations dialog modally, each call in a fresh window.
 */
using Civil3DIL.CorridorElevation.View;

namespace Civil3DIL.CorridorElevation
{
    public static class CMD
    {
        public static void ExecuteCMD()
        {
            MainView.Instance.ShowDialog();
        }
    }
}
