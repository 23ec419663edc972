/*
 * Previews trajectory files by parsing their header and scanning their records, then loads chosen
 * files into DataTuple samples and works out derived dynamics, laser timing, cropping and
 * reduction. PreviewFile builds one ConfigInfoStruct per file and copies the model's load options
 * into it. OpenFiles hands those configs to Load on a worker thread. Load reads each valid file
 * through ReadFile, which uses ReadHeader, ReadRecords, Derive, ApplyLaserTiming and
 * DouglasPeucker in turn, and gathers the extrema and messages. Back on the caller's context,
 * OpenFiles raises the queued messages, swaps in the new data and configs, and raises DataChanged.
 * Cancellation goes through _cts and FileReadCancel; ReadFile polls both while reading.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Solsalix.SyncAxisConfig.Model;
using Solsalix.SyncAxisConfig.Model.Entities;

namespace TrajectoryViewer.Model
{
    /// <summary>
    /// Previews and reads trajectory files and computes what the plots show. A file is a header
    /// of "# Key: value" lines, the XML configuration verbatim, a "# Data" line and then the
    /// records: text with one sample per line, or binary as read by RawDataTuple.FromBinary.
    /// </summary>
    public class TrajectoryViewerModel
    {
        /// <summary>
        /// Controller cycle in seconds: a record's time is its index times this period.
        /// </summary>
        public const double CyclePeriod = 10e-6;
        private const string DataMarker = "Data";
        /// <summary>
        /// Derive treats each value as the time derivative of the one before it, so the enum's
        /// declaration order sets the chain, and level 1 gets the mm-to-m scale.
        /// </summary>
        private static readonly DataDynamicsType[] Dynamics = (DataDynamicsType[])Enum.GetValues(typeof(DataDynamicsType));

        /// <summary>
        /// This event and the two below are raised from the progress callback inside Load, so their
        /// handlers run on the worker thread, not the caller's.
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> ProgressFileChanged;
        public event EventHandler<ProgressChangedEventArgs> ProgressLoadChanged;
        public event EventHandler<ProgressChangedEventArgsEx> EstmatedTimeRemainingChanged;
        /// <summary>
        /// Raised only after the worker finishes, from OpenFiles, for the messages Load queued; a
        /// load that throws raises none of them.
        /// </summary>
        public event EventHandler<ErrorOccuredEventArgs> ErrorOccured;
        public event EventHandler<DataChangedEventArgs> DataChanged;
        /// <summary>
        /// Raised synchronously by Cancel_Click, before the worker has noticed the cancellation.
        /// </summary>
        public event EventHandler<EventArgs> LoadClickCanceled;

        /// <summary>
        /// OpenFiles replaces this for each load, so a cancel from an earlier load does not carry
        /// over; Cancel_Click and ReadFile both cancel the current one.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();
        /// <summary>
        /// Set only by Fail and cleared at the start of each OpenFiles, so GetError reports on the
        /// latest load alone.
        /// </summary>
        private string _errorMessage;
        private Level _errorLevel;
        /// <summary>
        /// Samples of the last successful load; an appending load copies this list into a new one
        /// rather than adding to it in place.
        /// </summary>
        private List<DataTuple> _data = new List<DataTuple>();

        public TrajectoryViewerModel()
        {
            ConfigInfoList = new List<ConfigInfoStruct>();
            // 1 means no thinning until the user picks another value.
            NthLine = 1;
            // Gives each scanner limit array at least one entry before any load, so
            // ScannerLimitsValid can index head 0 from the start.
            SetScannerLimits(new XmlParameter(), 1);
        }

        /// <summary>
        /// Polled by ReadFile at each progress check; when true, ReadFile cancels _cts itself.
        /// </summary>
        public bool FileReadCancel { get; set; }
        /// <summary>
        /// Index into the scanner limit arrays; ScannerLimitsValid range-checks it.
        /// </summary>
        public int ScanHeadNumber { get; set; }
        public double[] XAxisScannerMax { get; set; }
        public double[] XAxisScannerMin { get; set; }
        public double[] YAxisScannerMax { get; set; }
        public double[] YAxisScannerMin { get; set; }

        // The load options below are copied into each config by PreviewFile; a load follows the
        // config.
        public bool AccurateLimitsChecked { get; set; }
        public bool LaserDelayShift { get; set; }
        public bool ShowLaserPreTrigger { get; set; }
        public bool ShowLaserSwitchOffset { get; set; }
        /// <summary>
        /// Only used in DouglasPeucker mode, in mm; PreviewFile puts 0 in the config otherwise,
        /// which turns reduction off.
        /// </summary>
        public double ReductionTolerance { get; set; }
        /// <summary>
        /// Only used in NthLine mode; the other modes put 1 into the config.
        /// </summary>
        public int NthLine { get; set; }
        public DataReductionMode DataReductionMode { get; set; }
        /// <summary>
        /// When set, every load appends a line per file to this file.
        /// </summary>
        public string LogFileName { get; set; }

        /// <summary>
        /// Set only when OpenFiles finishes; ResetData clears it.
        /// </summary>
        public bool DataLoaded { get; private set; }
        /// <summary>
        /// Valid configs in load order; a sample's FileIndex is its config's position here, because
        /// Load numbers files as oldConfigs.Count + i over the same valid filter.
        /// </summary>
        public List<ConfigInfoStruct> ConfigInfoList { get; private set; }
        /// <summary>
        /// Taken from the first loaded config.
        /// </summary>
        public ZAxisType ZAxis { get; private set; }
        /// <summary>
        /// Name of the file whose header gave the XML configuration.
        /// </summary>
        public string DisplayFilename { get; private set; }
        /// <summary>
        /// Comma-separated short names of all loaded files, appended ones included.
        /// </summary>
        public string DataFilenamesLoaded { get; private set; }

        /// <summary>
        /// True when the current head has a field with min below max on both axes.
        /// </summary>
        public bool ScannerLimitsValid
        {
            get
            {
                int head = ScanHeadNumber;
                // Only the Min arrays are range-checked; SetScannerLimits gives all four arrays
                // the same length. After construction min and max are both 0, so this is false.
                return head >= 0 && head < XAxisScannerMin.Length && head < YAxisScannerMin.Length
                    && XAxisScannerMin[head] < XAxisScannerMax[head] && YAxisScannerMin[head] < YAxisScannerMax[head];
            }
        }

        /// <summary>
        /// Reads the header and scans the records for their count and job function range. The
        /// load options come from the model's current settings. Errors and warnings go into the
        /// config's lists; never returns null.
        /// </summary>
        public ConfigInfoStruct PreviewFile(string filename)
        {
            var config = new ConfigInfoStruct(filename);
            // Example: NthLine mode with NthLine 5 gives EveryNthLine 5; any other mode gives 1.
            config.EveryNthLine = DataReductionMode == DataReductionMode.NthLine ? NthLine : 1;
            // 0 means ReadFile does no Douglas-Peucker reduction.
            config.DataReductionTolerance = DataReductionMode == DataReductionMode.DouglasPeucker ? ReductionTolerance : 0;
            config.AccurateLimits = AccurateLimitsChecked;
            config.AccuratePositions = LaserDelayShift;
            config.ShowLaserSwitch = ShowLaserSwitchOffset;
            config.ShowPreTrigger = ShowLaserPreTrigger;
            try
            {
                using (var stream = File.OpenRead(filename))
                {
                    // ReadHeader leaves the stream at the first record; dataStart is kept for the
                    // per-record size below.
                    long dataStart = ReadHeader(stream, config);
                    // Header errors end the preview before any record is read.
                    if (!config.IsValid)
                    {
                        return config;
                    }
                    long count = 0;
                    // ReadRecords parses lazily, so a bad text line throws InvalidDataException
                    // from this loop; the catch below turns it into an error entry.
                    foreach (RawDataTuple raw in ReadRecords(stream, config))
                    {
                        // The first record sets both min and max; later ones widen the range.
                        config.JobFunctionMin = count == 0 ? raw.CommandCount : Math.Min(config.JobFunctionMin, raw.CommandCount);
                        config.JobFunctionMax = count == 0 ? raw.CommandCount : Math.Max(config.JobFunctionMax, raw.CommandCount);
                        count++;
                    }
                    if (count == 0)
                    {
                        config.ErrorList.Add("No data records in file");
                        return config;
                    }
                    config.DataElementCount = count;
                    // Average bytes per record. Example: 1000 bytes after the header and 50
                    // records give 20; for text files this is an average line length.
                    config.DataElementSize = (stream.Length - dataStart) / count;
                    config.DataTimeMin = 0;
                    // Example: 1000 records span 0 to 999 × 10 µs = 9.99 ms.
                    config.DataTimeMax = (count - 1) * CyclePeriod;
                    config.DataTimeStart = config.DataTimeMin;
                    config.DataTimeEnd = config.DataTimeMax;
                    // Start and end default to the full time and job function range, so an
                    // untouched config loads uncropped.
                    config.JobFunctionStart = config.JobFunctionMin;
                    config.JobFunctionEnd = config.JobFunctionMax;
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is InvalidDataException)
            {
                config.ErrorList.Add(e.Message);
            }
            return config;
        }

        /// <summary>
        /// Loads the files on a worker thread, replacing the data or appending to it, and raises
        /// DataChanged on the caller's thread. Throws OperationCanceledException when cancelled
        /// and InvalidDataException (message in GetError) when nothing could be loaded.
        /// </summary>
        public async Task OpenFiles(IEnumerable<ConfigInfoStruct> files, bool append)
        {
            _cts = new CancellationTokenSource();
            _errorMessage = null;
            var configs = files.ToList();
            // Without append, Load starts from empty lists; with append, the previous samples and
            // configs are carried into the new result.
            var oldData = append ? _data : new List<DataTuple>();
            var oldConfigs = append ? ConfigInfoList : new List<ConfigInfoStruct>();
            // Filled on the worker thread and raised after the await, so ErrorOccured handlers run
            // on the caller's context.
            var messages = new List<ErrorOccuredEventArgs>();
            CancellationToken token = _cts.Token;

            // If Load throws (Fail or cancellation), the exception leaves here and none of the
            // state below changes.
            DataChangedEventArgs result = await Task.Run(() => Load(configs, oldData, oldConfigs, messages, token));

            foreach (var message in messages)
            {
                ErrorOccured?.Invoke(this, message);
            }
            _data = result.Data;
            // Uses the same IsValid filter as Load, so list positions match the FileIndex values
            // Load assigned.
            ConfigInfoList = oldConfigs.Concat(configs.Where(c => c.IsValid)).ToList();
            // Never empty here, since Load fails when there is no valid config.
            ZAxis = ConfigInfoList[0].ZAxis;
            // "None" when no config's XML could be read.
            DisplayFilename = result.XmlParameter.XmlLoaded ? result.XmlParameter.XmlFileName : "None";
            DataFilenamesLoaded = result.Filename;
            // Resizes the limit arrays to the head count of the loaded data.
            SetScannerLimits(result.XmlParameter, result.NumberOfScanheads);
            DataLoaded = true;
            DataChanged?.Invoke(this, result);
        }

        /// <summary>
        /// Leaves DisplayFilename, DataFilenamesLoaded and the scanner limits as they were.
        /// </summary>
        public void ResetData()
        {
            _data = new List<DataTuple>();
            ConfigInfoList = new List<ConfigInfoStruct>();
            ZAxis = ZAxisType.None;
            DataLoaded = false;
        }

        /// <summary>
        /// The error that ended the last load, if any.
        /// </summary>
        public bool GetError(out string message, out Level level)
        {
            message = _errorMessage;
            level = _errorLevel;
            return _errorMessage != null;
        }

        public void Cancel_Click()
        {
            // The flag and the token are both set; ReadFile sees either at its next progress
            // check.
            FileReadCancel = true;
            _cts.Cancel();
            LoadClickCanceled?.Invoke(this, EventArgs.Empty);
        }

        public void OnProgressFileChanged(double percentCompleted)
        {
            ProgressFileChanged?.Invoke(this, new ProgressChangedEventArgs(percentCompleted));
        }

        /// <summary>
        /// Bytes of data in the loaded files.
        /// </summary>
        public double CurrentDataSize()
        {
            // Sums TotalSize over all loaded configs as a double.
            return ConfigInfoList.Sum(c => (double)c.TotalSize);
        }

        /// <summary>
        /// Each axis array gets one entry per head, at least one.
        /// </summary>
        private void SetScannerLimits(XmlParameter xml, int heads)
        {
            XAxisScannerMin = Limits(xml.XAxisScannerMin, heads);
            XAxisScannerMax = Limits(xml.XAxisScannerMax, heads);
            YAxisScannerMin = Limits(xml.YAxisScannerMin, heads);
            YAxisScannerMax = Limits(xml.YAxisScannerMax, heads);
        }

        /// <summary>
        /// Missing or short arrays are padded with zeros; longer ones are cut. Example: heads 2 and
        /// values [-50] give [-50, 0].
        /// </summary>
        private static double[] Limits(double[] values, int heads)
        {
            var limits = new double[Math.Max(heads, 1)];
            if (values != null)
            {
                Array.Copy(values, limits, Math.Min(values.Length, limits.Length));
            }
            return limits;
        }

        /// <summary>
        /// Always throws, so callers can treat the line after a Fail call as reached only on
        /// success.
        /// </summary>
        private void Fail(string message)
        {
            _errorMessage = message;
            _errorLevel = Level.Error;
            throw new InvalidDataException(message);
        }

        /// <summary>
        /// Runs on the worker thread: merges previous and new configs, reads the new files, and
        /// returns everything OpenFiles needs to publish.
        /// </summary>
        private DataChangedEventArgs Load(List<ConfigInfoStruct> configs, List<DataTuple> oldData, List<ConfigInfoStruct> oldConfigs,
            List<ErrorOccuredEventArgs> messages, CancellationToken token)
        {
            var valid = configs.Where(c => c.IsValid).ToList();
            // Invalid configs are reported and skipped; the rest of the load continues.
            foreach (var config in configs.Where(c => !c.IsValid))
            {
                messages.Add(new ErrorOccuredEventArgs(config.ShortFileName + ": " + config.Error, Level.Error));
            }
            var allConfigs = oldConfigs.Concat(valid).ToList();
            if (allConfigs.Count == 0)
            {
                // Nothing to load, neither from before nor new.
                Fail("No valid file to load");
            }
            // Highest head count across old and new files, at least 1, so the extrema and limit
            // arrays cover every file.
            int heads = Math.Max(allConfigs.Max(c => c.ScanheadCount), 1);
            var data = new List<DataTuple>(oldData);
            // The z axis type comes from the first config, old or new.
            var extrema = new Extrema(allConfigs[0].ZAxis, heads);
            // Previous samples are re-added so that the extrema still cover them after an append.
            foreach (var sample in oldData)
            {
                extrema.Add(sample);
            }
            // At least 1, so the overall progress percentage never divides by zero.
            long totalBytes = Math.Max(valid.Sum(c => new FileInfo(c.FileName).Length), 1);
            long doneBytes = 0;
            double microvectors = 0;
            for (int i = 0; i < valid.Count; i++)
            {
                var config = valid[i];
                var watch = Stopwatch.StartNew();
                long fileBytes = new FileInfo(config.FileName).Length;
                // Example: a first file of 200 bytes is done and the second of 300 bytes has 150
                // read; file progress is 50% and overall (200 + 150) / 500 = 70%.
                Action<long> progress = read =>
                {
                    ProgressFileChanged?.Invoke(this, new ProgressChangedEventArgs(100.0 * read / fileBytes));
                    ProgressLoadChanged?.Invoke(this, new ProgressChangedEventArgs(100.0 * (doneBytes + read) / totalBytes));
                    EstmatedTimeRemainingChanged?.Invoke(this, new ProgressChangedEventArgsEx(
                        new ProgressStep { StepName = "Reading " + config.ShortFileName, DataRead = read, DataTotal = fileBytes }));
                };
                // Read per file because ReadFile needs that file's active laser channels to find
                // the spot distance.
                XmlParameter xml = ReadXmlParameter(config, heads, messages);
                // Numbering continues after the previous files so FileIndex stays unique across
                // appends.
                List<DataTuple> fileData = ReadFile(config, oldConfigs.Count + i, xml, extrema, progress, token);
                doneBytes += fileBytes;
                // ReadFile has set DataElementCount to every record read, so records dropped by
                // thinning or cropping still count here.
                microvectors += config.DataElementCount;
                config.TimeToOpen = (int)watch.ElapsedMilliseconds;
                // An empty file range is only a warning; the other files still load.
                if (fileData.Count == 0)
                {
                    messages.Add(new ErrorOccuredEventArgs(config.ShortFileName + ": no data in the selected range", Level.Warning));
                }
                data.AddRange(fileData);
                if (config.CreateReport)
                {
                    // The report goes next to the data file as "<name>_report.txt".
                    config.ReportFilename = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(config.FileName)),
                        Path.GetFileNameWithoutExtension(config.FileName) + "_report.txt");
                    using (var writer = new StreamWriter(config.ReportFilename))
                    {
                        config.Report(writer);
                    }
                }
                if (!string.IsNullOrEmpty(LogFileName))
                {
                    // One tab-separated line per file: time, path, records read, samples kept,
                    // milliseconds, warnings.
                    File.AppendAllText(LogFileName, DateTime.Now.ToString("s") + "\t" + config.FileName + "\t" + config.DataElementCount
                        + " records\t" + fileData.Count + " samples\t" + config.TimeToOpen + " ms\t" + string.Join("; ", config.WarningList) + Environment.NewLine);
                }
            }
            if (data.Count == 0)
            {
                // Covers old and new samples together.
                Fail("No data in the selected range");
            }

            XmlParameter parameter = null;
            // The first config whose XML loads supplies the parameter. Messages is null, so this
            // pass adds no duplicate warnings. When none loads, the last config's unloaded
            // parameter is returned, which is never null.
            foreach (var config in allConfigs)
            {
                parameter = ReadXmlParameter(config, heads, null);
                if (parameter.XmlLoaded)
                {
                    break;
                }
            }
            return new DataChangedEventArgs
            {
                Filename = string.Join(", ", allConfigs.Select(c => c.ShortFileName)),
                Microvectors = microvectors,
                Extrema = extrema,
                Data = data,
                NumberOfScanheads = heads,
                XmlParameter = parameter
            };
        }

        /// <summary>
        /// Reads one file: thins at read time when every Nth line is wanted without accurate
        /// limits, derives the dynamics, applies the laser timing, crops by time and job
        /// function, adds the samples to the extrema and finally reduces them.
        /// </summary>
        private List<DataTuple> ReadFile(ConfigInfoStruct config, int fileIndex, XmlParameter xml, Extrema extrema,
            Action<long> progress, CancellationToken token)
        {
            // A reduction tolerance overrides thinning; a stored EveryNthLine of 0 or less counts
            // as 1.
            int nth = config.DataReductionTolerance > 0 ? 1 : Math.Max(config.EveryNthLine, 1);
            // With accurate limits every record is read, so derivatives and extrema see the full
            // data; thinning then happens at the end.
            bool thinAtRead = nth > 1 && !config.AccurateLimits;
            // 1 or 2 when that active channel's name is "SpotDistance"; 0 when neither is.
            int spotDistanceChannel = xml.LaserControlParameter1 == "SpotDistance" ? 1 : xml.LaserControlParameter2 == "SpotDistance" ? 2 : 0;
            var data = new List<DataTuple>();
            long count = 0;
            // Called before each file's records are read, so no laser state from an earlier file
            // is used.
            RawDataTuple.ResetLaserState();
            using (var stream = File.OpenRead(config.FileName))
            {
                // Parsed into a throwaway config only to move the stream to the first record; the
                // previewed config and its user settings stay as they are.
                ReadHeader(stream, new ConfigInfoStruct(config.FileName));
                // Cancellation and progress are checked about every 1% of the file. Example: 10 MB
                // gives every 100 KB. For text, the StreamReader reads ahead, so the position
                // moves in buffer-sized jumps.
                long step = Math.Max(stream.Length / 100, 1);
                long nextReport = 0;
                foreach (RawDataTuple raw in ReadRecords(stream, config))
                {
                    if (stream.Position >= nextReport)
                    {
                        if (FileReadCancel)
                        {
                            _cts.Cancel();
                        }
                        // The first check happens on the first record, since nextReport starts at
                        // 0.
                        token.ThrowIfCancellationRequested();
                        progress(stream.Position);
                        nextReport = stream.Position + step;
                    }
                    DataTuple sample = raw.ToDataTuple(config.ZAxis, config.ScanheadCount);
                    if (sample.Scanner.Count == 0)
                    {
                        // A stage-only file has no scan head; head 1 at zero lets the stage be plotted.
                        sample.Scanner.Add(new AxesData());
                    }
                    // Record 0 is always kept, so the else branch always has a kept sample to add
                    // to.
                    if (!thinAtRead || count % nth == 0)
                    {
                        // Index and time come from the record count, skipped records included.
                        // Example: nth 3 keeps records 0, 3 and 6 at 0, 30 and 60 µs.
                        sample.Index = (ulong)count;
                        sample.Time = count * CyclePeriod;
                        sample.FileIndex = fileIndex;
                        if (spotDistanceChannel != 0)
                        {
                            // Scaled by 1000, the same scale ReadXmlParameter uses for the
                            // configured spot distance.
                            sample.SpotDistance = 1000.0 * (spotDistanceChannel == 1 ? sample.LaserData.LaserCntlParam1 : sample.LaserData.LaserCntlParam2);
                        }
                        data.Add(sample);
                    }
                    else
                    {
                        // A skipped record's laser delays go to the sample kept before it, counted from that sample's time.
                        data[data.Count - 1].LaserData.LaserOnDelays.AddRange(sample.LaserData.LaserOnDelays.Select(d => d + count % nth * CyclePeriod));
                        data[data.Count - 1].LaserData.LaserOffDelays.AddRange(sample.LaserData.LaserOffDelays.Select(d => d + count % nth * CyclePeriod));
                    }
                    count++;
                }
                // Reports 100% for the file even when the last check fell short of the end.
                progress(stream.Length);
            }
            // Replaces the previewed count with the records actually read.
            config.DataElementCount = count;

            // After thinning at read time, the differences span the wider time steps between kept
            // samples.
            Derive(data);
            // Without any of these options, the laser state stays as it was read.
            if (config.AccuratePositions || config.ShowLaserSwitch || config.ShowPreTrigger)
            {
                data = ApplyLaserTiming(data, config);
            }

            // n * CyclePeriod may lie a rounding above a typed end time of n x 10 us.
            data = data.Where(d => d.Time >= config.DataTimeStart && d.Time <= config.DataTimeEnd + 1e-6 * CyclePeriod
                && d.JobFunction >= config.JobFunctionStart && d.JobFunction <= config.JobFunctionEnd).ToList();
            // A range set inside the file's full time or job function range marks the file as
            // partly loaded.
            config.CroppedStart = config.DataTimeStart > config.DataTimeMin || config.JobFunctionStart > config.JobFunctionMin;
            config.CroppedEnd = config.DataTimeEnd < config.DataTimeMax || config.JobFunctionEnd < config.JobFunctionMax;
            config.PartialLoad = config.CroppedStart || config.CroppedEnd;
            // Extrema are taken after cropping but before reduction, so reduction does not shrink
            // the plotted limits.
            foreach (var sample in data)
            {
                extrema.Add(sample);
            }

            if (config.DataReductionTolerance > 0)
            {
                return DouglasPeucker(data, config.DataReductionTolerance);
            }
            // Late thinning counts list positions, which include any samples inserted by
            // ApplyLaserTiming.
            if (nth > 1 && !thinAtRead)
            {
                return data.Where((d, i) => i % nth == 0).ToList();
            }
            return data;
        }

        /// <summary>
        /// Reads "# Key: value" lines up to the "# Data" line; other lines before it form the XML
        /// configuration. Returns the offset of the first record and leaves the stream there.
        /// </summary>
        private static long ReadHeader(Stream stream, ConfigInfoStruct config)
        {
            // Reads byte by byte, so the stream ends exactly after the "# Data" line; a
            // StreamReader would read ahead past it.
            var header = new StringBuilder();
            var xml = new StringBuilder();
            var found = new HashSet<string>();
            var bytes = new List<byte>();
            bool dataFound = false;
            int b = 0;
            // Stops after the "# Data" line or at end of stream (b is -1).
            while (!dataFound && b >= 0)
            {
                bytes.Clear();
                while ((b = stream.ReadByte()) >= 0 && b != '\n')
                {
                    bytes.Add((byte)b);
                }
                // Drops a byte order mark and the CR of CRLF endings.
                string line = Encoding.UTF8.GetString(bytes.ToArray()).TrimStart('\uFEFF').TrimEnd('\r');
                if (!line.StartsWith("#"))
                {
                    // Blank lines before the XML are skipped; once the XML has started, blank
                    // lines are kept.
                    if (line.Trim().Length > 0 || xml.Length > 0)
                    {
                        xml.AppendLine(line);
                    }
                    continue;
                }
                header.AppendLine(line);
                string content = line.Substring(1).Trim();
                int colon = content.IndexOf(':');
                // Only the exact content "Data" ends the header; "# Data: x" would go to
                // SetHeaderField as the key "Data" and give an unknown-field warning.
                if (content == DataMarker)
                {
                    dataFound = true;
                }
                else if (colon > 0)
                {
                    string key = content.Substring(0, colon).Trim();
                    // Keys are recorded even when their value is invalid, so the check below
                    // reports only keys that are absent.
                    found.Add(key);
                    if (!SetHeaderField(config, key, content.Substring(colon + 1).Trim()))
                    {
                        config.ErrorList.Add("Invalid value in header line: " + line);
                    }
                }
            }
            config.Header = header.ToString();
            // The four fields ReadRecords and WriteRecord depend on.
            foreach (string key in new[] { "Binary", "Mode", "ScanheadCount", "ZAxis" })
            {
                if (!found.Contains(key))
                {
                    config.ErrorList.Add("Header field " + key + " missing");
                }
            }
            if (!dataFound)
            {
                config.ErrorList.Add("No \"# Data\" line found");
            }
            if (xml.ToString().Trim().Length == 0)
            {
                config.WarningList.Add("No XML configuration in header");
            }
            else
            {
                config.XmlString = xml.ToString().Trim();
                try
                {
                    // Parsed only to warn early; XmlString is kept either way, and
                    // ReadXmlParameter deserializes it later.
                    XDocument.Parse(config.XmlString);
                }
                catch (System.Xml.XmlException e)
                {
                    config.WarningList.Add("XML configuration not readable: " + e.Message);
                }
            }
            // The offset just after the "# Data" line, or the end of the stream when it was not
            // found.
            return stream.Position;
        }

        /// <summary>
        /// Sets one header field; false when the value does not parse. Unknown keys give a
        /// warning.
        /// </summary>
        private static bool SetHeaderField(ConfigInfoStruct config, string key, string value)
        {
            bool flag;
            int count;
            double number;
            // Parsed once for all numeric keys. On failure TryParse gives 0, so the field becomes
            // 0 and false is returned.
            bool isNumber = double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            switch (key)
            {
                case "Version":
                    config.Version = value;
                    return true;
                case "Binary":
                    // bool.TryParse accepts "true" or "false" in any case; any other text leaves
                    // IsBinary false and returns false.
                    config.IsBinary = bool.TryParse(value, out flag) && flag;
                    return bool.TryParse(value, out flag);
                case "Subcycles":
                    config.HasSubcycles = bool.TryParse(value, out flag) && flag;
                    return bool.TryParse(value, out flag);
                case "Mode":
                    ConfigInfoStruct.OperationModeType mode;
                    // Enum.TryParse also accepts undefined numbers such as "7"; IsDefined rejects
                    // them.
                    if (!Enum.TryParse(value, out mode) || !Enum.IsDefined(typeof(ConfigInfoStruct.OperationModeType), mode))
                        return false;
                    config.Mode = mode;
                    config.HasStage = mode != ConfigInfoStruct.OperationModeType.ScannerOnly;
                    return true;
                case "ZAxis":
                    ZAxisType zAxis;
                    if (!Enum.TryParse(value, out zAxis) || !Enum.IsDefined(typeof(ZAxisType), zAxis))
                        return false;
                    config.ZAxis = zAxis;
                    return true;
                case "ScanheadCount":
                    // NumberStyles.None accepts digits only, so "-1", "+2" or padded text are
                    // rejected and the count becomes 0.
                    config.ScanheadCount = int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out count) ? count : 0;
                    return int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out count);
                case "ScannerDelay": config.ScannerDelay = number; return isNumber;
                case "StageDelay": config.StageDelay = number; return isNumber;
                case "StageDelayOffset": config.StageDelayOffset = number; return isNumber;
                case "StageDelayTotal": config.StageDelayTotal = number; return isNumber;
                case "MarkSpeed": config.MarkSpeed = number; return isNumber;
                case "JumpSpeed": config.JumpSpeed = number; return isNumber;
                case "PreTrigger": config.PreTrigger = number; return isNumber;
                case "SwitchOffset": config.SwitchOffset = number; return isNumber;
                case "FilterBandwidth": config.FilterBandwidth = number; return isNumber;
                default:
                    // Unknown keys are accepted with a warning, so they never make the config
                    // invalid.
                    config.WarningList.Add("Unknown header field " + key);
                    return true;
            }
        }

        /// <summary>
        /// Yields the records from the stream's position. A text line holds the binary record's
        /// values in its order, separated by white space; it is turned into those bytes and read
        /// by FromBinary, so both forms follow the same rules.
        /// </summary>
        private static IEnumerable<RawDataTuple> ReadRecords(Stream stream, ConfigInfoStruct config)
        {
            // Numbers records from 0 in file order for both binary and text.
            ulong index = 0;
            if (config.IsBinary)
            {
                // leaveOpen keeps the caller's stream usable after this reader.
                var reader = new BinaryReader(stream, Encoding.UTF8, true);
                RawDataTuple? raw;
                while ((raw = RawDataTuple.FromBinary(reader, index++, config.ZAxis, config.HasStage, config.ScanheadCount, config.PreSCS)) != null)
                {
                    yield return raw.Value;
                }
                yield break;
            }
            // No encoding detection, a 64 KB buffer, and leaveOpen so the caller's using block
            // owns the stream.
            var text = new StreamReader(stream, Encoding.UTF8, false, 65536, true);
            // One buffer is reused for every line: each line is written into it as bytes and then
            // parsed by FromBinary.
            var buffer = new MemoryStream();
            var writer = new BinaryWriter(buffer);
            var bufferReader = new BinaryReader(buffer);
            string line;
            long lineNumber = 0;
            while ((line = text.ReadLine()) != null)
            {
                lineNumber++;
                // A null separator splits on any white space; blank lines are skipped below.
                string[] fields = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length == 0)
                {
                    continue;
                }
                // Clears the previous line's bytes before writing the next.
                buffer.SetLength(0);
                RawDataTuple? raw = null;
                try
                {
                    if (WriteRecord(writer, fields, config))
                    {
                        writer.Flush();
                        buffer.Position = 0;
                        raw = RawDataTuple.FromBinary(bufferReader, index++, config.ZAxis, config.HasStage, config.ScanheadCount, config.PreSCS);
                    }
                }
                catch (Exception e) when (e is FormatException || e is OverflowException || e is IndexOutOfRangeException)
                {
                }
                // Null also when the field count does not match (WriteRecord false) or when
                // FromBinary gives no record.
                if (raw == null)
                {
                    // lineNumber counts blank lines too, so it is the line's number after the
                    // header. Thrown lazily, this reaches PreviewFile's catch or, from ReadFile,
                    // the caller of OpenFiles.
                    throw new InvalidDataException("Invalid data in line " + lineNumber + " after the header of " + config.ShortFileName);
                }
                yield return raw.Value;
            }
        }

        /// <summary>
        /// Writes the fields as a binary record; false when the number of fields does not fit.
        /// </summary>
        private static bool WriteRecord(BinaryWriter writer, string[] fields, ConfigInfoStruct config)
        {
            // f is shared with the lambda and moves forward with each read; too few fields raise
            // IndexOutOfRangeException, which ReadRecords catches.
            int f = 0;
            Func<double> next = () => double.Parse(fields[f++], NumberStyles.Float, CultureInfo.InvariantCulture);
            // Layout: per head X and Y (plus Z for a scanner z axis), then stage X and Y (plus Z
            // for a stage z axis), then two values or two counted lists, two doubles and a ulong.
            // Example: one head, no stage, no z, not PreSCS: "x y 1 0.5 0 a b n" is 8 fields.
            for (int i = 0; i < config.ScanheadCount; i++)
            {
                writer.Write(next());
                writer.Write(next());
                if (config.ZAxis == ZAxisType.Scanner)
                    writer.Write(next());
            }
            if (config.HasStage)
            {
                writer.Write(next());
                writer.Write(next());
                if (config.ZAxis == ZAxisType.Stage)
                    writer.Write(next());
            }
            if (config.PreSCS)
            {
                writer.Write(next());
                writer.Write(next());
            }
            else
            {
                for (int list = 0; list < 2; list++)
                {
                    // Each list starts with its length, written as an int, then that many doubles.
                    int count = int.Parse(fields[f++], NumberStyles.Integer, CultureInfo.InvariantCulture);
                    writer.Write(count);
                    for (int i = 0; i < count; i++)
                        writer.Write(next());
                }
            }
            writer.Write(next());
            writer.Write(next());
            writer.Write(ulong.Parse(fields[f++], NumberStyles.None, CultureInfo.InvariantCulture));
            // Leftover fields also make the line invalid.
            return f == fields.Length;
        }

        /// <summary>
        /// Every axis of every head and the stage, as accessors.
        /// </summary>
        private static IEnumerable<Func<DataTuple, AxisData>> Axes(int heads)
        {
            // Order: for each of the three axes, the stage and then every head, 3 × (heads + 1)
            // accessors; with 2 heads, 9.
            for (int axis = 0; axis < 3; axis++)
            {
                // Copies into locals so each lambda keeps its own axis and head, not the loop's
                // final values.
                int a = axis;
                yield return d => d.Stage[a];
                for (int head = 0; head < heads; head++)
                {
                    int h = head;
                    yield return d => d.Scanner[h][a];
                }
            }
        }

        /// <summary>
        /// Velocity (m/s from mm), acceleration and jerk by backward differences over the sample
        /// times; the first sample takes the second's value, so a steady motion shows no spike.
        /// </summary>
        private static void Derive(List<DataTuple> data)
        {
            // With fewer than two samples there is no difference to take, and nothing is derived.
            if (data.Count < 2)
            {
                return;
            }
            var levels = Dynamics;
            // The head count comes from the first sample; all samples of one file share it.
            foreach (var axis in Axes(data[0].Scanner.Count))
            {
                for (int level = 1; level < levels.Length; level++)
                {
                    // Positions are in mm, so the velocity is scaled to m/s; the higher levels
                    // difference values already in SI units.
                    double scale = level == 1 ? 0.001 : 1.0;
                    for (int i = 1; i < data.Count; i++)
                    {
                        double dt = data[i].Time - data[i - 1].Time;
                        // Example: 0 and 0.01 mm, 10 µs apart: 0.01 × 0.001 / 1e-5 = 1 m/s.
                        double value = (axis(data[i]).Get(levels[level - 1]) - axis(data[i - 1]).Get(levels[level - 1])) * scale / dt;
                        // A time step of 0 or less repeats the previous sample's derivative
                        // instead of dividing by it.
                        axis(data[i]).Set(levels[level], dt > 0 ? value : axis(data[i - 1]).Get(levels[level]));
                    }
                    axis(data[0]).Set(levels[level], axis(data[1]).Get(levels[level]));
                }
            }
        }

        /// <summary>
        /// Re-derives the laser state from the switch times: each delay counts from its sample's
        /// time, on delays shifted by the switch offset minus the pre-trigger and off delays by
        /// the switch offset, as far as these are shown. A sample is on when the last switch at
        /// or before its time was on. With accurate positions a sample is inserted at each switch
        /// between two samples, interpolated between them.
        /// </summary>
        private static List<DataTuple> ApplyLaserTiming(List<DataTuple> data, ConfigInfoStruct config)
        {
            double offShift = config.ShowLaserSwitch ? config.SwitchOffset : 0;
            // Example: SwitchOffset 5 µs and PreTrigger 2 µs, both shown: off switches move by 5
            // µs and on switches by 3 µs.
            double onShift = offShift - (config.ShowPreTrigger ? config.PreTrigger : 0);
            var switches = new List<Tuple<double, bool>>();
            foreach (var sample in data)
            {
                switches.AddRange(sample.LaserData.LaserOnDelays.Select(d => Tuple.Create(sample.Time + d + onShift, true)));
                switches.AddRange(sample.LaserData.LaserOffDelays.Select(d => Tuple.Create(sample.Time + d + offShift, false)));
            }
            // OrderBy is stable, so switches at equal times keep their order, with a sample's on
            // delays before its off delays.
            switches = switches.OrderBy(s => s.Item1).ToList();
            var result = new List<DataTuple>(data.Count + switches.Count);
            // The laser counts as off until the first switch.
            bool state = false;
            int next = 0;
            for (int i = 0; i < data.Count; i++)
            {
                // Every switch at or before this sample's time is applied, and the last one
                // decides.
                while (next < switches.Count && switches[next].Item1 <= data[i].Time)
                {
                    state = switches[next++].Item2;
                }
                data[i].LaserData.LaserToggle = state;
                result.Add(data[i]);
                int subIndex = 0;
                // Only switches strictly before the next sample get an inserted sample; switches
                // after the last sample are never inserted.
                while (config.AccuratePositions && i + 1 < data.Count && next < switches.Count && switches[next].Item1 < data[i + 1].Time)
                {
                    state = switches[next].Item2;
                    // subIndex numbers the inserted samples from 1 within each gap.
                    result.Add(Interpolate(data[i], data[i + 1], switches[next++].Item1, ++subIndex, state));
                }
            }
            return result;
        }

        private static DataTuple Interpolate(DataTuple a, DataTuple b, double time, int subIndex, bool laserOn)
        {
            // The switch lies after a's time and before b's, so f is between 0 and 1. Example: a
            // at 0, b at 10 µs, switch at 4 µs gives f 0.4.
            double f = (time - a.Time) / (b.Time - a.Time);
            var sample = new DataTuple(ZAxisType.None, a.Scanner.Count);
            foreach (var axis in Axes(a.Scanner.Count))
            {
                foreach (DataDynamicsType dynamics in Dynamics)
                {
                    // Positions and derivatives are all interpolated linearly at the same
                    // fraction.
                    axis(sample).Set(dynamics, axis(a).Get(dynamics) + f * (axis(b).Get(dynamics) - axis(a).Get(dynamics)));
                }
            }
            sample.LaserData.LaserToggle = laserOn;
            sample.LaserData.LaserCntlParam1 = a.LaserData.LaserCntlParam1;
            sample.LaserData.LaserCntlParam2 = a.LaserData.LaserCntlParam2;
            sample.JobFunction = a.JobFunction;
            // Keeps the preceding record's index; SubIndex and Fake tell the inserted sample
            // apart.
            sample.Index = a.Index;
            sample.SubIndex = subIndex;
            sample.Fake = true;
            sample.FileIndex = a.FileIndex;
            sample.Time = time;
            sample.SpotDistance = a.SpotDistance;
            return sample;
        }

        /// <summary>
        /// Keeps the samples needed to stay within the tolerance (mm) of every position axis at
        /// once. Each run of equal laser state is reduced on its own, so its first and last
        /// samples stay and the jumps keep their ends.
        /// </summary>
        private static List<DataTuple> DouglasPeucker(List<DataTuple> data, double tolerance)
        {
            // Each point has the positions of all axes from Axes, so the tolerance applies to
            // their combined distance.
            var axes = Axes(data.Count > 0 ? data[0].Scanner.Count : 0).ToList();
            var points = data.Select(d => axes.Select(axis => axis(d).Position).ToArray()).ToList();
            var keep = new bool[data.Count];
            // Runs of equal laser state. Example: states off off on on on give runs [0,1] and
            // [2,4], reduced separately.
            int start = 0;
            for (int i = 1; i <= data.Count; i++)
            {
                // i equal to data.Count closes the last run.
                if (i < data.Count && data[i].LaserData.LaserToggle == data[start].LaserData.LaserToggle)
                {
                    continue;
                }
                // Both ends of every run are kept.
                keep[start] = keep[i - 1] = true;
                // An explicit stack instead of recursion, so long runs cannot exhaust the call
                // stack.
                var ranges = new Stack<Tuple<int, int>>();
                ranges.Push(Tuple.Create(start, i - 1));
                while (ranges.Count > 0)
                {
                    var range = ranges.Pop();
                    int farthest = -1;
                    // Starting at the tolerance means only points farther than it split a range.
                    double maxDistance = tolerance;
                    for (int k = range.Item1 + 1; k < range.Item2; k++)
                    {
                        double distance = Distance(points[k], points[range.Item1], points[range.Item2]);
                        if (distance > maxDistance)
                        {
                            maxDistance = distance;
                            farthest = k;
                        }
                    }
                    if (farthest >= 0)
                    {
                        keep[farthest] = true;
                        ranges.Push(Tuple.Create(range.Item1, farthest));
                        ranges.Push(Tuple.Create(farthest, range.Item2));
                    }
                }
                start = i;
            }
            // An empty list gives an empty result.
            return data.Where((d, i) => keep[i]).ToList();
        }

        /// <summary>
        /// Distance of p from the segment a-b.
        /// </summary>
        private static double Distance(double[] p, double[] a, double[] b)
        {
            double dot = 0, length = 0;
            for (int i = 0; i < p.Length; i++)
            {
                dot += (p[i] - a[i]) * (b[i] - a[i]);
                length += (b[i] - a[i]) * (b[i] - a[i]);
            }
            // The projection is clamped to the segment; when a equals b, the distance is to a.
            double t = length > 0 ? Math.Max(0, Math.Min(1, dot / length)) : 0;
            double sum = 0;
            for (int i = 0; i < p.Length; i++)
            {
                double d = p[i] - a[i] - t * (b[i] - a[i]);
                sum += d * d;
            }
            // Example: p (1,1), a (0,0), b (2,0): t 0.5, distance 1.
            return Math.Sqrt(sum);
        }

        /// <summary>
        /// Reads the configuration embedded in the header through the configuration model. A
        /// configuration that cannot be read gives a warning (when messages is given) and an
        /// XmlParameter with XmlLoaded false.
        /// </summary>
        private static XmlParameter ReadXmlParameter(ConfigInfoStruct config, int heads, List<ErrorOccuredEventArgs> messages)
        {
            // Scanner limits are zero arrays, one entry per head; nothing in this method sets
            // them, so they stay zero.
            var parameter = new XmlParameter
            {
                XAxisScannerMin = new double[heads],
                XAxisScannerMax = new double[heads],
                YAxisScannerMin = new double[heads],
                YAxisScannerMax = new double[heads],
            };
            if (string.IsNullOrWhiteSpace(config.XmlString))
            {
                // Returned without setting XmlLoaded or the laser channel names.
                return parameter;
            }
            Configuration configuration;
            try
            {
                configuration = Serializer.Deserialize(config.XmlString);
            }
            catch (InvalidOperationException e)
            {
                // Messages is null in Load's final pass, so the warning is given once per load.
                // Other exception types are not caught here.
                messages?.Add(new ErrorOccuredEventArgs(config.ShortFileName + ": XML configuration not readable: " + e.Message, Level.Warning));
                return parameter;
            }
            parameter.XmlLoaded = true;
            parameter.XmlFileName = config.ShortFileName;

            var laser = configuration.LaserConfig?.AutomaticLaserControl;
            var channels = laser?.ActiveChannel ?? new ChannelType[0];
            // ReadFile compares these names with "SpotDistance"; the fallback labels never match.
            parameter.LaserControlParameter1 = channels.Length > 0 ? channels[0].ToString() : "Active channel 1";
            parameter.LaserControlParameter2 = channels.Length > 1 ? channels[1].ToString() : "Active channel 2";
            // Held in mm by the configuration, shown in µm.
            parameter.SpotDistance = (laser?.SpotDistance?.DefaultOutput ?? 0) * 1000.0;

            // Only the first scan device's first correction file is used.
            var correctionFile = configuration.ScanDeviceConfig?.ScanDevice?.FirstOrDefault()?.CorrectionFileList?.CorrectionFilePath?.FirstOrDefault();
            parameter.CorrectionFileLoaded = !string.IsNullOrEmpty(correctionFile?.Value);
            parameter.CorrectionFileName = correctionFile?.Value;
            // A factor of 0 counts as not set.
            parameter.CalibrationFactorSet = correctionFile != null && correctionFile.CalibrationFactor != 0;
            parameter.CalibrationFactor = correctionFile?.CalibrationFactor.ToString();

            // The configuration holds scan head limits in rad/s and has no scan field, which the
            // viewer's mm-based checks cannot use: they stay unchecked until set by the user.
            parameter.MaxScannerVelocity = double.PositiveInfinity;
            parameter.MaxScannerAcceleration = double.PositiveInfinity;
            parameter.MaxScannerJerk = double.PositiveInfinity;

            // Stage limits are held in mm/s, mm/s² and mm/s³ and compared in m/s, m/s², m/s³.
            var stage = configuration.StageConfig?.StageList?.Stage?.FirstOrDefault();
            var limits = stage?.StageDynamicLimits;
            // Example: 500 mm/s gives 0.5 m/s; missing limits give infinity, so nothing is
            // flagged.
            parameter.MaxStageVelocity = limits?.Velocity != null ? limits.Velocity.Value / 1000.0 : double.PositiveInfinity;
            parameter.MaxStageAcceleration = limits?.Acceleration != null ? limits.Acceleration.Value / 1000.0 : double.PositiveInfinity;
            parameter.MaxStageJerk = limits?.Jerk != null ? limits.Jerk.Value / 1000.0 : double.PositiveInfinity;
            var area = stage?.WorkArea;
            // A missing work area direction gives infinite bounds on that axis.
            parameter.XAxisStageMin = area?.XDirection != null ? area.XDirection.Min : double.NegativeInfinity;
            parameter.XAxisStageMax = area?.XDirection != null ? area.XDirection.Max : double.PositiveInfinity;
            parameter.YAxisStageMin = area?.YDirection != null ? area.YDirection.Min : double.NegativeInfinity;
            parameter.YAxisStageMax = area?.YDirection != null ? area.YDirection.Max : double.PositiveInfinity;
            return parameter;
        }
    }
}
