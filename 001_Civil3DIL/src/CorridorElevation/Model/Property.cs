using Civil3DIL.Core.BaseVM;

namespace Civil3DIL.CorridorElevation.Model
{
    /// <summary>
    /// A named switch of the dialog; the check box shows DisplayName and binds IsSelected.
    /// </summary>
    public class Property : ObservableObject
    {
        private bool _isSelected;

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value, "IsSelected"); }
        }
    }
}
