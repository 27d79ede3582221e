// Stand-in for the third-party WPF library DiagramDesigner, which no package registry serves.
// Written from the group manager's calls: only the members it uses, plus a plain canvas view.
// The view models use no WPF types, so they also load where WPF is absent (Mono).
using System.ComponentModel;

namespace DiagramDesigner
{
    /// <summary>
    /// Anything a diagram holds (an item or a connector) that the user can select.
    /// </summary>
    public abstract class SelectableDesignerItemViewModelBase : INotifyPropertyChanged
    {
        private bool _isSelected;

        protected SelectableDesignerItemViewModelBase()
        {
        }

        protected SelectableDesignerItemViewModelBase(int id, IDiagramViewModel parent)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
