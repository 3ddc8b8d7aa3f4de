using Autodesk.AutoCAD.DatabaseServices;
using Civil3DIL.Core.BaseVM;

namespace Civil3DIL.CorridorElevation.Model
{
    /// <summary>
    /// List entry of the corridor elevations dialog; the check box binds IsSelected.
    /// </summary>
    public class CivilSubAssembly : ObservableObject
    {
        private bool _isSelected;

        public string Name { get; set; }

        public ObjectId ObjectId { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value, "IsSelected"); }
        }
    }
}
