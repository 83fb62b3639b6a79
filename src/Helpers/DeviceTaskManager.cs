/*
 * Converts calculated run results into per-channel graph view models, and writes user edits from
 * those models back into the run results. GetGraphResults walks every point and channel of a
 * RunInfo and groups the curves into one ChannelGraphResult per channel key. Each curve pairs the
 * normalized values with raw values taken from a second, source RunInfo. It then applies
 * thresholds, links filter events across channels and sets shared Y ranges. If reading curve
 * values fails, it deletes the current task's result files, recalculates the task and returns
 * null. UpdateRunInfoFromGraphResults goes the other way, copying filter flags and user-changed
 * estimations back into the point channels with the same position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using System.Data;
using System.Windows;
using DataAccess;
using DataAccess.Entities;
using CalculationLib;
using DeviceDriverLib;
using Utilities.MVVM;
using ControlLibrary.Popups;
using DeviceTaskDescriptionLib;
using DeviceHighDriverLib.CommonControls.GraphResults;
using System.Windows.Media;
using CommonLib;
using System.Windows.Controls;


namespace DeviceHighDriverLib.Helpers
{
  //
    // DeviceTaskManager
    //
    public partial class DeviceTaskManager
    {
        /// <summary>
        /// Pairs a result file path with its DeviceTaskResultFile kind and an optional tag; the
        /// two-argument constructor leaves DtmTag null.
        /// </summary>
        public class DeviceTaskResult
        {
            public string DtmTag { get; set; }

            public string SourceFile { get; set;}

            public DeviceTaskResultFile Type { get; set; }

            public DeviceTaskResult(string sourceFile, DeviceTaskResultFile type, string dtmTag)
            {
                DtmTag = dtmTag;
                SourceFile = sourceFile;
                Type = type;
            }

            public DeviceTaskResult(string sourceFile, DeviceTaskResultFile type)
                : this (sourceFile, type, null)
            {
            }
        };


        /// <summary>
        /// Fills ChannelGraphResult from RunInfo.
        /// </summary>
        public static IEnumerable<MultiViewWorkspaceBase> GetGraphResults<TChannelGraphView>(IRotorDeviceModel deviceModel, RunInfo sourceRunInfo, RunInfo runInfo)
            where TChannelGraphView : FrameworkElement, new()
        {
            // list keeps the view models in the order their channels are first met, while
            // channelResultDict finds them by channel key; both hold the same objects.
            var list = new List<MultiViewWorkspaceBase>();
            var converter = new ColorConverter();
            var channelResultDict = new Dictionary<string, ChannelGraphResult>();

            foreach (var pointInfo in runInfo.Points)
            {
                foreach (var channel in pointInfo.PointResults.Channels)
                {
                    //1. Get Or Create channel view model
                    ChannelGraphResult channelResultVM;
                    if (channelResultDict.ContainsKey(channel.Key))
                    {
                        channelResultVM = channelResultDict[channel.Key];
                    }
                    else
                    {
                        // One view of the caller's type is made per distinct channel key, which is
                        // why TChannelGraphView needs the new() constraint.
                        var view = new TChannelGraphView();
                        channelResultVM = new ChannelGraphResult(channel.Key, view);
                        channelResultDict.Add(channel.Key, channelResultVM);
                        list.Add(channelResultVM); 
                    }

                    // A channel flagged as an error in the results starts out both marked as error
                    // and filtered.
                    var curve = new FluorescenseCurve(
                        pointInfo.Name,
                        pointInfo.PointType,
                        channel.Value.IsError){
                            IsFiltered = channel.Value.IsError,
                            PositionNum = pointInfo.Position};
                    
                    
                    // Falls back to the numeric position when the point has no position name, e.g.
                    // position 5 with an empty name is shown as "5".
                    curve.PositionName = 
                        String.IsNullOrEmpty(pointInfo.PositionName)
                        ? pointInfo.Position.ToString()
                        : pointInfo.PositionName;

                    curve.ChannelName = 
                        deviceModel.GetChannelNameByDesignation(channel.Key);
                    // pointInfo.Color is parsed from its string form by the WPF ColorConverter,
                    // outside the try below, so a bad color throws to the caller.
                    curve.DefaultColor = new SolidColorBrush(
                        (Color)converter.ConvertFrom(pointInfo.Color));

                    if (channel.Value.Values.ContainsKey(ResultNames.Ct))
                    {
                        curve.Ct = (double)channel.Value.Values[ResultNames.Ct];
                    }

                    try
                    {
                        if (channel.Value.Values.ContainsKey(ResultNames.FluorescenceValues))
                        {
                            double[] normCurve = (double[])channel.Value.Values[ResultNames.FluorescenceValues];
                            // Raw values come from the point at the same position and the same
                            // channel key in sourceRunInfo; First throws when no source point has
                            // that position, and that or a failed cast ends in the catch.
                            double[] sourceCurve = (double[])sourceRunInfo.Points.First(o => o.Position == pointInfo.Position).PointResults.Channels[channel.Key].Values[ResultNames.FluorescenceValues];
                            // Both series get an extra leading point at X = 0 that repeats their
                            // first value, and the data then runs from X = 1; for normCurve {2,
                            // 3}, NormalizedPoints becomes (0,2), (1,2), (2,3). An empty
                            // sourceCurve throws here and goes to the catch.
                            if (normCurve.Length != 0)
                            {
                                curve.NormalizedPoints.Add(new Point(0, normCurve[0]));
                                curve.SourcePoints.Add(new Point(0, sourceCurve[0]));
                                for (int i = 0; i < normCurve.Length; i++)
                                {
                                    curve.NormalizedPoints.Add(new Point(i + 1, normCurve[i]));
                                }
                                for (int i = 0; i < sourceCurve.Length; i++)
                                {
                                    curve.SourcePoints.Add(new Point(i + 1, sourceCurve[i]));
                                }
                                curve.IsShownNormalizedData = true;
                            }
                        }
                    }
                    catch
                    {
                        // Any failure is treated as stale results. The progress dialog is hidden
                        // while the message box shows, then shown again during cleanup and
                        // recalculation.
                        ApplicationLogger.Log(" Error opening task. Need to recalculate.");

                        ProgressBarDialog.Hide();
                        
                        MessageBox.Show(
                            string.Format(Properties.Resources.ErrorOpeningTaskMessage, _lastTaskId),
                            "FRT Manager",
                            MessageBoxButton.OK, MessageBoxImage.Hand);

                        ProgressBarDialog.Show();
                        // delete the task's files, whose names start with its id and "_"
                        foreach (string fileToDelete in Directory.GetFiles(ResultsPath).Where(o => Path.GetFileName(o).StartsWith(_lastTaskId + "_")))
                        {
                            File.Delete(System.IO.Path.Combine(ResultsPath, fileToDelete));
                        }
                        // SingleOrDefault passes null when no task has _lastTaskId and throws if
                        // more than one does. Returning null drops every view model built so far,
                        // so callers must handle null rather than a partial list.
                        CalculateTask(deviceModel, DeviceTask.SingleOrDefault(o => o.Id == _lastTaskId));
                        ProgressBarDialog.Hide();
                        return null;
                    }
                    // Estimation
                    if (channel.Value.Values.ContainsKey(ResultNames.Estimation))
                    {
                        // This cast is outside the try, so a value of an unexpected type throws to
                        // the caller instead of starting recalculation.
                        curve.CurrentEstimation =
                            (FluorescenseCurve.Estimation)channel.Value.Values[ResultNames.Estimation];
                    }

                    // OriginalEstimation
                    if (channel.Value.Values.ContainsKey(ResultNames.OriginalEstimation))
                    {
                        curve.OriginalEstimation =
                            (FluorescenseCurve.Estimation)channel.Value.Values[ResultNames.OriginalEstimation];
                    }
                    else
                    {
                        // Without a stored original, the current estimation becomes the original,
                        // so the two start out equal.
                        curve.OriginalEstimation = curve.CurrentEstimation;
                    }

                    // EstimationDescription
                    if (channel.Value.Values.ContainsKey(ResultNames.EstimationDescription))
                    {
                        // Stored with a leading space and parentheses, e.g. "low" becomes "
                        // (low)".
                        curve.EstimationDescription =
                            String.Format(" ({0})", (string)channel.Value.Values[ResultNames.EstimationDescription]);
                    }
                    
                    // ChDataUnreliable
                    if (channel.Value.Values.ContainsKey(ResultNames.IsDataUnreliable))
                    {
                        curve.IsDataUnreliable = (bool) channel.Value.Values[ResultNames.IsDataUnreliable];
                    }

                    channelResultVM.Polylines.Add(curve);
                    // Cleared only after every property is set, so the loading assignments above
                    // do not leave the curve or channel marked as changed.
                    curve.IsDirty = false;
                    channelResultVM.IsDirty = false;
                }

            }

            // Get Threashold values for each channel result.
            if (runInfo.RunValues.ContainsKey(ResultNames.Threashold))
            {
                // The threshold entry must be a Dictionary<string, double> keyed by channel. Any
                // other type becomes null through "as" and is ignored, and so are keys with no
                // channel result.
                var channelToThrDict = runInfo.RunValues[ResultNames.Threashold] as Dictionary<string, double>;
                if (channelToThrDict != null)
                {
                    foreach (var channelToThrPair in channelToThrDict)
                    {
                        if (channelResultDict.ContainsKey(channelToThrPair.Key))
                        {
                            channelResultDict[channelToThrPair.Key].Threashold = channelToThrPair.Value;
                        }
                    }
                }
            }
            // Subscribe filter events to each channel.
            foreach (var keyValuePair in channelResultDict)
            {
                // Each channel's FilteredChanged notifies every other channel but not itself; n
                // channels get n*(n-1) handlers, e.g. 6 for 3 channels.
                foreach (var otherChannelResult in channelResultDict)
                {
                    if (keyValuePair.Key != otherChannelResult.Key)
                    {
                        keyValuePair.Value.FilteredChanged += otherChannelResult.Value.OnOtherFilteredChanged;
                    }
                }
            }

            // Set channelResultDictionary property
            foreach (var keyValuePair in channelResultDict)
            {
                // Every view model gets the same dictionary instance, so each can reach its
                // sibling channels.
                keyValuePair.Value.ChannelGraphResultDictionary = channelResultDict;

                // Infinite and NaN values are left out so they cannot set the range. These queries
                // are lazy and are re-run by each Count, Min and Max call.
                var sourcePoints =
                    keyValuePair.Value.Polylines.SelectMany(o => o.SourcePoints)
                        .Select(o => o.Y).Where(o => !double.IsInfinity(o) && !double.IsNaN(o));
                var normalizedPoints =
                    keyValuePair.Value.Polylines.SelectMany(o => o.NormalizedPoints)
                                       .Select(o => o.Y).Where(o => !double.IsInfinity(o) && !double.IsNaN(o));

                // The range is rounded to three decimals and falls back to 0..0 when a channel has
                // no finite values; e.g. values from 0.12345 to 9.87654 give 0.123 and 9.877.
                var sourceMinY = sourcePoints.Count() > 0 ? Math.Round(sourcePoints.Min(), 3) : 0;
                var sourceMaxY = sourcePoints.Count() > 0 ? Math.Round(sourcePoints.Max(), 3) : 0;

                var normalizedMinY = normalizedPoints.Count() > 0 ? Math.Round(normalizedPoints.Min(), 3) : 0;
                var normalizedMaxY = normalizedPoints.Count() > 0 ? Math.Round(normalizedPoints.Max(), 3) : 0;

                // Every curve of the channel carries the same channel-wide limits instead of its
                // own.
                foreach (FluorescenseCurve pline in keyValuePair.Value.Polylines)
                {
                    pline.SourceMinYForChannel = sourceMinY;   
                    pline.SourceMaxYForChannel = sourceMaxY;           
                    pline.NormalizedMinYForChannel = normalizedMinY;
                    pline.NormalizedMaxYForChannel = normalizedMaxY;                       
                }
            }

            return list;
        }

        public static void UpdateRunInfoFromGraphResults(RunInfo runInfo, IEnumerable<MultiViewWorkspaceBase> graphResults)
        {
            // Only ChannelGraphResult items are processed; any other view model is skipped.
            foreach (MultiViewWorkspaceBase viewModel in graphResults)
            {
                var channelGraph = viewModel as ChannelGraphResult;
                if (channelGraph != null)
                {
                    // Curves are keyed by PositionNum, and ToDictionary throws if two curves in
                    // one channel share a position. A point is updated only when it has a curve at
                    // its position and a channel whose key equals the view model's ChannelName.
                    var curvesDictionary = channelGraph.Polylines.ToDictionary(curve => curve.PositionNum);
                    foreach (var p in runInfo.Points)
                    {
                        if (curvesDictionary.ContainsKey(p.Position) && p.PointResults.Channels.ContainsKey(channelGraph.ChannelName))
                        {
                            var cCtx = p.PointResults.Channels[channelGraph.ChannelName];
                            // The filter flag is written back every time, so unfiltering a curve
                            // clears IsError.
                            cCtx.IsError = curvesDictionary[p.Position].IsFiltered;
                            // Estimations are written only when the user changed them. Both the
                            // current and the original estimation are stored as int, overwriting
                            // an existing entry or adding a missing one, so the original is kept
                            // alongside the user's choice.
                            if (curvesDictionary[p.Position].IsEstimationChangedByUser)
                            {
                                if (cCtx.Values.ContainsKey(ResultNames.Estimation))
                                {
                                    cCtx.Values[ResultNames.Estimation] = (int)curvesDictionary[p.Position].CurrentEstimation;
                                }
                                else
                                {
                                    cCtx.Values.Add(ResultNames.Estimation, (int)(curvesDictionary[p.Position].CurrentEstimation));
                                }

                                if (cCtx.Values.ContainsKey(ResultNames.OriginalEstimation))
                                {
                                    cCtx.Values[ResultNames.OriginalEstimation] = (int)curvesDictionary[p.Position].OriginalEstimation;
                                }
                                else
                                {
                                    cCtx.Values.Add(ResultNames.OriginalEstimation, (int)(curvesDictionary[p.Position].OriginalEstimation));
                                }
                            }
                        }
                    }
                        
                }
            }
        }  
    }
}
