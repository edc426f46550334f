/*
 * Fits a polynomial, quadratic by default, to sample points with MathNet's Fit.Polynomial, then
 * evaluates it and samples it across the data's x range. It also builds lower and upper bands by
 * cutting that range into bins and asking ConfidenceRangeHelper for an interval over each bin's y
 * values. That helper returns the mean plus or minus z times the sample standard deviation, taking
 * z from the normal inverse CDF or by interpolating a small table. Base64Helper stores an object
 * as JSON, GZip-compressed and Base64-encoded text, and its two methods must be used as a pair.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO.Compression;
using System.Text;
using System;

namespace Hydro.CommonBase
{
    /// <summary>
    /// 二次项拟合曲线
    /// </summary>
    public class CurveFitHelper
    {

        private int degree;
        private double xMax;
        private double xMin;
        List<PointF> data;
        /// <summary>
        /// Coefficients in ascending power order: entry i multiplies x to the power i, which is the
        /// order Evaluate relies on.
        /// </summary>
        public DenseVector coefficients;
        bool isFitted = false;
        /// <summary>
        /// Fits at once in the constructor; an empty list ends in an exception, since Max and Min
        /// on an empty array throw.
        /// </summary>
        public CurveFitHelper(List<PointF> data,int degree=2)
        {
            this.degree = degree;
            this.data = data;
            // 获取样本
            double[] xData = data.Select(p => (double)p.X).ToArray();
            double[] yData = data.Select(p => (double)p.Y).ToArray();
            
            // 创建多项式拟合模型，默认二次
            coefficients = (DenseVector)Fit.Polynomial(xData, yData, degree);

            isFitted = true;

            // The x extremes bound the sampling loops of both GetFitCurve and GetConfidenceCurve.
            xMax = xData.Max();
            xMin = xData.Min();
        }
        /// <summary>
        /// 预测x对应的y坐标
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public double Evaluate(double x)
        {
            while (!isFitted) { }

            double result = 0;
            // Sums c_i·x^i; with coefficients [1, 2, 3] and x = 2 this gives 1 + 4 + 12 = 17.
            for (int i = 0; i < coefficients.Count; i++)
            {
                result += coefficients[i] * Math.Pow(x, i);
            }

            return result;
        }
        /// <summary>
        /// 拟合曲线
        /// </summary>
        /// <returns></returns>
        public List<PointF> GetFitCurve(int count)
        {
            List<PointF> result = new List<PointF>();
            // The step is the range divided by count and xMax itself is excluded: xMin 0, xMax 10,
            // count 5 samples 0, 2, 4, 6, 8. If all x are equal the range is zero and the list
            // comes back empty.
            for (double x = xMin; x < xMax; x += (xMax - xMin) / count)
            {
                double y = Evaluate(x);
                result.Add(new PointF((float)x, (float)y));
            }
            return result;
        }
        /// <summary>
        /// 置信曲线
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public List<List<PointF>> GetConfidenceCurve(int count)
        {
            List<PointF> ul = new List<PointF>();
            List<PointF> ll = new List<PointF>();
            for (double x = xMin; x < xMax; x += (xMax - xMin) / count)
            {
                // Each bin is half-open, [x, x + step), so a point lying exactly at xMax falls in
                // no bin.
                List<double> sameX = data.FindAll(p => x <= p.X && p.X < x + (xMax - xMin) / count).Select(p => (double)p.Y).ToList();
                // Bins with fewer than three points produce no band point, so the bands can have
                // gaps and fewer points than bins.
                if (sameX.Count < 3) { continue; }
                double[] range = ConfidenceRangeHelper.GetConfidenceRange(sameX);
                // Skipping both limits together keeps the lower and upper lists the same length
                // and aligned by x.
                if (double.IsNaN(range[0]) || double.IsNaN(range[1])) { continue; }
                ll.Add(new PointF((float)x, (float)range[0]));
                ul.Add(new PointF((float)x, (float)range[1]));
            }

            // Lower band first, upper band second.
            return new List<List<PointF>>() {ll,ul};
        }

    }
    /// <summary>
    /// 95%置信区间
    /// </summary>
    public static class ConfidenceRangeHelper
    {
        /// <summary>
        /// confidenceLevel is a percentage. For {1, 2, 3}, the mean is 2 and the sample deviation
        /// is 1; level 95 gives z 1.96 and limits 0.04 and 3.96. A single value gives 0/0 and so
        /// NaN limits.
        /// </summary>
        public static double[] GetConfidenceRange(List<double> data,double confidenceLevel = 95)
        {
            // 计算95%置信区间
            double min = double.MaxValue;
            double max = double.MinValue;
            foreach (double value in data)
            {
                if (value < min)
                {
                    min = value;
                }
                if (value > max)
                {
                    max = value;
                }
            }
            double sum = 0;
            foreach (double value in data)
            {
                sum += value;
            }
            double mean = sum / data.Count;
            double sumOfSquaredDifferences = 0;
            foreach (double value in data)
            {
                sumOfSquaredDifferences += Math.Pow(value - mean, 2);
            }
            double stdDev = Math.Sqrt(sumOfSquaredDifferences / (data.Count - 1));
            // alpha is two-sided, so it is halved below: 95 becomes 0.05 and then 0.025 per tail.
            var alpha = 1 - confidenceLevel/100;
            var zScore = GetZValueOneTail(alpha / 2);
            var margin = zScore * stdDev;
            double lowerLimit = mean - margin;
            double upperLimit = mean + margin;

            return new double[] { lowerLimit, upperLimit};
        }
        /// <summary>
        /// 获取z-table左侧单尾区域的概率
        /// </summary>
        /// <param name="alpha"></param>
        /// <returns></returns>
        static double GetZValueOneTail(double alpha)
        {
            // 如果 alpha = 0.5，返回值为 0
            if (alpha == 0.5) return 0;

            // 如果 alpha > 0.5，返回 -GetZValueOneTail(1 - alpha)
            else if (alpha > 0.5) return -GetZValueOneTail(1 - alpha);

            // 否则，使用线性插值法获取对应概率的 Z 值
            else
            {
                // 定义概率数组和对应的 Z 值数组
                double[] alphaArr = { 0.1, 0.05, 0.025, 0.01, 0.005, 0.001 };
                double[] zArr = { 1.28, 1.645, 1.96, 2.33, 2.575, 3.09 };

                // 获取概率数组的长度
                int n = alphaArr.Length;

                // 遍历概率数组，找到第一个大于等于目标概率的元素的索引
                int idx = 0;
                // Stops at the first table entry not above alpha. For alpha 0.03 it stops at index
                // 2, and interpolation between (0.05, 1.645) and (0.025, 1.96) gives 1.897.
                while (idx < n && alpha < alphaArr[idx])
                {
                    idx++;
                }

                // 如果目标概率不小于概率数组的第一个元素，按标准正态分布求 Z 值
                if (idx == 0)
                {
                    // Reached whenever alpha is 0.1 or more, that is for confidence levels of 80
                    // or below.
                    return -MathNet.Numerics.Distributions.Normal.InvCDF(0, 1, alpha);
                }

                // 如果目标概率大于概率数组的最后一个元素，返回对应的 Z 值
                else if (idx == n)
                {
                    // An alpha smaller than every table entry is clamped to the last z, 3.09,
                    // rather than extrapolated.
                    return zArr[n - 1];
                }

                // 否则，进行线性插值，计算目标概率对应的 Z 值
                else
                {
                    double x1 = alphaArr[idx - 1];
                    double x2 = alphaArr[idx];
                    double y1 = zArr[idx - 1];
                    double y2 = zArr[idx];
                    // An alpha equal to a table entry, such as 0.025, returns that entry's z
                    // exactly, 1.96.
                    double z = (y2 - y1) / (x2 - x1) * (alpha - x1) + y1;
                    return z;
                }
            }
        }
        static double[,] zTable = {
        { 0.0, 0.0039, 0.0078, 0.0117, 0.0156, 0.0195, 0.0234, 0.0274, 0.0314, 0.0353 },
        { 0.0392, 0.0432, 0.0471, 0.0510, 0.0550, 0.0589, 0.0628, 0.0668, 0.0708, 0.0749},
        { 0.0789, 0.0830, 0.0871, 0.0912, 0.0953, 0.0994, 0.1035, 0.1076, 0.1117, 0.1158 },
        { 0.1190, 0.1231, 0.1272, 0.1314, 0.1357, 0.1398, 0.1441, 0.1483, 0.1525, 0.1568 },
        { 0.1611, 0.1654, 0.1697, 0.1740, 0.1783, 0.1826, 0.1869, 0.1912, 0.1955, 0.1999 },
        { 0.2042, 0.2085, 0.2129, 0.2172, 0.2216, 0.2260, 0.2304, 0.2348, 0.2392, 0.2436 },
        { 0.2480, 0.2524, 0.2568, 0.2612, 0.2658, 0.2703, 0.2747, 0.2793, 0.2838, 0.2883 },
        { 0.2929, 0.2974, 0.3020, 0.3066, 0.3112, 0.3159, 0.3205, 0.3251, 0.3299, 0.3346 },
        { 0.3393, 0.3441, 0.3487, 0.3535, 0.3583, 0.3632, 0.3679, 0.3727, 0.3776, 0.3823 },
        { 0.3872, 0.3920, 0.3968, 0.4017, 0.4066, 0.4115, 0.4164, 0.4214, 0.4264, 0.4313 }
    };
    }


    /// <summary>
    /// base64压缩存储工具，弃用，直接找math.nat的库生成序列化工具，可以参考
    /// </summary>
    public class Base64Helper
    {
        /// <summary>
        /// 压缩对象
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="filePath"></param>
        public static void SaveCompressedBase64ToFile<T>(T obj, string filePath)
        {
            // Writes JSON as UTF-8, compresses it with GZip and saves the Base64 text, replacing
            // any existing file.
            string json = JsonConvert.SerializeObject(obj);
            using (MemoryStream originalStream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                byte[] compressedBytes;
                using (MemoryStream compressedStream = new MemoryStream())
                {
                    using (GZipStream gzipStream = new GZipStream(compressedStream, CompressionMode.Compress))
                    {
                        originalStream.Position = 0;
                        originalStream.CopyTo(gzipStream);
                    }
                    // ToArray runs only after the GZipStream is disposed, because disposing
                    // flushes the last compressed block and footer; reading earlier would give
                    // truncated data.
                    compressedBytes = compressedStream.ToArray();
                }
                string base64String = Convert.ToBase64String(compressedBytes);
                File.WriteAllText(filePath, base64String);
            }
        }
        /// <summary>
        /// 从文件读取压缩对象
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static T ReadCompressedBase64FromFile<T>(string filePath)
        {
            // Text that is not valid Base64 throws FormatException here, and bytes that are not
            // GZip throw when decompressed.
            string base64String = File.ReadAllText(filePath);
            byte[] compressedBytes = Convert.FromBase64String(base64String);
            using (MemoryStream compressedStream = new MemoryStream(compressedBytes))
            using (MemoryStream uncompressedStream = new MemoryStream())
            {
                using (GZipStream gzipStream = new GZipStream(compressedStream, CompressionMode.Decompress))
                {
                    gzipStream.CopyTo(uncompressedStream);
                }

                uncompressedStream.Position = 0;
                string json = Encoding.UTF8.GetString(uncompressedStream.ToArray());
                // T should match the type that was saved, since Json.NET maps properties by name
                // and leaves unmatched members at their defaults.
                T uncompressedObj = JsonConvert.DeserializeObject<T>(json);

                return uncompressedObj;
            }
        }
    }
    /// <summary>
    /// 问题，不能区分值为0和未初始化两种可能性
    /// </summary>
    public class ProtoBufHelper
    {
    }
}
