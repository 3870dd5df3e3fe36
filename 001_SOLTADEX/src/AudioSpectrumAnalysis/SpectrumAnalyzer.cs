using System;

namespace AudioSpectrumAnalysis
{
    class SpectrumAnalyzer
    {
        #region Spectrum

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int AverageSpectrumLevel(byte[] buffer)
        {
            if (buffer == null || buffer.Length == 0) return 0;

            // Two bytes make one sample, so an odd trailing byte is ignored. A one-byte buffer
            // gives zero samples and returns 0.
            double[] re = new double[buffer.Length / 2];
            bool flag = true;
            for (int i = 0; i < re.Length; i++)
            {
                re[i] = BitConverter.ToInt16(buffer, i * 2);
                if (re[i] != 0)
                {
                    flag = false;
                }
            }
            // An all-silent buffer returns 0 early, so the dB step never takes the logarithm of
            // all-zero magnitudes.
            if (flag) return 0;

            double[] impulsiveResponse =
                 ComputeMagnitudeSpectrumDb(re);
            double total = 0;
            foreach (double val in impulsiveResponse)
                total += val;

            int result = (int)(total / impulsiveResponse.Length);
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double[] ComputeMagnitudeSpectrumDb(Double[] input)
        {
            // The sample count is zero-padded up to the next power of two.
            int n = 1;
            int stages = 0;
            // For example, 5 samples give n=8 and stages=3. Input of length 0 or 1 leaves n=1 and
            // stages=0.
            while (n < input.Length)
            {
                n *= 2;
                stages++;
            }
            int half = n / 2;
            int shift = stages - 1;

            double[] real = new double[n];
            double[] imag = new double[n];
            double[] magnitudes = new double[half];

            for (int i = 0; i < n; i++)
            {
                real[i] = i < input.Length ? input[i] : 0;
                imag[i] = 0;
            }

            int k = 0;
            // Each stage runs groups of `half` butterflies and then skips `half` entries. Between
            // stages the span halves, so pairs are 4, 2 and 1 apart when n=8.
            for (int stage = 1; stage <= stages; stage++)
            {
                while (k < n)
                {
                    for (int b = 1; b <= half; b++)
                    {
                        // The twiddle angle uses the bit-reversed group index, because outputs
                        // accumulate in bit-reversed positions until the reorder loop below.
                        double p = ReverseBits(k >> shift, stages);
                        double angle = 2 * Math.PI * p / n;
                        double c = Math.Cos(angle);
                        double s = Math.Sin(angle);
                        if (k + half < n)
                        {
                            double t1 = real[k + half] * c + imag[k + half] * s;
                            double t2 = imag[k + half] * c - real[k + half] * s;
                            real[k + half] = real[k] - t1;
                            imag[k + half] = imag[k] - t2;
                            real[k] += t1;
                            imag[k] += t2;
                        }
                        k++;
                    }
                    k += half;
                }
                k = 0;
                shift--;
                half /= 2;
            }

            for (k = 0; k < n; k++)
            {
                int r = ReverseBits(k, stages);
                // Swapping only when r > k exchanges each pair once. A second swap would undo the
                // first.
                if (r > k)
                {
                    double t1 = real[k];
                    double t2 = imag[k];
                    real[k] = real[r];
                    imag[k] = imag[r];
                    real[r] = t1;
                    imag[r] = t2;
                }
            }

            // Only the first n/2 bins are kept, and the dB value is taken of the magnitude rather
            // than its square.
            for (int j2 = 0; j2 < n / 2; j2++)
            {
                magnitudes[j2] =
                    10 * Math.Log10(
                    (float)Math.Sqrt(real[j2] * real[j2] + imag[j2] * imag[j2]));
            }
            return magnitudes;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static int ReverseBits(int value, int bits)
        {
            int exponent = 0;
            for (int i = 1; i <= bits; i++)
            {
                int n2 = value / 2;
                exponent = 2 * exponent + value - 2 * n2;
                value = n2;
            }

            return exponent;
        }

        #endregion
    }
}
