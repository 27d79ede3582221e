// Stand-in for the third-party WPF library DiagramDesigner, which no package registry serves.
// Written from the group manager's calls: only the members it uses, plus a plain canvas view.
// The view models use no WPF types, so they also load where WPF is absent (Mono).
using System.Collections.ObjectModel;

namespace DiagramDesigner
{
    /// <summary>
    /// A diagram: the items and connectors it shows.
    /// </summary>
    public interface IDiagramViewModel
    {
        ObservableCollection<SelectableDesignerItemViewModelBase> Items { get; }
    }
}
