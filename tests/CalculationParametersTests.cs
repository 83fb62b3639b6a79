/*
 * Checks that CalculationParameters round-trips through a file, given either by a path or by a
 * task methodic, and that the methodic's file lands at GetUserProcSettingsFilePath. It also checks
 * that FromFile gives null for a truncated or absent file, and that GetChannelSettings carries
 * each description's Id and name. The channel setting shares the description's CalculationSettings
 * object rather than copying it. Each test first calls TestResultsFolder.Use and builds its
 * parameters with Make: one FAM channel with a threshold of 0.25.
 */
using System.Collections.Generic;
using System.IO;
using DataAccess.Entities;
using DeviceHighDriverLib.Helpers;
using MethodicDescriptionLib;
using Xunit;

namespace DeviceHighDriverLib.Tests
{
    public class CalculationParametersTests
    {
        public CalculationParametersTests()
        {
            TestResultsFolder.Use();
        }

        private static CalculationParameters Make()
        {
            return new CalculationParameters
            {
                UseUserCalculationParameters = true,
                ChannelSettingsDescriptionList = new List<ChannelSettingsDescription>
                {
                    new ChannelSettingsDescription
                    {
                        Id = 3, ChannelName = "FAM", CalculationSettings = new CalculationSettings { Threshold = 0.25 }
                    }
                }
            };
        }

        [Fact]
        public void ToFileAndFromFile_RoundTripByPathAndByTaskMethodic()
        {
            string path = Path.GetTempFileName();
            Make().ToFile(path);
            var byPath = CalculationParameters.FromFile(path);

            // The methodic is never saved: ToFile and FromFile get only this object with its Id.
            var methodic = new DeviceTaskMethodic { Id = 424242 };
            Make().ToFile(methodic);
            var byMethodic = CalculationParameters.FromFile(methodic);

            foreach (var read in new[] { byPath, byMethodic })
            {
                Assert.True(read.UseUserCalculationParameters);
                Assert.Equal("FAM", read.ChannelSettingsDescriptionList[0].ChannelName);
                Assert.Equal(0.25, read.ChannelSettingsDescriptionList[0].CalculationSettings.Threshold);
            }
            // Shows where ToFile(methodic) wrote, so FromFile(methodic) read back that same file.
            Assert.True(File.Exists(DeviceTaskManager.GetUserProcSettingsFilePath(methodic)));
        }

        [Fact]
        public void FromFile_GivesNullForAMissingOrBrokenFile()
        {
            string broken = Path.GetTempFileName();
            // A cut-off XML document, which FromFile must answer with null rather than an
            // exception.
            File.WriteAllText(broken, "<CalculationParameters><Use");

            Assert.Null(CalculationParameters.FromFile(broken));
            Assert.Null(CalculationParameters.FromFile(broken + ".missing"));
        }

        [Fact]
        public void GetChannelSettings_CopiesIdNameAndSettings()
        {
            var parameters = Make();

            var setting = Assert.Single(parameters.GetChannelSettings());

            Assert.Equal(3, setting.Id);
            Assert.Equal("FAM", setting.ChannelName);
            // Same, not Equal: the setting holds the description's own CalculationSettings object,
            // so a change through one shows in the other.
            Assert.Same(parameters.ChannelSettingsDescriptionList[0].CalculationSettings, setting.CalculationSettings);
        }
    }
}
