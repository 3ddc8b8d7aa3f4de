/*
 * An empty view model that serves only as the window's data context.
 */
namespace Civil3DIL.ObjectsToProfile.ViewModel
{
    class MainViewModel
    {
        public MainViewModel(){ }   
    }
}
