// Stand-in for a rotor device and the host program that drives it, which are not rebuilt here:
// a plain device model with two rotors that lets the example open the registration screen. It
// runs nothing: a "run" only marks the task as processing. Built by the example project (it
// needs the library's IRotorDeviceModel), not by stubs/Stubs.csproj.
using System;
using System.IO;
using System.Linq;
using DataAccess.Entities;
using DeviceDriverLib;
using DeviceHighDriverLib.Helpers;
using Utilities.MVVM;

namespace DeviceDriverLib.StandIn
{
    public class RotorDeviceStandIn : IRotorDeviceModel
    {
        public RotorDeviceStandIn()
        {
            Units = new[]
            {
                new DeviceUnit { Name = "Ротор 36", Capacity = 36 },
                new DeviceUnit { Name = "Ротор 72", Capacity = 72 }
            };
        }

        /// <summary>
        /// The device model's name in the database (DeviceModels, AnalisysTemplates).
        /// </summary>
        public string Name
        {
            get { return "Rotor"; }
        }

        public DeviceUnit[] Units { get; private set; }

        public bool IsCloseTaskEditorAfterRunStart
        {
            get { return true; }
        }

        /// <summary>
        /// The stand-in has no serie registration screen.
        /// </summary>
        public Func<ReagentSerie, bool, IMultiViewWorkspace> GetRegisterSerieViewModel
        {
            get { return null; }
        }

        public event Action CloseTaskEditor = () => { };

        /// <summary>
        /// Writes the task's positions, one a line, to a text file in the results folder.
        /// </summary>
        public void ExportTaskInDeviceFormat(DeviceTask task)
        {
            File.WriteAllLines(Path.Combine(DeviceTaskManager.ResultsPath, "Task-" + task.Id + ".txt"),
                task.DeviceTaskMethodics.SelectMany(o => o.DeviceTaskMethodicPositions)
                    .OrderBy(o => o.PositionNum)
                    .Select(o => o.PositionNum + "\t" + (o.Sample != null ? o.Sample.DisplayingFullId : "")));
        }

        public string GetChannelNameByDesignation(string designation)
        {
            return designation;
        }

        /// <summary>
        /// Starts the task's run: the stand-in only marks it as processing.
        /// </summary>
        public bool RunTask(DeviceTask task)
        {
            task.Status = DeviceTaskStates.Processing;
            task.Save();
            return true;
        }
    }
}
