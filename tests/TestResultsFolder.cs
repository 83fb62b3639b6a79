using System;
using System.IO;
using DeviceHighDriverLib.Helpers;

namespace DeviceHighDriverLib.Tests
{
    /// <summary>
    /// A results folder of this test run's own, so that no file of an earlier run is read.
    /// </summary>
    internal static class TestResultsFolder
    {
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "DeviceHighDriverLib.Tests." + Guid.NewGuid().ToString("N"));

        public static void Use()
        {
            DeviceTaskManager.ResultsPath = Folder;
        }
    }
}
