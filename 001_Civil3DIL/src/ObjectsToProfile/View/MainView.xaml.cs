/*
 * Each read of Instance closes any earlier window and returns a new one bound to a fresh
 * MainViewModel, so two reads give two different windows.
 */
using Civil3DIL.ObjectsToProfile.ViewModel;
using System.Windows;

namespace Civil3DIL.ObjectsToProfile.View
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window
    {
        private static MainView _instance;
        public static MainView Instance
        {
            get
            {
                if (_instance != null)
                {
                    // The data context is cleared before closing so the old window lets go of its
                    // view model.
                    _instance.DataContext = null;
                    _instance.Close();
                    _instance = null;
                }

                _instance = new MainView();
                MainViewModel viewModel = new MainViewModel();
                _instance.DataContext = viewModel;
                return _instance;
            }
        }

        private MainView()
        {
            InitializeComponent();
        }
    }
}
