/*
 * Checks that GenerateUID gives the same identifier on repeated calls with one app code and a
 * different identifier for another code.
 */
using Xunit;

namespace ObsaTra.Tests
{
    public class HardwareInfoTests
    {
        [Fact]
        public void MachineIdIsStablePerAppCode()
        {
            string id = HardwareInfo.GenerateUID("OBSATRA");

            Assert.Equal(id, HardwareInfo.GenerateUID("OBSATRA"));
            Assert.NotEqual(id, HardwareInfo.GenerateUID("OTHER"));
        }
    }
}
