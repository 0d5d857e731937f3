using System;

namespace Common
{
    /// <summary>
    /// FFT window functions of a time block. Windows are periodic (n = 0 .. N-1 over N). Those
    /// whose shape depends on settings not passed here use fixed defaults: Gaussian has alpha
    /// 2.5, and the exponential windows decay to 1 % at the block end. Any other value is uniform.
    /// </summary>
    public static class FFTWork
    {
        private static readonly double[] HammingCoefficients = { 0.54, 0.46 };
        private static readonly double[] HanningCoefficients = { 0.5, 0.5 };
        private static readonly double[] BlackmanCoefficients = { 0.42, 0.5, 0.08 };
        private static readonly double[] FlatTopCoefficients = { 0.21557895, 0.41663158, 0.277263158, 0.083578947, 0.006947368 };
        private static readonly double[] KaiserBesselCoefficients = { 0.40243, 0.49804, 0.09831, 0.00122 };
        private const double GaussianAlpha = 2.5;
        private const double ExponentialEndValue = 0.01;
        /// <summary>
        /// Block length over which a window's bin width is computed.
        /// </summary>
        private const int BinWidthLength = 4096;

        /// <summary>
        /// Writes the first length samples of input, multiplied by the window, to output.
        /// </summary>
        public static void ComputeBlockSignal(double[] output, double[] input, _WindowType windowType, int length)
        {
            double[] window = GetWindow(windowType, length);
            for (int i = 0; i < length; i++)
            {
                output[i] = input[i] * window[i];
            }
        }

        /// <summary>
        /// The equivalent noise bandwidth of the window in bins, N·Σw²/(Σw)²: 1 for Uniform, 1.5
        /// for Hanning, about 3.77 for FlatTop.
        /// </summary>
        public static double GetBinWidthByWindowType(_WindowType windowType)
        {
            double[] window = GetWindow(windowType, BinWidthLength);
            double sum = 0;
            double sumOfSquares = 0;
            foreach (double w in window)
            {
                sum += w;
                sumOfSquares += w * w;
            }
            return window.Length * sumOfSquares / (sum * sum);
        }

        private static double[] GetWindow(_WindowType windowType, int length)
        {
            double[] window = new double[length];
            for (int i = 0; i < length; i++)
            {
                double x = 2 * Math.PI * i / length;
                switch (windowType)
                {
                    case _WindowType.Hanning:
                        window[i] = CosineSum(HanningCoefficients, x);
                        break;
                    case _WindowType.Hamming:
                        window[i] = CosineSum(HammingCoefficients, x);
                        break;
                    case _WindowType.Blackman:
                        window[i] = CosineSum(BlackmanCoefficients, x);
                        break;
                    case _WindowType.FlatTop:
                        window[i] = CosineSum(FlatTopCoefficients, x);
                        break;
                    case _WindowType.KAISER:
                        window[i] = CosineSum(KaiserBesselCoefficients, x);
                        break;
                    case _WindowType.GAUSSIAN:
                        double t = GaussianAlpha * (i - length / 2.0) / (length / 2.0);
                        window[i] = Math.Exp(-0.5 * t * t);
                        break;
                    case _WindowType.EXPONENTIAL:
                    case _WindowType.ForceExponential:
                        window[i] = Math.Pow(ExponentialEndValue, (double)i / length);
                        break;
                    default:
                        window[i] = 1;
                        break;
                }
            }
            return window;
        }

        /// <summary>
        /// a0 - a1·cos x + a2·cos 2x - a3·cos 3x + ...
        /// </summary>
        private static double CosineSum(double[] coefficients, double x)
        {
            double value = 0;
            for (int k = 0; k < coefficients.Length; k++)
            {
                double term = coefficients[k] * Math.Cos(k * x);
                value += (k % 2 == 0) ? term : -term;
            }
            return value;
        }
    }
}
