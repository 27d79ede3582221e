// Stand-in for the third-party WPF library DiagramDesigner, which no package registry serves.
// Written from the group manager's calls: only the members it uses, plus a plain canvas view.
using System.Collections.Generic;
using System.Windows;

namespace DiagramDesigner.Helpers
{
    /// <summary>
    /// Computes the points a connector is drawn through.
    /// </summary>
    public interface IPathFinder
    {
        List<Point> GetConnectionLine(ConnectorInfoBase source, ConnectorInfoBase sink);
    }
}
