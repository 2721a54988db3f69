/*
 * Checks that RollingAverage starts at zero, averages only the samples it has, and drops the
 * oldest once its size is reached.
 */
using RalvaVel.Core.Network;
using Xunit;

namespace RalvaVel.Tests
{
    public class NetworkHelpersTests
    {
        [Fact]
        public void RollingAverageKeepsOnlyTheLastSamples()
        {
            RollingAverage average = new RollingAverage(4);
            Assert.Equal(0, average.AverageValue);

            average.AddValue(2);
            average.AddValue(4);
            Assert.Equal(3, average.AverageValue);

            foreach (float value in new float[] { 10, 10, 10, 10 })
                average.AddValue(value);
            // Four tens push out 2 and 4 from the four slots, so the mean is 10.
            Assert.Equal(10, average.AverageValue);
        }
    }
}
