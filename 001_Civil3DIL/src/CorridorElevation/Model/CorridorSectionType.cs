using Civil3DIL.Core.BaseVM;

namespace Civil3DIL.CorridorElevation.Model
{
    /// <summary>
    /// Text placement option of the corridor elevations dialog; the check box binds IsSelected.
    /// </summary>
    public class CorridorSectionType : ObservableObject
    {
        private bool _isSelected;

        public SelectionType SType { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value, "IsSelected"); }
        }
    }
}
