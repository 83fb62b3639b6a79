// Stand-in for the maker's calculation engine (the curve analysis of a real-time PCR run: baseline,
// normalisation, threshold, Ct, positive or negative), which no package registry serves. A plain
// analysis that computes everything from its input.
using System.Collections.Generic;
using System.Linq;

namespace CalculationLib
{
    /// <summary>
    /// The verdict on a curve.
    /// </summary>
    public enum CurveEstimation
    {
        Undefined = 0,
        Negative = 1,
        Positive = 2
    }

    public static class CurveAnalysis
    {
        /// <summary>
        /// The first readings, whose mean is the baseline.
        /// </summary>
        public const int BaselineCycles = 5;

        /// <summary>
        /// The default threshold's share of a channel's highest normalised reading.
        /// </summary>
        public const double DefaultThresholdShare = 0.1;

        /// <summary>
        /// The readings less their baseline.
        /// </summary>
        public static double[] Normalize(double[] readings)
        {
            if (readings.Length == 0)
                return readings;
            double baseline = readings.Take(BaselineCycles).Average();
            return readings.Select(o => o - baseline).ToArray();
        }

        /// <summary>
        /// A channel's threshold when none is set: a share of the highest normalised reading of
        /// its curves; with no rise at all, no curve can cross it.
        /// </summary>
        public static double DefaultThreshold(IEnumerable<double[]> normalizedCurves)
        {
            double max = normalizedCurves.SelectMany(o => o).DefaultIfEmpty(0).Max();
            return max > 0 ? max * DefaultThresholdShare : double.PositiveInfinity;
        }

        /// <summary>
        /// The cycle (counted from 1) where the normalised curve first reaches the threshold,
        /// interpolated linearly between the two readings around it; null when it never does.
        /// </summary>
        public static double? GetCt(double[] normalized, double threshold)
        {
            for (int i = 0; i < normalized.Length; i++)
            {
                if (normalized[i] >= threshold)
                {
                    if (i == 0)
                        return 1;
                    return i + (threshold - normalized[i - 1]) / (normalized[i] - normalized[i - 1]);
                }
            }
            return null;
        }

        public static CurveEstimation Estimate(double? ct)
        {
            return ct.HasValue ? CurveEstimation.Positive : CurveEstimation.Negative;
        }
    }
}
