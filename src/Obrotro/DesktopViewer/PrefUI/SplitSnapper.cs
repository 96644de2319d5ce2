using System;
using System.Linq;

namespace Obrotro.DesktopViewer.PrefUI
{
    public class SplitSnapper
    {
        private float[] snapPoints;

        public SplitSnapper(float[] snapPoints)
        {
            this.snapPoints = snapPoints;
        }

        /// <summary>
        /// Rounds to the nearest snap point, with ties going to the lower one; with points 0, 0.5
        /// and 1, a fraction of 0.25 gives 0 and 0.26 gives 0.5. The points must be sorted
        /// ascending and non-empty.
        /// </summary>
        public float Snap(float fraction)
        {
            for (int i = 0; i < snapPoints.Length - 1; ++i)
            {
                if (fraction <= (snapPoints[i] + snapPoints[i + 1]) / 2)
                {
                    //Copied the value to avoid Split.Fraction float value change issue due to large number of decimal value
                    return (float)Math.Round(snapPoints[i], 4);
                }
            }
            // Also taken for a single snap point, and for any fraction above the last midpoint.
            return snapPoints.Last();
        }
    }
}
