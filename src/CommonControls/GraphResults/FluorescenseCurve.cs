using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace DeviceHighDriverLib.CommonControls.GraphResults
{
    /// <summary>
    /// The fluorescence curve of one point in one channel, with its verdict and filter flag.
    /// </summary>
    public class FluorescenseCurve : INotifyPropertyChanged
    {
        /// <summary>
        /// The verdict on a curve. The values are the calculation's verdict numbers.
        /// </summary>
        public enum Estimation
        {
            /// <summary>
            /// No verdict.
            /// </summary>
            Undefined = 0,

            /// <summary>
            /// The curve is negative.
            /// </summary>
            Negative = 1,

            /// <summary>
            /// The curve is positive.
            /// </summary>
            Positive = 2
        }

        private string channelName;
        private double ct;
        private Estimation currentEstimation;
        private Estimation originalEstimation;
        private Brush defaultColor;
        private string estimationDescription;
        private bool isDataUnreliable;
        private bool isDirty;
        private bool isFiltered;
        private bool isShownNormalizedData;
        private double normalizedMinYForChannel;
        private double normalizedMaxYForChannel;
        private double sourceMinYForChannel;
        private double sourceMaxYForChannel;
        private string positionName;
        private int positionNum;

        /// <summary>
        /// Creates the curve of the point <paramref name="name"/>.
        /// </summary>
        public FluorescenseCurve(string name, int pointType, bool isError)
        {
            Name = name;
            PointType = pointType;
            IsError = isError;
            NormalizedPoints = new List<Point>();
            SourcePoints = new List<Point>();
        }

        /// <summary>
        /// Raised when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the name of the point.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the type of the point.
        /// </summary>
        public int PointType { get; }

        /// <summary>
        /// Gets whether the calculation flagged the channel of the point as an error.
        /// </summary>
        public bool IsError { get; }

        /// <summary>
        /// Gets or sets the channel name shown to the user.
        /// </summary>
        public string ChannelName
        {
            get { return channelName; }
            set
            {
                channelName = value;
                OnPropertyChanged(nameof(ChannelName));
            }
        }

        /// <summary>
        /// Gets or sets the threshold cycle.
        /// </summary>
        public double Ct
        {
            get { return ct; }
            set
            {
                ct = value;
                OnPropertyChanged(nameof(Ct));
            }
        }

        /// <summary>
        /// Gets or sets the verdict now in force. A change marks the curve dirty.
        /// </summary>
        public Estimation CurrentEstimation
        {
            get { return currentEstimation; }
            set
            {
                if (currentEstimation != value)
                {
                    currentEstimation = value;
                    IsDirty = true;
                    OnPropertyChanged(nameof(CurrentEstimation));
                    OnPropertyChanged(nameof(IsEstimationChangedByUser));
                }
            }
        }

        /// <summary>
        /// Gets or sets the verdict of the calculation.
        /// </summary>
        public Estimation OriginalEstimation
        {
            get { return originalEstimation; }
            set
            {
                originalEstimation = value;
                OnPropertyChanged(nameof(OriginalEstimation));
                OnPropertyChanged(nameof(IsEstimationChangedByUser));
            }
        }

        /// <summary>
        /// Gets whether the current verdict differs from the calculation's verdict.
        /// </summary>
        public bool IsEstimationChangedByUser
        {
            get { return currentEstimation != originalEstimation; }
        }

        /// <summary>
        /// Gets or sets the brush the curve is drawn with.
        /// </summary>
        public Brush DefaultColor
        {
            get { return defaultColor; }
            set
            {
                defaultColor = value;
                OnPropertyChanged(nameof(DefaultColor));
            }
        }

        /// <summary>
        /// Gets or sets the text that explains the verdict.
        /// </summary>
        public string EstimationDescription
        {
            get { return estimationDescription; }
            set
            {
                estimationDescription = value;
                OnPropertyChanged(nameof(EstimationDescription));
            }
        }

        /// <summary>
        /// Gets or sets whether the readings of the curve are unreliable.
        /// </summary>
        public bool IsDataUnreliable
        {
            get { return isDataUnreliable; }
            set
            {
                isDataUnreliable = value;
                OnPropertyChanged(nameof(IsDataUnreliable));
            }
        }

        /// <summary>
        /// Gets or sets whether the curve has changes not yet saved.
        /// </summary>
        public bool IsDirty
        {
            get { return isDirty; }
            set
            {
                isDirty = value;
                OnPropertyChanged(nameof(IsDirty));
            }
        }

        /// <summary>
        /// Gets or sets whether the curve is filtered out. A change marks the curve dirty.
        /// </summary>
        public bool IsFiltered
        {
            get { return isFiltered; }
            set
            {
                if (isFiltered != value)
                {
                    isFiltered = value;
                    IsDirty = true;
                    OnPropertyChanged(nameof(IsFiltered));
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the normalized readings are shown instead of the raw ones.
        /// </summary>
        public bool IsShownNormalizedData
        {
            get { return isShownNormalizedData; }
            set
            {
                isShownNormalizedData = value;
                OnPropertyChanged(nameof(IsShownNormalizedData));
            }
        }

        /// <summary>
        /// Gets or sets the lowest normalized reading of the channel.
        /// </summary>
        public double NormalizedMinYForChannel
        {
            get { return normalizedMinYForChannel; }
            set
            {
                normalizedMinYForChannel = value;
                OnPropertyChanged(nameof(NormalizedMinYForChannel));
            }
        }

        /// <summary>
        /// Gets or sets the highest normalized reading of the channel.
        /// </summary>
        public double NormalizedMaxYForChannel
        {
            get { return normalizedMaxYForChannel; }
            set
            {
                normalizedMaxYForChannel = value;
                OnPropertyChanged(nameof(NormalizedMaxYForChannel));
            }
        }

        /// <summary>
        /// Gets or sets the lowest raw reading of the channel.
        /// </summary>
        public double SourceMinYForChannel
        {
            get { return sourceMinYForChannel; }
            set
            {
                sourceMinYForChannel = value;
                OnPropertyChanged(nameof(SourceMinYForChannel));
            }
        }

        /// <summary>
        /// Gets or sets the highest raw reading of the channel.
        /// </summary>
        public double SourceMaxYForChannel
        {
            get { return sourceMaxYForChannel; }
            set
            {
                sourceMaxYForChannel = value;
                OnPropertyChanged(nameof(SourceMaxYForChannel));
            }
        }

        /// <summary>
        /// Gets the normalized readings, x being the cycle.
        /// </summary>
        public List<Point> NormalizedPoints { get; }

        /// <summary>
        /// Gets the raw readings, x being the cycle.
        /// </summary>
        public List<Point> SourcePoints { get; }

        /// <summary>
        /// Gets or sets the position name shown to the user.
        /// </summary>
        public string PositionName
        {
            get { return positionName; }
            set
            {
                positionName = value;
                OnPropertyChanged(nameof(PositionName));
            }
        }

        /// <summary>
        /// Gets or sets the position number of the point.
        /// </summary>
        public int PositionNum
        {
            get { return positionNum; }
            set
            {
                positionNum = value;
                OnPropertyChanged(nameof(PositionNum));
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
