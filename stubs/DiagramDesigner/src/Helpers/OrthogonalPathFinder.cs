// Stand-in for the third-party WPF library DiagramDesigner, which no package registry serves.
// Written from the group manager's calls: only the members it uses, plus a plain canvas view.
using System.Collections.Generic;
using System.Windows;

namespace DiagramDesigner.Helpers
{
    /// <summary>
    /// Leads a connector out of each end along its side, then joins the two with horizontal and
    /// vertical segments only.
    /// </summary>
    public class OrthogonalPathFinder : IPathFinder
    {
        private const double Margin = 15;

        public List<Point> GetConnectionLine(ConnectorInfoBase source, ConnectorInfoBase sink)
        {
            var start = GetPosition(source);
            var end = GetPosition(sink);
            var startOut = MoveOut(start, source.Orientation);
            var endOut = MoveOut(end, sink.Orientation);
            var points = new List<Point> { start, startOut };
            if (source.Orientation == ConnectorOrientation.Left || source.Orientation == ConnectorOrientation.Right)
            {
                var middleX = (startOut.X + endOut.X) / 2;
                points.Add(new Point(middleX, startOut.Y));
                points.Add(new Point(middleX, endOut.Y));
            }
            else
            {
                var middleY = (startOut.Y + endOut.Y) / 2;
                points.Add(new Point(startOut.X, middleY));
                points.Add(new Point(endOut.X, middleY));
            }
            points.Add(endOut);
            points.Add(end);
            return points;
        }

        /// <summary>
        /// The middle of the item's side that the connector end is attached to.
        /// </summary>
        private static Point GetPosition(ConnectorInfoBase connector)
        {
            var item = ((FullyCreatedConnectorInfo)connector).DataItem;
            var centre = new Point(item.Left + item.ItemWidth / 2, item.Top + item.ItemHeight / 2);
            switch (connector.Orientation)
            {
                case ConnectorOrientation.Left:
                    return new Point(item.Left, centre.Y);
                case ConnectorOrientation.Top:
                    return new Point(centre.X, item.Top);
                case ConnectorOrientation.Right:
                    return new Point(item.Left + item.ItemWidth, centre.Y);
                case ConnectorOrientation.Bottom:
                    return new Point(centre.X, item.Top + item.ItemHeight);
                default:
                    return centre;
            }
        }

        private static Point MoveOut(Point point, ConnectorOrientation orientation)
        {
            switch (orientation)
            {
                case ConnectorOrientation.Left:
                    return new Point(point.X - Margin, point.Y);
                case ConnectorOrientation.Top:
                    return new Point(point.X, point.Y - Margin);
                case ConnectorOrientation.Right:
                    return new Point(point.X + Margin, point.Y);
                case ConnectorOrientation.Bottom:
                    return new Point(point.X, point.Y + Margin);
                default:
                    return point;
            }
        }
    }
}
