// Stand-in for the third-party WPF library DiagramDesigner, which no package registry serves.
// Written from the group manager's calls: only the members it uses, plus a plain canvas view.
// The view models use no WPF types, so they also load where WPF is absent (Mono).
using DiagramDesigner.Helpers;

namespace DiagramDesigner
{
    /// <summary>
    /// A line joining two items. The view draws it along the points the <see cref="PathFinder"/>
    /// gives.
    /// </summary>
    public class ConnectorViewModel : SelectableDesignerItemViewModelBase
    {
        public ConnectorViewModel(FullyCreatedConnectorInfo sourceConnectorInfo, ConnectorInfoBase sinkConnectorInfo)
        {
            SourceConnectorInfo = sourceConnectorInfo;
            SinkConnectorInfo = sinkConnectorInfo;
        }

        public static IPathFinder PathFinder { get; set; }

        public ConnectorInfoBase SinkConnectorInfo { get; private set; }

        public FullyCreatedConnectorInfo SourceConnectorInfo { get; private set; }
    }
}
