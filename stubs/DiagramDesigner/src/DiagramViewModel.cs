// Stand-in for the third-party WPF library DiagramDesigner, which no package registry serves.
// Written from the group manager's calls: only the members it uses, plus a plain canvas view.
// The view models use no WPF types, so they also load where WPF is absent (Mono).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace DiagramDesigner
{
    /// <summary>
    /// The diagram's items and connectors, the selection and the commands that change them.
    /// </summary>
    public class DiagramViewModel : IDiagramViewModel, INotifyPropertyChanged
    {
        private double _width;

        public DiagramViewModel()
        {
            Items = new ObservableCollection<SelectableDesignerItemViewModelBase>();
            CreateNewDiagramCommand = new DelegateCommand(p => Items.Clear());
            RemoveItemCommand = new DelegateCommand(p => Items.Remove((SelectableDesignerItemViewModelBase)p));
            ClearSelectedItemsCommand = new DelegateCommand(p =>
            {
                foreach (var item in Items)
                {
                    item.IsSelected = false;
                }
            });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Deselects every item.
        /// </summary>
        public ICommand ClearSelectedItemsCommand { get; private set; }

        /// <summary>
        /// Removes every item.
        /// </summary>
        public ICommand CreateNewDiagramCommand { get; private set; }

        public ObservableCollection<SelectableDesignerItemViewModelBase> Items { get; private set; }

        /// <summary>
        /// Removes the item given as parameter; an item no longer in the diagram is ignored.
        /// </summary>
        public ICommand RemoveItemCommand { get; private set; }

        /// <summary>
        /// A new list of the selected items on every call.
        /// </summary>
        public List<SelectableDesignerItemViewModelBase> SelectedItems
        {
            get { return Items.Where(i => i.IsSelected).ToList(); }
        }

        /// <summary>
        /// The least width the view gives the diagram.
        /// </summary>
        public double Width
        {
            get { return _width; }
            set
            {
                if (_width != value)
                {
                    _width = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Width)));
                }
            }
        }
    }
}
