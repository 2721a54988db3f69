/*
 * Keeps a fixed-size ring of float samples and a running sum, so AverageValue is the mean of the
 * most recent values. AddValue overwrites the oldest slot, and AverageValue divides by how many
 * slots have been filled so far, returning 0 before any sample arrives.
 */
namespace RalvaVel.Core.Network
{
    class RollingAverage
    {
        private float[] m_SampleValues;
        private int m_SampleCount;
        private float m_ValueSum;
        private int m_CurrentPosition;

        public RollingAverage(int sampleCount)
        {
            m_SampleValues = new float[sampleCount];
        }

        public void AddValue(float newValue)
        {
            m_ValueSum -= m_SampleValues[m_CurrentPosition];
            m_ValueSum += newValue;
            m_SampleValues[m_CurrentPosition] = newValue;
            m_CurrentPosition++;
            if (m_CurrentPosition > m_SampleCount)
                m_SampleCount = m_CurrentPosition;

            // On each wrap the sum is rebuilt from the array, which discards the rounding drift
            // left by repeated subtracting and adding.
            if (m_CurrentPosition >= m_SampleValues.Length)
            {
                m_CurrentPosition = 0;
                m_ValueSum = 0;
                foreach (float value in m_SampleValues)
                    m_ValueSum += value;
            }
        }

        public float AverageValue
        { 
            get
            {
                if (m_SampleCount == 0)
                    return 0;
                else return m_ValueSum / (float)m_SampleCount;
            }
        }
    }
}
