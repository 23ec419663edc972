using System;
using System.Collections.Generic;

namespace TrajectoryViewer.Model
{
    public class DataChangedEventArgs : EventArgs
    {
        public string Filename { get; set; }
        /// <summary>
        /// Number of records read from the files.
        /// </summary>
        public double Microvectors { get; set; }
        public Extrema Extrema { get; set; }
        public List<DataTuple> Data { get; set; }
        public int NumberOfScanheads { get; set; }
        public XmlParameter XmlParameter { get; set; }
    }

    public class ErrorOccuredEventArgs : EventArgs
    {
        public ErrorOccuredEventArgs(string message, Level level)
        {
            Message = message;
            Level = level;
        }

        public string Message { get; }
        public Level Level { get; }
    }

    /// <summary>
    /// A step of a load and how many bytes of it are done.
    /// </summary>
    public class ProgressStep
    {
        public string StepName { get; set; }
        public long DataRead { get; set; }
        public long DataTotal { get; set; }
    }

    public class ProgressChangedEventArgsEx : EventArgs
    {
        public ProgressChangedEventArgsEx(ProgressStep progress)
        {
            Progress = progress;
        }

        public ProgressStep Progress { get; }
    }
}
