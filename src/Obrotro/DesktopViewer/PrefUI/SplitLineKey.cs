/*
 * Identifies a split line by its orientation and the fixed fraction on the other axis. Two keys
 * are equal when both fields match, and the hash combines the same two fields, so equal keys hash
 * alike.
 */
using System.Windows.Forms;

namespace Obrotro.DesktopViewer.PrefUI
{
    public struct SplitLineKey
    {
        public Orientation Orientation { get; }
        public float Fraction { get; }

        public SplitLineKey(Orientation orientation, float fraction)
        {
            Orientation = orientation;
            Fraction = fraction;
        }

        public override int GetHashCode()
        {
            return Fraction.GetHashCode() ^ Orientation.GetHashCode();
        }

        public override bool Equals(object? obj)
        {
            if (obj is SplitLineKey)
            {
                var o = (SplitLineKey)obj;
                return Orientation == o.Orientation && Fraction == o.Fraction;
            }
            return false;
        }

    }
}
