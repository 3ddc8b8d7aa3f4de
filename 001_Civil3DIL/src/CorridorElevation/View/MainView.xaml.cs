using Civil3DIL.CorridorElevation.ViewModel;
using System.Windows;

namespace Civil3DIL.CorridorElevation.View
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window
    {
        // The view model closes the dialog through this field.
        internal static MainView _instance;

        /// <summary>
        /// Every read closes any earlier window and returns a new one with a fresh view model.
        /// </summary>
        public static MainView Instance
        {
            get
            {
                if (_instance != null)
                {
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
