/*
 * Carries one CPU and memory usage sample with a settable timestamp.
 */
using System;

namespace SOLTADEX.Communication.Platform
{
    [Serializable]
    public class Performance
    {
        public Performance() { }
        /// <summary>
        /// Sets only the two usages; LastUpdateTime keeps DateTime.MinValue until assigned.
        /// </summary>
        public Performance(float _cpuUsage, float _memoryUsage)
        {
            this.CpuUsage = _cpuUsage;
            this.MemoryUsage = _memoryUsage;
        }
        public float CpuUsage { get; set; }
        public float MemoryUsage { get; set; }
        public DateTime LastUpdateTime { get; set; }
    }
}
