using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Utilities.MVVM;

namespace DeviceHighDriverLib.CommonControls.GraphResults
{
    /// <summary>
    /// The chart model of one channel of a run: one curve per point.
    /// </summary>
    public class ChannelGraphResult : MultiViewWorkspaceBase
    {
        private readonly List<FluorescenseCurve> subscribedCurves = new List<FluorescenseCurve>();
        private double threashold;
        private bool isDirty;
        private Dictionary<string, ChannelGraphResult> channelGraphResultDictionary;

        /// <summary>
        /// Creates the chart model of the channel <paramref name="channelName"/> shown in
        /// <paramref name="view"/>.
        /// </summary>
        public ChannelGraphResult(string channelName, FrameworkElement view)
            : base(view)
        {
            ChannelName = channelName;
            DisplayName = channelName;
            Polylines = new ObservableCollection<FluorescenseCurve>();
            Polylines.CollectionChanged += Polylines_CollectionChanged;
        }

        /// <summary>
        /// Raised when a curve of this channel is filtered or unfiltered; the sender is the curve.
        /// </summary>
        public event EventHandler FilteredChanged;

        /// <summary>
        /// Gets the channel key.
        /// </summary>
        public string ChannelName { get; }

        /// <summary>
        /// Gets the curves of the channel, one per point.
        /// </summary>
        public ObservableCollection<FluorescenseCurve> Polylines { get; }

        /// <summary>
        /// Gets or sets the threshold of the channel.
        /// </summary>
        public double Threashold
        {
            get { return threashold; }
            set
            {
                threashold = value;
                OnPropertyChanged<ChannelGraphResult>(o => o.Threashold);
            }
        }

        /// <summary>
        /// Gets or sets whether the channel has changes not yet saved. A curve that becomes dirty
        /// makes the channel dirty.
        /// </summary>
        public bool IsDirty
        {
            get { return isDirty; }
            set
            {
                isDirty = value;
                OnPropertyChanged<ChannelGraphResult>(o => o.IsDirty);
            }
        }

        /// <summary>
        /// Gets or sets the chart models of all channels of the run, by channel key.
        /// </summary>
        public Dictionary<string, ChannelGraphResult> ChannelGraphResultDictionary
        {
            get { return channelGraphResultDictionary; }
            set
            {
                channelGraphResultDictionary = value;
                OnPropertyChanged<ChannelGraphResult>(o => o.ChannelGraphResultDictionary);
            }
        }

        /// <summary>
        /// Gives this channel's curve at the position of <paramref name="sender"/>, a curve of
        /// another channel, the same filter flag.
        /// </summary>
        public void OnOtherFilteredChanged(object sender, EventArgs e)
        {
            var otherCurve = sender as FluorescenseCurve;
            if (otherCurve == null)
            {
                return;
            }

            // IsFiltered raises only on a real change, so the echo from other channels stops here.
            foreach (var curve in Polylines.Where(o => o.PositionNum == otherCurve.PositionNum))
            {
                curve.IsFiltered = otherCurve.IsFiltered;
            }
        }

        private void Polylines_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Subscribes anew to the curves now held; this also covers Clear, which reports no
            // removed items.
            foreach (var curve in subscribedCurves)
            {
                curve.PropertyChanged -= Curve_PropertyChanged;
            }

            subscribedCurves.Clear();
            subscribedCurves.AddRange(Polylines.Where(o => o != null).Distinct());

            foreach (var curve in subscribedCurves)
            {
                curve.PropertyChanged += Curve_PropertyChanged;
            }
        }

        private void Curve_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var curve = (FluorescenseCurve)sender;
            if (e.PropertyName == nameof(FluorescenseCurve.IsFiltered))
            {
                FilteredChanged?.Invoke(curve, EventArgs.Empty);
            }
            else if (e.PropertyName == nameof(FluorescenseCurve.IsDirty) && curve.IsDirty)
            {
                IsDirty = true;
            }
        }
    }
}
