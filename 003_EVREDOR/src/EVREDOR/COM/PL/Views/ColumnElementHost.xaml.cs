using System.Windows.Controls;

namespace EVREDOR.COM.PL.Views
{
    /// <summary>
    /// Interaction logic for ColumnElementHost.xaml
    /// </summary>
    public partial class ColumnElementHost : UserControl
    {
        public ColumnElementHost()
        {
            InitializeComponent();
        }
    }
}
