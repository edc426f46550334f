using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Hydro.CommonBase.Tests
{
    public class MathTests
    {
        [Fact]
        public void CurveFit_follows_a_parabola_and_bands_its_scatter()
        {
            // y = 1 + 2x + 0.5x², each x sampled three times at -1, 0 and +1 around the curve
            var points = new List<PointF>();
            for (int x = 0; x < 10; x++)
                foreach (var d in new[] { -1f, 0f, 1f })
                    points.Add(new PointF(x, 1 + 2 * x + 0.5f * x * x + d));
            var fit = new CurveFitHelper(points);
            Assert.Equal(new[] { 1.0, 2.0, 0.5 }, fit.coefficients.Select(c => Math.Round(c, 6)));
            Assert.Equal(49, fit.Evaluate(8), 4);
            var curve = fit.GetFitCurve(9);
            Assert.Equal(9, curve.Count);
            Assert.Equal(1f, curve[0].Y, 3);
            var band = fit.GetConfidenceCurve(9);
            // each bin holds the three samples of one x: mean on the curve, spread ± 1.96 × sd 1
            Assert.Equal(9, band[0].Count);
            Assert.Equal(3.5 - 1.96, band[0][1].Y, 3);
            Assert.Equal(3.5 + 1.96, band[1][1].Y, 3);
        }

        [Fact]
        public void ConfidenceRange_interpolates_the_z_table_and_needs_two_values()
        {
            var data = new List<double> { 1, 2, 3 };
            Assert.Equal(new[] { 0.04, 3.96 }, ConfidenceRangeHelper.GetConfidenceRange(data).Select(v => Math.Round(v, 6)));
            // 98.5 % looks up 0.0075, halfway between 0.01 (2.33) and 0.005 (2.575)
            Assert.Equal(2 + 2.4525, ConfidenceRangeHelper.GetConfidenceRange(data, 98.5)[1], 6);
            // 70 % falls before the table: z of the normal distribution at 0.15
            Assert.Equal(2 + 1.036433, ConfidenceRangeHelper.GetConfidenceRange(data, 70)[1], 6);
            Assert.True(double.IsNaN(ConfidenceRangeHelper.GetConfidenceRange(new List<double> { 5 })[0]));
        }

        [Fact]
        public void Combine_lists_every_ascending_selection()
        {
            var list = Combine.Get_combine_list(5, 3);
            Assert.Equal(10, list.Count);
            Assert.Equal(new[] { 0, 1, 2 }, list[0]);
            Assert.Equal(new[] { 2, 3, 4 }, list[9]);
            Assert.All(list, c => Assert.True(c.Max() <= 4 && c[0] < c[1] && c[1] < c[2]));
            Assert.Equal(10, list.Select(c => string.Join(",", c)).Distinct().Count());
            Assert.Equal(6, Combine.Get_combine_list(4, 2).Count);
            // a hundred thousand combinations need no deeper stack than six
            Assert.Equal(101025, Combine.Get_combine_list(450, 2).Count);
        }

        [Fact]
        public void Solve_quadratic_cubic_and_quartic()
        {
            Assert.Equal(new[] { 3.0, 2.0 }, MathSolver.Solve(1, -5, 6));
            Assert.Null(MathSolver.Solve(1, 0, 1));
            // x³ - 6x² + 11x - 6 = (x-1)(x-2)(x-3)
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, MathSolver.Solve(1, -6, 11, -6).Select(r => Math.Round(r, 9)).OrderBy(r => r));
            // (x-2)³: the triple-root branch; x³ + x - 2: one real root, the others -1
            Assert.Equal(new[] { 2.0, 2.0, 2.0 }, MathSolver.Solve(1, -6, 12, -8).Select(r => Math.Round(r, 9)));
            Assert.Equal(new[] { 1.0, -1, -1 }, MathSolver.Solve(1, 0, 1, -2).Select(r => Math.Round(r, 9)));
            var x = MathSolver.Solve(1, 0, 0, 1, -18).Single();
            Assert.True(Math.Abs(Math.Pow(x, 4) + x - 18) < 1e-6);
            // x⁴ - x - 18 converges from 0 to its root -2: reported as null
            Assert.Null(MathSolver.Solve(1, 0, 0, -1, -18));
            // x⁴ - 16 has a flat start at 0; x⁴ + x + 1 has no real root and gives null
            Assert.Equal(2, MathSolver.Solve(1, 0, 0, 0, -16).Single(), 6);
            Assert.Null(MathSolver.Solve(1, 0, 0, 1, 1));
        }
    }
}
