/*
 * Times a block of work: the stopwatch starts at construction, and the first Dispose stops it and
 * logs the name with the elapsed milliseconds as a measurement entry. Later Dispose calls log
 * nothing because of the disposed flag.
 */
using System;
using System.Diagnostics;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    class PerformanceMeasurement : IDisposable
    {
        private bool m_disposedValue;
        Stopwatch m_timeOperations;
        string m_name;

        public PerformanceMeasurement(string name)
        {
            m_name = name;
            m_timeOperations = Stopwatch.StartNew();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!m_disposedValue)
            {
                m_disposedValue = true;
                m_timeOperations.Stop();
                AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.Measurement, string.Format("{0}: {1} ms", m_name, m_timeOperations.ElapsedMilliseconds));
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
