// Stand-in for the third-party WPF library DiagramDesigner, which no package registry serves.
// Written from the group manager's calls: only the members it uses, plus a plain canvas view.
// The view models use no WPF types, so they also load where WPF is absent (Mono).
namespace DiagramDesigner
{
    /// <summary>
    /// One end of a connector.
    /// </summary>
    public abstract class ConnectorInfoBase
    {
        protected ConnectorInfoBase(ConnectorOrientation orientation)
        {
            Orientation = orientation;
        }

        public ConnectorOrientation Orientation { get; private set; }
    }
}
