/*
 * Holds the UIField list that a view binds to; only assigning a new list raises PropertyChanged,
 * so adding to or removing from the current list does not refresh bindings.
 */
using System.Collections.Generic;
using System.ComponentModel;
using EVREDOR.COM.PL.Model;

namespace EVREDOR.COM.PL.ViewModels
{
    /// <summary>
    /// Data context of the column view.
    /// </summary>
    public class HostVM : INotifyPropertyChanged
    {
        private List<UIField> _uiFieldListX = new List<UIField>();

        public event PropertyChangedEventHandler PropertyChanged;

        public List<UIField> UIFieldListX
        {
            get { return _uiFieldListX; }
            set
            {
                _uiFieldListX = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UIFieldListX"));
            }
        }
    }
}
