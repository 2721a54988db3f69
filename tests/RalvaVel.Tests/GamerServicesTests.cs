/*
 * Checks the Guide's trial mode and storage devices. Trial mode reads on whatever
 * SimulateTrialMode is set to. Devices from the selector sit over the RALVAVEL_STORAGE folder, so
 * a file written through one device is read through a second. IsConnected goes false once the
 * folder is deleted.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace RalvaVel.Tests
{
    public class GamerServicesTests
    {
        [Fact]
        public void TrialModeStaysOnHoweverTheGameSimulatesIt()
        {
            Guide.SimulateTrialMode = false;
            Assert.True(Guide.IsTrialMode);
            Guide.SimulateTrialMode = true;
            Assert.True(Guide.IsTrialMode);
        }

        [Fact]
        public void ContainerFileSurvivesIntoANewDeviceForTheSameFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ralvavel-storage-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("RALVAVEL_STORAGE", folder);
            try
            {
                StorageDevice first = Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(PlayerIndex.One, null, null));
                using (StorageContainer container = first.OpenContainer("RalvaVel"))
                    File.WriteAllText(Path.Combine(container.Path, "Settings.xml"), "saved");

                // A second selection over the same folder sees the first device's file.
                StorageDevice second = Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(PlayerIndex.One, null, null));
                Assert.True(second.IsConnected);
                using (StorageContainer container = second.OpenContainer("RalvaVel"))
                    Assert.Equal("saved", File.ReadAllText(Path.Combine(container.Path, "Settings.xml")));

                Directory.Delete(folder, true);
                // Deleting the folder disconnects a device that was already handed out.
                Assert.False(second.IsConnected);
            }
            finally
            {
                // Runs even when an assertion fails, so no variable or folder outlives the test.
                Environment.SetEnvironmentVariable("RALVAVEL_STORAGE", null);
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }
    }
}
