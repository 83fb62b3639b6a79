/*
 * Checks entity identity and navigation, the sample source that MethodicSamplesProvider feeds to a
 * VirtualizingCollection, the duplicate-sample lookup, file deletion under the results folder,
 * enum display text and the dirty flags, all against the test database. The constructor points
 * DeviceTaskManager.ResultsPath at a temporary folder for the run before any test body executes,
 * so the file test only touches files made in that run.
 */
using System;
using System.IO;
using System.Linq;
using DataAccess.Entities;
using DataAccess.Enums;
using DataAccess.Providers;
using DeviceHighDriverLib.Helpers;
using MethodicDescriptionLib;
using Utilities.Converters;
using Utilities.DataVirtualization;
using Xunit;

namespace DeviceHighDriverLib.Tests
{
    /// <summary>
    /// What the registration screen reads and writes, against the test database.
    /// </summary>
    public class TaskDataTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the redirect runs before every test, and
        /// it always points at the same folder for the whole run.
        /// </summary>
        public TaskDataTests()
        {
            TestResultsFolder.Use();
        }

        private static T Saved<T>(T entity) where T : EntityBase<T>, new()
        {
            entity.Save();
            return entity;
        }

        [Fact]
        public void StoredRowsMatchAcrossReadsAndNavigationFollowsIds()
        {
            var task = Saved(new DeviceTask { Name = "identity" });
            var sample = Saved(new Sample { Number = "1" });
            var methodic = Saved(new DeviceTaskMethodic { Task = task });
            Saved(new DeviceTaskMethodicPosition { IdTaskMethodic = methodic.Id, Sample = sample });

            // Reading the collection twice yields separate objects; Except and the dictionary
            // lookup only pass if equality and hash codes follow the stored row.
            var first = task.DeviceTaskMethodics.ToList();
            var second = task.DeviceTaskMethodics.ToList();
            Assert.Empty(first.Except(second));
            Assert.True(first.ToDictionary(o => o, o => 0).ContainsKey(second[0]));
            // Two new unsaved entities must still compare unequal.
            Assert.NotEqual(new DeviceTaskMethodic(), new DeviceTaskMethodic());
            // Navigation properties resolve through the stored ids back to objects equal to those
            // saved.
            Assert.Equal(sample, second[0].DeviceTaskMethodicPositions.Single().Sample);
            Assert.Equal(task, second[0].Task);
        }

        [Fact]
        public void MethodicSamplesProvider_OffersOrderedSamplesLessPlacedOnesFilteredAndForTheTaskMethodic()
        {
            var methodic = Saved(new Methodic());
            // The prefix includes the methodic id, so the later prefix search matches only samples
            // made by this test.
            string prefix = "P" + methodic.Id;
            var free1 = Saved(new Sample { Prefix = prefix, Number = "1" });
            // free2 gets a different prefix, so the SearchExpression set later leaves it out.
            var free2 = Saved(new Sample { Prefix = prefix + "x", Number = "2" });
            var held = Saved(new Sample { Prefix = prefix, Number = "3" });
            var otherMethodicSample = Saved(new Sample { Prefix = prefix, Number = "4" });
            Saved(new SampleOrder { IdSample = free1.Id, IdMethodic = methodic.Id });
            Saved(new SampleOrder { IdSample = free2.Id, IdMethodic = methodic.Id });
            // held is ordered for the methodic but is already on another task methodic, so it is
            // absent from the free list and shows up only once TaskMethodicId is set.
            Saved(new SampleOrder { IdSample = held.Id, IdMethodic = methodic.Id, IdTaskMethodic = methodic.Id + 1000 });
            // This sample is ordered for a different methodic, so it must never appear.
            Saved(new SampleOrder { IdSample = otherMethodicSample.Id, IdMethodic = methodic.Id + 1000 });
            var provider = new MethodicSamplesProvider { MethodicId = methodic.Id };
            var samples = new VirtualizingCollection<Sample>(provider);

            Assert.Equal(new[] { free1, free2 }, samples.ToArray());

            // Adding to MinusItems does not change the collection's count until Refresh is called.
            provider.MinusItems.Add(free1.Id);
            Assert.Equal(2, samples.Count);
            samples.Refresh();
            Assert.Equal(new[] { free2 }, samples.ToArray());

            // Once TaskMethodicId is set and the prefix search is applied, held is the only sample
            // that comes back.
            provider.TaskMethodicId = methodic.Id + 1000;
            provider.SearchExpression = o => o.Prefix == prefix;
            samples.Refresh();
            Assert.Equal(new[] { held }, samples.ToArray());

            // No methodic has id -1, so the provider yields nothing.
            provider.MethodicId = -1;
            samples.Refresh();
            Assert.Empty(samples);
        }

        [Fact]
        public void MethodicSamplesProvider_LeavesOutSamplesThatItsFilterRejects()
        {
            var methodic = Saved(new Methodic());
            var recent = Saved(new Sample { Number = "1" });
            // The old sample is dated a year back, outside the filter's window, which runs from
            // yesterday onward.
            var old = Saved(new Sample { Number = "2", CreatedOn = DateTime.Now.AddYears(-1) });
            foreach (var sample in new[] { recent, old })
                Saved(new SampleOrder { IdSample = sample.Id, IdMethodic = methodic.Id });
            var provider = new MethodicSamplesProvider { MethodicId = methodic.Id, Filter = o => o.CreatedOn >= DateTime.Today.AddDays(-1) };

            Assert.Equal(new[] { recent }, new VirtualizingCollection<Sample>(provider).ToArray());
        }

        [Fact]
        public void IsSampleExist_FindsAnotherSampleWithTheSameIdentifierInTheTimeWindow()
        {
            // A fresh GUID number keeps any other row from matching the identifier.
            string number = Guid.NewGuid().ToString("N");
            var sample = Saved(new Sample { Prefix = "A", Number = number, Suffix = "Z" });

            // Passing the sample's own id excludes it, and no other sample carries the identifier,
            // so the result is false.
            Assert.False(DeviceTaskManager.IsSampleExist(sample.Id, "A", number, "Z", sample.CreatedOn));
            Assert.True(DeviceTaskManager.IsSampleExist(null, "A", number, "Z", DateTime.Now));
            // A date OldSamplesIgnoreLastHours plus 48 hours later puts the stored sample outside
            // the window, so it is no longer found.
            Assert.False(DeviceTaskManager.IsSampleExist(null, "A", number, "Z",
                DateTime.Now.AddHours(DeviceTaskManager.OldSamplesIgnoreLastHours + 48)));
        }

        [Fact]
        public void DeleteDeviceTaskMethodicFileResults_DeletesOnlyTheMethodicsFiles()
        {
            var methodic = Saved(new DeviceTaskMethodic { Task = Saved(new DeviceTask()) });
            // File names follow IdTask_Id_run.xml; the other file swaps in a different methodic id
            // under the same task, so it must survive.
            string own = Path.Combine(DeviceTaskManager.ResultsPath, methodic.IdTask + "_" + methodic.Id + "_run.xml");
            string other = Path.Combine(DeviceTaskManager.ResultsPath, methodic.IdTask + "_" + (methodic.Id + 1000) + "_run.xml");
            string settings = DeviceTaskManager.GetUserProcSettingsFilePath(methodic);
            foreach (string file in new[] { own, other, settings })
                File.WriteAllText(file, "x");

            // Only files belonging to this methodic, including its user processing settings file,
            // are expected to be removed.
            DeviceTaskManager.DeleteDeviceTaskMethodicFileResults(methodic);

            Assert.False(File.Exists(own) || File.Exists(settings));
            Assert.True(File.Exists(other));
        }

        [Fact]
        public void EnumConverters_GiveTheDisplayTextOfAValueOrOfItsNumber()
        {
            Assert.Equal("Реагентов достаточно",
                BasicEnumConverter<ReagentsStateEnumConverter, ReagentsState>.Convert(ReagentsState.Enough));
            // This converter is given the number of the enum value rather than the value itself.
            Assert.Equal("калибратор", new E_ReagentTypeTypeConverter().ConvertTo((int)E_ReagentType.Reference, typeof(string)));
        }

        [Fact]
        public void DirtyMarks_AreStored()
        {
            var task = Saved(new DeviceTask());

            // The two marks are set by separate calls, and both are checked on a fresh read of the
            // row.
            DeviceTaskManager.SetSourceDataDirty(task);
            DeviceTaskManager.SetSourceResultsDirty(task);

            long id = task.Id;
            var stored = DeviceTask.SingleOrDefault(o => o.Id == id);
            Assert.True(stored.IsSourceDataDirty && stored.IsSourceResultsDirty);
        }
    }
}
