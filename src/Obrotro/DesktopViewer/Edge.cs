using System.Collections.Generic;
using System.Drawing;

namespace Obrotro.DesktopViewer
{
    /// <summary>
    /// One side of a rectangle in screen coordinates: where it starts, how long it runs and which
    /// way it faces. Names are a prefix, "Outer" or "Inner", then Top, Left, Bottom or Right.
    /// </summary>
    public class Edge
    {
        public Edge(Point origin, int length, EdgeDirection direction, string name, bool outer)
        {
            Origin = origin;
            Length = length;
            Direction = direction;
            Name = name;
            Outer = outer;
        }

        public Point Origin { get; }
        public int Length { get; }
        public EdgeDirection Direction { get; }
        public string Name { get; }
        public bool Outer { get; }

        /// <summary>
        /// Adds the rectangle's four sides. Outer sides face away from the rectangle, inner sides
        /// face into it.
        /// </summary>
        public static void AddEdges(IList<Edge> edges, Rectangle rectangle, bool outer, string prefix)
        {
            string side = prefix + (outer ? "Outer" : "Inner");
            edges.Add(new Edge(rectangle.Location, rectangle.Width, outer ? EdgeDirection.Up : EdgeDirection.Down, side + "Top", outer));
            edges.Add(new Edge(rectangle.Location, rectangle.Height, outer ? EdgeDirection.Left : EdgeDirection.Right, side + "Left", outer));
            edges.Add(new Edge(new Point(rectangle.Left, rectangle.Bottom), rectangle.Width, outer ? EdgeDirection.Down : EdgeDirection.Up, side + "Bottom", outer));
            edges.Add(new Edge(new Point(rectangle.Right, rectangle.Top), rectangle.Height, outer ? EdgeDirection.Right : EdgeDirection.Left, side + "Right", outer));
        }
    }
}
