/*
 * Axis-aligned segment in unit coordinates, with both ends between 0 and 1, usable as an equatable
 * and sortable value. The constructor rejects identical points, out-of-range points and diagonal
 * lines. It stores the endpoints in ascending order along the line and records the fixed
 * coordinate in a SplitLineKey. Because of that ordering, the same segment given in either
 * direction gives equal objects with equal hashes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Obrotro.DesktopViewer.PrefUI
{
    public class SplitLine : IEquatable<SplitLine>, IComparable<SplitLine>
    {
        public SplitLineKey Key { get; }

        public PointF Point1 { get; private set; }

        public PointF Point2 { get; private set; }

        public SplitLine(PointF p1, PointF p2)
        {
            if (p1 == p2)
            {
                throw new ArgumentException("Two identical points do not specify a line");
            }
            if (!IsPointValid(p1) || !IsPointValid(p2))
            {
                throw new ArgumentException("Points are not valid");
            }

            if (p1.X == p2.X)
            {
                // The endpoint with the smaller Y becomes Point1: (0.5,0.8) and (0.5,0.2) give
                // Point1 (0.5,0.2), Point2 (0.5,0.8) and a Vertical key at 0.5.
                Point1 = p1.Y < p2.Y ? p1 : p2;
                Point2 = p1.Y < p2.Y ? p2 : p1;
                Key = new SplitLineKey(Orientation.Vertical, p1.X);
            }
            else if (p1.Y == p2.Y)
            {
                Point1 = p1.X < p2.X ? p1 : p2;
                Point2 = p1.X < p2.X ? p2 : p1;
                Key = new SplitLineKey(Orientation.Horizontal, p1.Y);
            }
            else
            {
                throw new ArgumentException("Specified line is neither horizontal nor vertical");
            }
        }

        public override int GetHashCode()
        {
            return Key.GetHashCode() ^ Point1.GetHashCode() ^ Point2.GetHashCode();
        }

        public override bool Equals(object? obj)
        {
            return obj is SplitLine && Equals((SplitLine)obj);
        }

        public bool Equals(SplitLine? line)
        {
            return Key.Orientation == line!.Key.Orientation && Point1 == line.Point1 && Point2 == line.Point2;
        }

        public int CompareTo(SplitLine? line)
        {
            if (Key.Orientation == Orientation.Horizontal)
            {
                // This line's orientation picks the axis: horizontal lines order by left end X,
                // then by right end X.
                return (Point1.X == line!.Point1.X) ? Point2.X.CompareTo(line.Point2.X) : Point1.X.CompareTo(line.Point1.X);
            }
            else
            {
                return (Point1.Y == line!.Point1.Y) ? Point2.Y.CompareTo(line.Point2.Y) : Point1.Y.CompareTo(line.Point1.Y);
            }
        }

        private bool IsPointValid(PointF p)
        {
            return p.X >= 0 && p.X <= 1 && p.Y >= 0 && p.Y <= 1;
        }
    }
}
