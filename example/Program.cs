/*
 * Ten flows, each sampled three times around 40 − 0.2q², are fitted, and the coefficient array
 * (indexed by power of q) feeds both the printed formula and the quadratic given to MathSolver, so
 * the fit must come first. GeneticParams opens on a path inside a newly made random temp folder
 * and is disposed after its two settings print.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Hydro.CommonBase;

// Fits a pump curve with its 95 % band, solves for a flow, lists pump pairs and reads the
// default solver settings from a fresh config database.
class Program
{
    static void Main()
    {
        var points = new List<PointF>();
        // The offsets −0.4, 0 and +0.4 cancel at each flow, so the fit should land close to 40, 0
        // and −0.2.
        for (int q = 0; q < 10; q++)
            foreach (var d in new[] { -0.4f, 0f, 0.4f })
                points.Add(new PointF(q, 40 - 0.2f * q * q + d));
        var fit = new CurveFitHelper(points);
        Console.WriteLine("head = " + string.Join(" + ", fit.coefficients.Select((c, i) => $"{c:0.###}·q^{i}")));
        var band = fit.GetConfidenceCurve(5);
        Console.WriteLine($"95 % band at q={band[0][0].X}: {band[0][0].Y:0.00} .. {band[1][0].Y:0.00}");

        var c0 = fit.coefficients;
        var roots = MathSolver.Solve(c0[2], c0[1], c0[0] - 30);
        Console.WriteLine("flow for head 30: " + string.Join(", ", roots.Where(r => r > 0).Select(r => r.ToString("0.000"))));

        Console.WriteLine("pump pairs of 4: " + string.Join(" ", Combine.Get_combine_list(4, 2).Select(c => "{" + string.Join(",", c) + "}")));

        var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        var gParams = new GeneticParams(Path.Combine(dir, "config.wdb"), null);
        Console.WriteLine($"solver: population {gParams.GlobalConfig.Ext.populationNum}, iterations {gParams.GlobalConfig.Ext.iterationNum}");
        gParams.Dispose();
    }
}
