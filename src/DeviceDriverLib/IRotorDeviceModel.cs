using System;
using DataAccess.Entities;
using Utilities.MVVM;

namespace DeviceDriverLib
{
    /// <summary>
    /// The device as the host that drives it hands it to the library.
    /// </summary>
    public interface IRotorDeviceModel
    {
        /// <summary>
        /// The device model's name, as stored in DeviceModels and AnalisysTemplates.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The rotors or plates the device takes.
        /// </summary>
        DeviceUnit[] Units { get; }

        /// <summary>
        /// Whether the task editor closes once a run has started.
        /// </summary>
        bool IsCloseTaskEditorAfterRunStart { get; }

        /// <summary>
        /// Makes the host's screen that registers (true) or edits (false) a reagent serie.
        /// </summary>
        Func<ReagentSerie, bool, IMultiViewWorkspace> GetRegisterSerieViewModel { get; }

        /// <summary>
        /// Raised when the host wants the task editor closed.
        /// </summary>
        event Action CloseTaskEditor;

        /// <summary>
        /// Writes the task in the device's own file format.
        /// </summary>
        void ExportTaskInDeviceFormat(DeviceTask task);

        /// <summary>
        /// The name shown for a channel of the device's run data (e.g. the dye of "1").
        /// </summary>
        string GetChannelNameByDesignation(string designation);
    }

    /// <summary>
    /// A rotor or plate of a device.
    /// </summary>
    public class DeviceUnit
    {
        public string Name { get; set; }

        /// <summary>
        /// The number of positions.
        /// </summary>
        public int Capacity { get; set; }

        /// <summary>
        /// A plate's rows and columns; positions are numbered row by row.
        /// </summary>
        public int RowCount { get; set; }

        public int ColumnCount { get; set; }
    }
}
