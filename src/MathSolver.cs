using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.Tracing;

namespace Hydro.CommonBase
{
    /// <summary>
    /// 方程求解器 包括一元二次、三次、四次和迭代求解
    /// </summary>
    public class MathSolver
    {
        /// <summary>
        /// 一元二次方程求解 只考虑实数根
        /// </summary> 
        public static List<double> Solve(double a, double b, double c)
        {
            //Δ
            double del = b * b - 4 * a * c;
            // Only real roots are returned; a negative discriminant gives null rather than an
            // empty list. With a equal to zero the division yields infinity or NaN.
            if (del >= 0)
            {
                double x1 = (-b + Math.Sqrt(del)) / (2 * a);
                double x2 = (-b - Math.Sqrt(del)) / (2 * a);
                // When the discriminant is zero both entries are the same root, e.g. a=1, b=-2,
                // c=1 gives {1, 1}.
                return new List<double>() { x1, x2 };
            }

            return null;
        }

        /// <summary>
        /// 三次方程求解
        /// </summary> 
        public static List<double> Solve(double a, double b, double c, double d)
        {
            double[] r = new double[3];

            // f and g are the coefficients of the depressed cubic after substituting x = t -
            // b/(3a); h is its discriminant.
            double f = ((3 * c / a) - (b * b / (a * a))) / 3;
            double g = (2 * (b * b * b) / (a * a * a) - (9 * b * c) / (a * a) + 27 * d / a) / 27;
            double h = (g * g / 4) + (f * f * f / 27);

            // A positive h means one real root; slots 1 and 2 hold ErrNum (-1) as placeholders, so
            // callers cannot tell them from a real root of -1.
            if (h > 0)
            {
                double number1 = -(g / 2) + Math.Sqrt(h);
                // Math.Pow returns NaN for negative bases, so the sign is split off before taking
                // the cube root.
                double r1 = Math.Sign(number1) * (Math.Pow(Math.Abs(number1), 1.0 / 3));

                double number2 = -(g / 2) - Math.Sqrt(h);
                double r2 = Math.Sign(number2) * (Math.Pow(Math.Abs(number2), 1.0 / 3));

                r[0] = r1 + r2 - b / (3 * a);
                r[1] = ErrNum;
                r[2] = ErrNum;
            }
            else if (f == 0 && g == 0 && h == 0)
            {
                // A triple root: for x^3 - 8 = 0, d/a is -8 and all three entries are 2.
                r[0] = Math.Sign(d / a) * (Math.Pow(Math.Abs(d / a), 1.0 / 3)) * -1;
                r[1] = r[0];
                r[2] = r[0];
            }
            else
            {
                // Here h is at most zero, so the radicand is at least g*g/4 and the three real
                // roots come from the trigonometric form.
                double num3 = Math.Sqrt((g * g / 4) - h);
                double num4 = Math.Pow(num3, 1.0 / 3);

                double theta = Math.Acos(-1 * (g / (2 * num3)));

                double r1 = num4 * -1;
                double r2 = Math.Cos(theta / 3);
                double r3 = Math.Sqrt(3) * Math.Sin(theta / 3);

                double r4 = (b / (3 * a)) * -1;

                r[0] = 2 * num4 * Math.Cos(theta / 3) - (b / (3 * a));
                r[1] = r1 * (r2 + r3) + r4;
                r[2] = r1 * (r2 - r3) + r4;
            }

            if (r == null)
                return null;

            return r.ToList();
        }

        /// <summary>
        /// 四次方程求解 仅仅实数根且采用牛顿迭代法
        /// </summary>
        public static List<double> Solve(double a, double b, double c, double d, double e)
        {
            // Newton iteration starts at zero; where the derivative is zero the start moves on
            // by one instead of dividing by zero.
            double x0 = 0;
            double accuracy = 0.0000001;
            double difference = 1;
            int iterations = 0;

            List<double> roots = new List<double>();
            // A sequence that does not settle within 1e-7 in 1000 steps, as when there is no
            // real root, stops there.
            while (difference > accuracy && iterations++ < 1000)
            {
                double x02 = x0 * x0;
                double x03 = x02 * x0;
                double x04 = x02 * x02;

                double f = a * x04 + b * x03 + c * x02 + d * x0 + e;
                double f1 = 4 * a * x03 + 3 * b * x02 + 2 * c * x0 + d;
                if (f1 == 0) { x0 += 1; continue; }
                double x1 = x0 - f / f1;
                difference = Math.Abs(x1 - x0);
                x0 = x1;
            }

            // A value that did not converge, or one below zero, including a negative root, is
            // reported as null.
            if (!(difference <= accuracy) || x0 < 0)
                roots = null;
            else
                roots.Add(x0);

            return roots;
        }

        private static double ErrNum = -1;
    }
}
