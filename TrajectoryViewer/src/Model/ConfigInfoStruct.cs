/*
 * Holds the settings and load results for one opened trajectory file. These cover its path and
 * format, the machine mode and timing parameters, the job-function and data-time ranges (current
 * and full), the data-reduction options, and lists of error and warning messages. Loading code
 * fills the public properties. IsValid and Error then summarise the message lists, UsedPercent
 * turns the ranges into a fraction, and Display and Report render the values as text. The copy
 * constructor duplicates each property but shares the same ErrorList and WarningList objects with
 * its source, so a message added through either instance appears in both.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Windows;

namespace TrajectoryViewer.Model
{
    public class ConfigInfoStruct
    {
        /// <summary>
        /// Starts with empty error and warning lists, so a fresh instance reports IsValid as true
        /// and Error as "Load Successful". Id defaults to 0 and all ranges stay zero, which makes
        /// UsedPercent return 1 until they are set.
        /// </summary>
        public ConfigInfoStruct(string filename, int id = 0)
        {
            FileName = filename;
            Id = id;
            ErrorList = new List<string>();
            WarningList = new List<string>();
        }

        /// <summary>
        /// Copies each member one by one, so a property added to the class must also be added here
        /// or copies will carry its default value. ErrorList and WarningList are reference
        /// assignments, so both instances then write to the same two lists.
        /// </summary>
        public ConfigInfoStruct(ConfigInfoStruct other)
        {
            FileName = other.FileName;
            Id = other.Id;
            TimeToOpen = other.TimeToOpen;
            XmlString = other.XmlString;
            Header = other.Header;
            Version = other.Version;
            IsBinary = other.IsBinary;

            HasStage = other.HasStage;
            Mode = other.Mode;
            ScanheadCount = other.ScanheadCount;
            ZAxis = other.ZAxis;

            StageDelay = other.StageDelay;
            StageDelayOffset = other.StageDelayOffset;
            StageDelayTotal = other.StageDelayTotal;
            ScannerDelay = other.ScannerDelay;
            MarkSpeed = other.MarkSpeed;
            JumpSpeed = other.JumpSpeed;
            PreTrigger = other.PreTrigger;
            SwitchOffset = other.SwitchOffset;
            FilterBandwidth = other.FilterBandwidth;

            JobFunctionStart = other.JobFunctionStart;
            JobFunctionEnd = other.JobFunctionEnd;
            JobFunctionMin = other.JobFunctionMin;
            JobFunctionMax = other.JobFunctionMax;

            DataTimeStart = other.DataTimeStart;
            DataTimeEnd = other.DataTimeEnd;
            DataTimeMin = other.DataTimeMin;
            DataTimeMax = other.DataTimeMax;

            CroppedStart = other.CroppedStart;
            CroppedEnd = other.CroppedEnd;
            PartialLoad = other.PartialLoad;
            EveryNthLine = other.EveryNthLine;
            DataReductionTolerance = other.DataReductionTolerance;
            AccuratePositions = other.AccuratePositions;
            AccurateLimits = other.AccurateLimits;
            ShowLaserSwitch = other.ShowLaserSwitch;
            ShowPreTrigger = other.ShowPreTrigger;

            CreateReport = other.CreateReport;
            DataElementCount = other.DataElementCount;
            DataElementSize = other.DataElementSize;
            ErrorList = other.ErrorList;
            WarningList = other.WarningList;
            DataReport = other.DataReport;
            ReportFilename = other.ReportFilename;
            DebugFile = other.DebugFile;

            HasSubcycles = other.HasSubcycles;
        }

        /// <summary>
        /// Holds the path as given. ShortFileName, Display and Report use only its file-name part,
        /// taken through Path.GetFileName.
        /// </summary>
        public string FileName;
        public int Id { get; set; }
        public int TimeToOpen { get; set; }
        public string XmlString { get; set; }
        public string Header { get; set; }
        public string Version { get; set; }
        public bool IsBinary { get; set; }

        /// <summary>
        /// Display prints ScannerOnly and StageOnly by name and prints "Scanner &amp; Stage" for
        /// any other value.
        /// </summary>
        public enum OperationModeType { ScannerAndStage, ScannerOnly, StageOnly };
        public OperationModeType Mode { get; set; }
        public bool HasStage { get; set; }
        public int ScanheadCount { get; set; }
        public ZAxisType ZAxis { get; set; }
        /// <summary>
        /// Display multiplies the delays by 1000 to print milliseconds, and SwitchOffset and
        /// PreTrigger by 1,000,000 to print microseconds. For example, a ScannerDelay of 0.0015
        /// shows as 1.5 ms.
        /// </summary>
        public double StageDelay { get; set; }
        public double StageDelayOffset { get; set; }
        public double StageDelayTotal { get; set; }
        public double ScannerDelay { get; set; }
        public double MarkSpeed { get; set; }
        public double JumpSpeed { get; set; }
        public double PreTrigger { get; set; }
        public double SwitchOffset { get; set; }
        public double FilterBandwidth { get; set; }

        /// <summary>
        /// True only while ErrorList is empty; warnings have no effect on validity.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (ErrorList.Count == 0)
                    return true;
                return false;
            }
        }
        
        /// <summary>
        /// Compares Version exactly against "1.2", "1.3" and "1.4". Any other text, including
        /// "1.20" or null, gives false.
        /// </summary>
        public bool PreSCS
        {
            get
            {
                if ((Version == "1.2") || (Version == "1.3") || (Version == "1.4"))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// UsedPercent divides End minus Start by Max minus Min. Display prints Start - End,
        /// followed by [Min - Max] in brackets.
        /// </summary>
        public ulong JobFunctionStart { get; set; }
        public ulong JobFunctionEnd { get; set; }
        public ulong JobFunctionMin { get; set; }
        public ulong JobFunctionMax { get; set; }
        public double DataTimeStart { get; set; }
        public double DataTimeEnd { get; set; }
        public double DataTimeMin { get; set; }
        public double DataTimeMax { get; set; }
        public bool CroppedStart { get; set; }
        public bool CroppedEnd { get; set; }
        public bool PartialLoad { get; set; }
        /// <summary>
        /// Display shows DataReductionTolerance in mm whenever it is above zero, and only otherwise
        /// shows EveryNthLine when it exceeds 1. A value of 0 or 1 with no tolerance shows as no
        /// reduction.
        /// </summary>
        public int EveryNthLine { get; set; }
        public double DataReductionTolerance { get; set; }
        public bool AccuratePositions { get; set; }
        public bool AccurateLimits { get; set; }

        public bool ShowLaserSwitch { get; set; }
        public bool ShowPreTrigger { get; set; }
        public bool CreateReport { get; set; }

        /// <summary>
        /// Recomputed on each read as element count times element size. For example, 1000 elements
        /// of size 24 give 24000.
        /// </summary>
        public long TotalSize { get { return DataElementCount * DataElementSize; } }

        public long DataElementCount { get; set; }
        public long DataElementSize { get; set; }

        public List<string> ErrorList { get; set; }
        public List<string> WarningList { get; set; }
        
        /// <summary>
        /// Returns the first error if there is one, otherwise the first warning, otherwise "Load
        /// Successful". A single error therefore hides all warnings, and only the earliest message
        /// in each list is ever shown.
        /// </summary>
        public string Error
        {
            get
            {
                string final = "Load Successful";
                if (ErrorList.Count > 0)
                    final = ErrorList[0];
                else if (WarningList.Count > 0)
                    final = WarningList[0];

                return final;
            }
        }

        public string ReportFilename { get; set; }
        public string DataReport { get; set; }

        public string DebugFile { get; set; }
        public string ShortFileName { get { return Path.GetFileName(FileName); } }

        /// <summary>
        /// Takes the smaller of two fractions: the job-function span over the full job-function
        /// range, and the data-time span over DataTimeMax alone. The result is then clamped between
        /// 0.01 and 1. Example: job functions 100–600 within 0–1000 give 0.5, and times 0–2 with
        /// DataTimeMax 8 give 0.25, so the result is 0.25. A result of 0.005 is raised to 0.01.
        /// When both maxima are zero, the result is 1.
        /// </summary>
        public double UsedPercent()
        {
            double coef = 1;

            if ((JobFunctionMax == 0) && (DataTimeMax == 0))
                return coef;

            double funcCoef = (double)(JobFunctionEnd - JobFunctionStart) / (double)(JobFunctionMax - JobFunctionMin);
            double timeCoef = (DataTimeEnd - DataTimeStart) / DataTimeMax;

            coef = funcCoef;
            if (timeCoef < coef)
                coef = timeCoef;

            if (coef > 1)
                coef = 1;
            if (coef <= 0.01)
                coef = 0.01;

            return coef;
        }

        /// <summary>
        /// Builds a multi-line, tab-aligned text with one "label: value" row per setting; the last
        /// row has no trailing newline. TimeToOpen is divided by 1000 for display in seconds, so
        /// 2500 shows as 2.5.
        /// </summary>
        public string Display()
        {
            string output = "";

            output += "Filename [" + Id.ToString() + "]: \t\t" + Path.GetFileName(FileName) + "\n";
            output += "Time To Open (s): \t\t" + ((double)TimeToOpen / 1000.0).ToString() + "\n";
            output += "File Version: \t\t" + Version + "\n";
            output += "Binary File: \t\t" + IsBinary.ToString() + "\n";

            output += "Job Func Range: \t\t" + JobFunctionStart
                + " - " + JobFunctionEnd + " ["
                + JobFunctionMin + " - " + JobFunctionMax + "]\n";

            // The N5 format prints five decimals with group separators, following the current
            // culture.
            output += "Data Time (s): \t\t" + DataTimeStart.ToString("N5")
                + " - " + DataTimeEnd.ToString("N5") + " ["
                + DataTimeMin.ToString("N5") + " - " + DataTimeMax.ToString("N5") + "]\n";

            if (DataReductionTolerance > 0)
                output += "Data Reduction (tol): \t" + DataReductionTolerance.ToString() + " mm\n";
            else if (EveryNthLine > 1)
                output += "Data Reduction (nth): \t" + EveryNthLine.ToString() + "\n";
            else
                output += "Data Reduction: \t\t" + "None\n";

            output += "Accurate Limits: \t\t" + AccurateLimits.ToString() + "\n";
            output += "Accurate Positions: \t" + AccuratePositions.ToString() + "\n";
            output += "Has Subsycle Switching: \t" + HasSubcycles.ToString() + "\n";

            if (Mode == OperationModeType.ScannerOnly)
                output += "Operation Mode: \t\tScanner Only\n";
            else if (Mode == OperationModeType.StageOnly)
                output += "Operation Mode: \t\tStage Only\n";
            else
                output += "Operation Mode: \t\tScanner & Stage\n";

            

            output += "Scanner Delay (ms): \t" + (ScannerDelay * 1000.0).ToString() + "\n";
            output += "Stage Delay (ms): \t\t" + (StageDelay * 1000.0).ToString() + "\n";
            output += "Stage Delay Shift (ms): \t" + (StageDelayOffset * 1000.0).ToString() + "\n";
            output += "Stage Delay Total (ms): \t" + (StageDelayTotal * 1000.0).ToString() + "\n";

            output += "Mark Speed (mm/s): \t" + MarkSpeed.ToString() + "\n";
            output += "Jump Speed (mm/s): \t" + JumpSpeed.ToString() + "\n";
            output += "Laser Switch Offset (us): \t" + (SwitchOffset * 1000000.0).ToString() + "\n";
            output += "Laser PreTrigger Time (us): \t" + (PreTrigger * 1000000.0).ToString() + "\n";
            output += "Filter Bandwidth (hz): \t" + FilterBandwidth.ToString();

            return output;
        }

        /// <summary>
        /// Writes a subset of the values as "Name value" pairs, one per line, to a writer the
        /// caller supplies and keeps. Nothing is flushed or closed here. Numbers use their default
        /// ToString, so their formatting follows the current culture.
        /// </summary>
        public void Report(StreamWriter sw)
        {
            sw.WriteLine("FileName " + Path.GetFileName(FileName));

            sw.WriteLine("JobFunctionMin " + JobFunctionMin.ToString());
            sw.WriteLine("JobFunctionMax " + JobFunctionMax.ToString());
            sw.WriteLine("JobFunctionStart " + JobFunctionStart.ToString());
            sw.WriteLine("JobFunctionEnd " + JobFunctionEnd.ToString());

            sw.WriteLine("DataTimeMin " + DataTimeMin.ToString());
            sw.WriteLine("DataTimeMax " + DataTimeMax.ToString());
            sw.WriteLine("DataTimeStart " + DataTimeStart.ToString());
            sw.WriteLine("DataTimeEnd " + DataTimeEnd.ToString());
            
            sw.WriteLine("EveryNthLine " + EveryNthLine.ToString());
            
            sw.WriteLine("AccurateLimits " + AccurateLimits.ToString());
            sw.WriteLine("AccuratePositions " + AccuratePositions.ToString());
            
            sw.WriteLine("ShowLaserSwitch " + ShowLaserSwitch.ToString());
            sw.WriteLine("ShowPreTrigger " + ShowPreTrigger.ToString());
        }

        /// <summary>
        /// Within this class, only Display and the copy constructor read this value.
        /// </summary>
        public bool HasSubcycles { get; set; }
    };
}
