// Stand-in for the third-party WPF library DiagramDesigner, which no package registry serves.
// Written from the group manager's calls: only the members it uses, plus a plain canvas view.
// The view models use no WPF types, so they also load where WPF is absent (Mono).
namespace DiagramDesigner
{
    /// <summary>
    /// A connector end attached to a side of an item.
    /// </summary>
    public class FullyCreatedConnectorInfo : ConnectorInfoBase
    {
        public FullyCreatedConnectorInfo(DesignerItemViewModelBase dataItem, ConnectorOrientation orientation)
            : base(orientation)
        {
            DataItem = dataItem;
        }

        public DesignerItemViewModelBase DataItem { get; private set; }
    }
}
