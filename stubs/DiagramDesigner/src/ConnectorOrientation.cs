// Stand-in for the third-party WPF library DiagramDesigner, which no package registry serves.
// Written from the group manager's calls: only the members it uses, plus a plain canvas view.
// The view models use no WPF types, so they also load where WPF is absent (Mono).
namespace DiagramDesigner
{
    /// <summary>
    /// The side of an item a connector is attached to.
    /// </summary>
    public enum ConnectorOrientation
    {
        None,
        Left,
        Top,
        Right,
        Bottom
    }
}
