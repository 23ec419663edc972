/*
 * Builds small trajectory files whose motion is known exactly, loads them through
 * TrajectoryViewerModel and checks the results against hand-worked values. The checks cover
 * samples, dynamics, extrema, header errors, cropping, data reduction and laser state. Write
 * produces a text or binary file, and Load previews and opens it, then returns the data from the
 * latest DataChanged event. Settings such as reduction mode or laser options stay on the one model
 * instance between Load calls in a test, so tests set them back where a later load needs the
 * default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Solsalix.SyncAxisConfig.Model;
using Solsalix.SyncAxisConfig.Model.Entities;
using TrajectoryViewer.Model;
using Xunit;

namespace TrajectoryViewer.Tests
{
    /// <summary>
    /// Loads trajectory files written in the README's format. One class, so the tests run one
    /// after the other (the laser state of RawDataTuple is static).
    /// </summary>
    public class TrajectoryViewerModelTests : IDisposable
    {
        /// <summary>
        /// The assertions imply a 10 µs cycle: a move of 0.1 mm per cycle reads as 10 m/s, and
        /// cropping from 30 µs to 70 µs keeps samples 3 to 7.
        /// </summary>
        private const double T = TrajectoryViewerModel.CyclePeriod;
        /// <summary>
        /// xUnit creates a new instance for every test, so each test writes into its own directory.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "tv-tests-" + Guid.NewGuid().ToString("N"));
        private readonly TrajectoryViewerModel _model = new TrajectoryViewerModel();
        /// <summary>
        /// Holds the arguments of the last DataChanged event and stays null if no load completes,
        /// which the cancel test checks.
        /// </summary>
        private DataChangedEventArgs _changed;

        public TrajectoryViewerModelTests()
        {
            Directory.CreateDirectory(_dir);
            _model.DataChanged += (s, e) => _changed = e;
        }

        public void Dispose()
        {
            // Recursive, because reports and logs are written next to the data files.
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Configuration of the editor's format: spot distance 0.05 mm on the first active
        /// channel, a correction file and stage limits.
        /// </summary>
        private static string Xml()
        {
            var configuration = ConfigurationFactory.NewConfigruation();
            configuration.LaserConfig.AutomaticLaserControl = new LaserConfigTypeAutomaticLaserControl
            {
                ActiveChannel = new[] { ChannelType.SpotDistance, ChannelType.PulseLength },
                SpotDistance = new ChannelConfigurationDistanceType { DefaultOutput = 0.05 }
            };
            configuration.ScanDeviceConfig.ScanDevice[0].CorrectionFileList.CorrectionFilePath =
                new[] { new CorrectionFilePathType { Value = "head.ct5", CalibrationFactor = 2 } };
            // These bounds come back as XAxisStageMax 10 and YAxisStageMin -5 in the loaded
            // XmlParameter.
            configuration.StageConfig.StageList.Stage[0].WorkArea = new RectangleType
            {
                XDirection = new RangeType { Min = -10, Max = 10 },
                YDirection = new RangeType { Min = -5, Max = 5 }
            };
            return Serializer.SerializeToString(configuration, false);
        }

        /// <summary>
        /// n samples of two heads (or `heads`) and a stage moving steadily: head 0 by (0.1, 0.05) mm, head 1
        /// by (0.2, 0.1) mm and the stage by 0.01 mm in x per cycle; a stage Z accelerates
        /// (3 + 0.001 i² mm). The laser switches on in sample 2 and off in sample 6, 3 µs into
        /// the cycle; the job function is i / 4.
        /// </summary>
        private string Write(string name, ZAxisType zAxis, bool binary, int n = 10, string header = null, bool xml = true, int heads = 2)
        {
            var text = new StringBuilder();
            // A supplied header replaces all of these lines, SwitchOffset and PreTrigger included.
            // The default always says ScanheadCount 2, so a caller passing heads: 0 must also pass
            // a header that matches.
            text.Append(header ?? "# Version: 1.8\n# Binary: " + binary + "\n# Mode: ScannerAndStage\n# ScanheadCount: 2\n# ZAxis: " + zAxis
                + "\n# SwitchOffset: 0.00002\n# PreTrigger: 0.00001\n");
            if (xml)
            {
                // Without this block the file still loads, but the preview reports a "No XML"
                // warning.
                text.Append(Xml()).Append('\n');
            }
            text.Append("# Data\n");
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // BinaryWriter.Write(byte[]) writes the raw bytes with no length prefix, so binary
            // samples start straight after the "# Data" line.
            writer.Write(Encoding.UTF8.GetBytes(text.ToString()));
            for (int i = 0; i < n; i++)
            {
                var values = new List<object>();
                for (int head = 1; head <= heads; head++)
                {
                    // Column order per sample: X and Y for each head, plus Z when the Z axis is on
                    // the scanner, then stage X and Y, stage Z if present, the two laser events,
                    // two control parameters and the job function. For head 2 at i = 3 this gives
                    // X 0.6 and Z 2.0, the values checked for Scanner[1].
                    values.Add(0.1 * head * i);
                    values.Add(0.05 * head * i);
                    if (zAxis == ZAxisType.Scanner) values.Add(1.0 * head);
                }
                values.Add(0.01 * i);
                values.Add(0.0);
                if (zAxis == ZAxisType.Stage) values.Add(3.0 + 0.001 * i * i);
                // Each laser event is an int flag, with a double delay only when the flag is 1. So
                // in binary, records differ in length: samples 2 and 6 are each 8 bytes longer.
                values.AddRange(i == 2 ? new object[] { 1, 3e-6 } : new object[] { 0 });
                values.AddRange(i == 6 ? new object[] { 1, 3e-6 } : new object[] { 0 });
                // Read back as LaserCntlParam1 and LaserCntlParam2. Since the first active channel
                // is SpotDistance, sample 3's value of 3 shows up as SpotDistance 3000, the same
                // factor of 1000 that turns the configured 0.05 into 50.
                values.Add((double)i);
                values.Add(0.5);
                // Integer division: samples 0 to 3 get 0, samples 4 to 7 get 1, samples 8 and 9
                // get 2.
                values.Add((ulong)(i / 4));
                if (!binary)
                {
                    // Invariant culture keeps the decimal point a dot whatever the machine locale
                    // is.
                    writer.Write(Encoding.UTF8.GetBytes(string.Join("\t", values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture))) + "\n"));
                    continue;
                }
                foreach (object v in values)
                {
                    // The runtime type sets the field width: 8 bytes for double and ulong, 4 for
                    // int.
                    if (v is double) writer.Write((double)v);
                    else if (v is int) writer.Write((int)v);
                    else writer.Write((ulong)v);
                }
            }
            string path = Path.Combine(_dir, name);
            File.WriteAllBytes(path, stream.ToArray());
            return path;
        }

        /// <summary>
        /// Fails the test with the preview's error text if the file is not valid. The edit callback
        /// can set crop or report options on the ConfigInfoStruct before it is opened.
        /// </summary>
        private async Task<List<DataTuple>> Load(string path, bool append = false, Action<ConfigInfoStruct> edit = null)
        {
            var config = _model.PreviewFile(path);
            Assert.True(config.IsValid, config.Error);
            edit?.Invoke(config);
            await _model.OpenFiles(new[] { config }, append);
            // Relies on OpenFiles raising DataChanged; after a failed load this would return data
            // from an earlier load, or throw if none has finished.
            return _changed.Data;
        }

        [Fact]
        public async Task TextFile_TwoHeadsScannerZAndStage_LoadsSamplesXmlReportAndLog()
        {
            string path = Write("text.txt", ZAxisType.Scanner, false);
            _model.LogFileName = Path.Combine(_dir, "log.txt");

            var data = await Load(path, false, c => c.CreateReport = true);

            Assert.Equal(10, data.Count);
            Assert.Equal(2, _changed.NumberOfScanheads);
            Assert.Equal(ZAxisType.Scanner, _model.ZAxis);
            Assert.True(_model.DataLoaded);
            DataTuple sample = data[3];
            Assert.Equal(3 * T, sample.Time, 12);
            Assert.Equal(0.6, sample.Scanner[1].X.Position, 9);
            Assert.Equal(2.0, sample.Scanner[1].Z.Position);
            Assert.Equal(0.03, sample.Stage.X.Position, 9);
            Assert.Equal(3.0, sample.LaserData.LaserCntlParam1);
            Assert.Equal(0.5, sample.LaserData.LaserCntlParam2);
            Assert.Equal(3000.0, sample.SpotDistance, 6);
            // Sample 4 is the first whose job function, 4 / 4, reaches 1.
            Assert.Equal(1UL, data[4].JobFunction);

            XmlParameter xml = _changed.XmlParameter;
            Assert.True(xml.XmlLoaded);
            Assert.Equal("SpotDistance", xml.LaserControlParameter1);
            Assert.Equal("PulseLength", xml.LaserControlParameter2);
            Assert.Equal(50.0, xml.SpotDistance, 9);
            Assert.Equal("head.ct5", xml.CorrectionFileName);
            Assert.True(xml.CorrectionFileLoaded);
            Assert.Equal(10.0, xml.XAxisStageMax);
            Assert.Equal(-5.0, xml.YAxisStageMin);
            // The work-area assertions above follow from Xml; this value is only compared, not
            // derived here.
            Assert.Equal(0.1, xml.MaxStageVelocity, 9);
            Assert.Equal("text.txt", _model.DisplayFilename);

            // The report is named after the data file with "_report.txt" and written in the same
            // directory.
            Assert.Contains("FileName text.txt", File.ReadAllText(Path.Combine(_dir, "text_report.txt")));
            Assert.Contains("text.txt", File.ReadAllText(_model.LogFileName));
        }

        [Fact]
        public async Task BinaryFile_TwoHeadsStageZ_LoadsSameValues()
        {
            var data = await Load(Write("binary.dat", ZAxisType.Stage, true));

            Assert.Equal(10, data.Count);
            Assert.Equal(ZAxisType.Stage, _model.ZAxis);
            Assert.Equal(0.6, data[3].Scanner[1].X.Position, 9);
            // Stage Z at i = 3 is 3 + 0.001 · 9 = 3.009.
            Assert.Equal(3.009, data[3].Stage.Z.Position, 9);
            Assert.Equal(9UL, data[9].Index);
            Assert.Equal(2UL, data[9].JobFunction);
            Assert.Equal(10, _model.ConfigInfoList[0].DataElementCount);
        }

        [Fact]
        public async Task Append_SecondFile_KeepsFirstAndMarksFileIndex()
        {
            await Load(Write("a.txt", ZAxisType.Scanner, false));
            var data = await Load(Write("b.dat", ZAxisType.Scanner, true, 5), true);

            Assert.Equal(15, data.Count);
            Assert.Equal(2, _model.ConfigInfoList.Count);
            Assert.Equal(0, data[9].FileIndex);
            Assert.Equal(1, data[10].FileIndex);
            // Time restarts at zero for the appended file rather than continuing from the first
            // one.
            Assert.Equal(0.0, data[10].Time);
            Assert.Equal("a.txt, b.dat", _model.DataFilenamesLoaded);
        }

        [Fact]
        public async Task StageOnlyFile_NoScanhead_PlotsStageAsHeadOne()
        {
            // With no heads, each row holds only stage, laser, parameter and job columns. The
            // combined X at sample 2 is then just the stage's 0.02, while Scanner[0] stays at
            // zero.
            var data = await Load(Write("stage.txt", ZAxisType.None, false, 3, "# Binary: False\n# Mode: StageOnly\n# ScanheadCount: 0\n# ZAxis: None\n", heads: 0));

            Assert.Equal(0.02, data[2].QueryY(DataType.Combined, DataXYZType.X, DataDynamicsType.Position, 0, false), 9);
            Assert.Equal(0.0, data[2].Scanner[0].X.Position);
        }

        [Fact]
        public async Task Dynamics_OfKnownMotion_InMetresPerSecondAndCombined()
        {
            var data = await Load(Write("v.txt", ZAxisType.Stage, false));

            DataTuple sample = data[5];
            // Sample 0 reports the same 10 m/s as later samples, not zero.
            Assert.Equal(10.0, sample.Scanner[0].X.Velocity, 6);
            Assert.Equal(10.0, data[0].Scanner[0].X.Velocity, 6);
            // These numbers match differences to the previous sample. z5 − z4 = 0.009 mm per cycle
            // gives 0.9 m/s, and the constant second difference of 0.002 mm gives 20000 m/s².
            Assert.Equal(0.9, sample.Stage.Z.Velocity, 6);
            Assert.Equal(20000.0, sample.Stage.Z.Acceleration, 3);
            // At sample 2, acceleration jumps from 0 at sample 1 to 0.002 mm per cycle², giving
            // 2e-6 m / (1e-5 s)³ = 2e9 m/s³. From there on acceleration is constant, so the jerk
            // at sample 5 is zero.
            Assert.Equal(2e9, data[2].Stage.Z.Jerk, 1.0);
            Assert.Equal(0.0, sample.Stage.Z.Jerk, 1.0);
            // Combined velocity adds head and stage: 10 + 1 = 11 m/s. The head alone, with vx 10
            // and vy 5, gives √125.
            Assert.Equal(11.0, sample.QueryY(DataType.Combined, DataXYZType.X, DataDynamicsType.Velocity, 0, false), 6);
            Assert.Equal(Math.Sqrt(125), sample.QueryY(DataType.Scanner, DataXYZType.SqrtX2Y2, DataDynamicsType.Velocity, 0, false), 6);
            Assert.Equal(1.0, sample.QueryY(DataType.Stage, DataXYZType.X, DataDynamicsType.Velocity, 0, false), 6);
            // Positions stay in millimetres: head 0 at sample 5 is 0.1 · 5 = 0.5.
            Assert.Equal(0.5, sample.QueryX(DataType.Scanner, DataTimeOrXType.X, DataDynamicsType.Position, 0), 9);
            // Head index 2 does not exist in a two-head file, so the query yields NaN instead of
            // throwing.
            Assert.True(double.IsNaN(sample.QueryY(DataType.Scanner, DataXYZType.X, DataDynamicsType.Position, 2, false)));
        }

        [Fact]
        public async Task Extrema_PerHeadCombinedAndColorMap()
        {
            await Load(Write("e.txt", ZAxisType.Scanner, false));

            Extrema extrema = _changed.Extrema;
            // Head 2's X peaks at 0.2 · 9 = 1.8 mm in the last sample.
            Assert.Equal(1.8, extrema.Max.QueryY(DataType.Scanner, DataXYZType.X, DataDynamicsType.Position, 1, false), 9);
            Assert.Equal(0.0, extrema.Min.QueryY(DataType.Scanner, DataXYZType.X, DataDynamicsType.Position, 1, false), 9);
            Assert.Equal(0.09, extrema.Max.Stage.X.Position, 9);
            // Head 2 moves at 20 m/s in X plus the stage's 1 m/s; with 10 m/s in Y, the combined
            // norm is √(21² + 10²).
            Assert.Equal(21.0, extrema.MaxCombined[1].Query(DataXYZType.X, DataDynamicsType.Velocity), 6);
            Assert.Equal(Math.Sqrt(21 * 21 + 10 * 10), extrema.MaxColorMapValue[ColorMapChoices.NormVelocityCombined], 6);
            Assert.Equal(2.0, extrema.MaxColorMapValue[ColorMapChoices.JobFunction]);
            Assert.Equal(0.0, extrema.MinColorMapValue[ColorMapChoices.JobFunction]);
        }

        [Fact]
        public async Task Crop_ByTimeAndByJobFunction()
        {
            string path = Write("c.txt", ZAxisType.Scanner, false);

            // Both bounds are inclusive: 30 µs and 70 µs are exactly samples 3 and 7.
            var byTime = await Load(path, false, c => { c.DataTimeStart = 0.00003; c.DataTimeEnd = 0.00007; });
            Assert.Equal(new ulong[] { 3, 4, 5, 6, 7 }, byTime.Select(d => d.Index));
            Assert.True(_model.ConfigInfoList[0].PartialLoad);

            // Job function 1 covers samples 4 to 7, so only those are kept.
            var byJob = await Load(path, false, c => { c.JobFunctionStart = 1; c.JobFunctionEnd = 1; });
            Assert.Equal(new ulong[] { 4, 5, 6, 7 }, byJob.Select(d => d.Index));
        }

        [Fact]
        public async Task Reduction_EveryNthLineAndDouglasPeucker()
        {
            string path = Write("r.txt", ZAxisType.Stage, false, 20);
            _model.DataReductionMode = DataReductionMode.NthLine;
            _model.NthLine = 3;

            var thinned = await Load(path);
            // Every third of 20 samples is kept, starting at 0. The extrema see only these, so the
            // maximum time is 18 cycles, while Microvectors still counts all 20 samples read.
            Assert.Equal(new ulong[] { 0, 3, 6, 9, 12, 15, 18 }, thinned.Select(d => d.Index));
            Assert.Equal(18 * T, _changed.Extrema.Max.Time, 12);
            Assert.Equal(20, _changed.Microvectors);

            // The kept data stays at 7 samples, but the extrema now span every sample read, up to
            // 19 cycles.
            _model.AccurateLimitsChecked = true;
            var accurate = await Load(path);
            Assert.Equal(7, accurate.Count);
            Assert.Equal(19 * T, _changed.Extrema.Max.Time, 12);

            // NthLine is replaced here, not combined. The quadratic stage Z keeps extra points
            // where the path bends more than the tolerance, and the last sample is kept.
            _model.DataReductionMode = DataReductionMode.DouglasPeucker;
            _model.ReductionTolerance = 0.01;
            var reduced = await Load(path);
            Assert.Equal(new ulong[] { 0, 1, 2, 5, 6, 9, 13, 19 }, reduced.Select(d => d.Index));
        }

        [Fact]
        public async Task Header_ErrorMakesInvalidWarningDoesNot()
        {
            string bad = Write("bad.txt", ZAxisType.None, false, 3, "# Binary: False\n# Mode: ScannerOnly\n# ScanheadCount: two\n# ZAxis: None\n");
            ConfigInfoStruct invalid = _model.PreviewFile(bad);
            Assert.False(invalid.IsValid);
            Assert.Contains("ScanheadCount", invalid.Error);
            Assert.False(_model.PreviewFile(Path.Combine(_dir, "missing.txt")).IsValid);

            // Opening an invalid preview throws, and the model also records the error so GetError
            // can report it afterwards.
            await Assert.ThrowsAsync<InvalidDataException>(() => _model.OpenFiles(new[] { invalid }, false));
            string message;
            Level level;
            Assert.True(_model.GetError(out message, out level));
            Assert.Equal(Level.Error, level);

            string noXml = Write("noxml.txt", ZAxisType.None, false, 3, "# Binary: False\n# Mode: ScannerAndStage\n# ScanheadCount: 2\n# ZAxis: None\n", false);
            ConfigInfoStruct warned = _model.PreviewFile(noXml);
            Assert.True(warned.IsValid);
            Assert.Contains("No XML", warned.Error);
            await _model.OpenFiles(new[] { warned }, false);
            Assert.False(_changed.XmlParameter.XmlLoaded);
            Assert.Equal(0.2, _changed.Data[2].Scanner[0].X.Position, 9);
        }

        [Fact]
        public async Task LaserState_FromDelaysAccuratePositionsAndSwitchOffset()
        {
            string path = Write("l.txt", ZAxisType.Scanner, false);

            var counted = await Load(path);
            // The laser switches on at sample 2 and off at sample 6, so samples 2 to 5 show it on.
            Assert.Equal(new[] { false, false, true, true, true, true, false, false, false, false }, counted.Select(d => d.LaserData.LaserToggle));

            _model.LaserDelayShift = true;
            // An extra sample is inserted 3 µs into cycles 2 and 6, giving 12. The inserted one is
            // interpolated 30% of the way from 0.2 to 0.3 mm (0.23) at time 2.3 cycles, while
            // original sample 2 now shows the laser off.
            var accurate = await Load(path);
            Assert.Equal(12, accurate.Count);
            DataTuple inserted = accurate[3];
            Assert.True(inserted.Fake);
            Assert.Equal(1, inserted.SubIndex);
            Assert.True(inserted.LaserData.LaserToggle);
            Assert.False(accurate[2].LaserData.LaserToggle);
            Assert.Equal(0.23, inserted.Scanner[0].X.Position, 9);
            Assert.Equal(2.3 * T, inserted.Time, 12);

            _model.DataReductionMode = DataReductionMode.NthLine;
            _model.NthLine = 4;
            var thinned = await Load(path);
            // Samples 0, 4 and 8 are kept. Sample 4 still shows the laser on although both switch
            // samples were dropped.
            Assert.Equal(new[] { false, true, false }, thinned.Where(d => !d.Fake).Select(d => d.LaserData.LaserToggle));
            // Reset so the next load is not thinned.
            _model.DataReductionMode = DataReductionMode.None;

            _model.LaserDelayShift = false;
            _model.ShowLaserSwitchOffset = true;
            var shifted = await Load(path);
            // Delay insertion is off again, so there are 10 samples, and the on span moves three
            // cycles later, to samples 5 to 8.
            Assert.Equal(new[] { false, false, false, false, false, true, true, true, true, false }, shifted.Select(d => d.LaserData.LaserToggle));
        }

        [Fact]
        public async Task Cancel_WhileReading_StopsLoad()
        {
            // 2000 samples make the load long enough to report progress; the handler cancels at
            // the first progress report.
            string path = Write("big.txt", ZAxisType.Scanner, false, 2000);
            _model.ProgressLoadChanged += (s, e) => _model.Cancel_Click();

            // ThrowsAnyAsync also accepts types derived from OperationCanceledException, such as
            // TaskCanceledException.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => Load(path));
            Assert.True(_model.FileReadCancel);
            Assert.Null(_changed);
        }
    }
}
