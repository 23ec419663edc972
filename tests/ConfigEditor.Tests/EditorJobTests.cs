/*
 * Checks, through the XML that Save produces, what edits on a ConfigurationViewModel end up
 * writing. NewConfiguration builds an unedited view model from the factory's default model, and
 * each test then changes values on one section view model. Saved asserts that the edit registered
 * as a change, saves into memory, asserts that Save reported no errors and parses the result back.
 * Element then walks the saved tree by local names inside the syncAXIS namespace. Besides the
 * section tests, one test covers navigation, one the file round trip and one the live XML preview.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Solsalix.SyncAxisConfig.Model;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.ViewModels;
using Xunit;

namespace ConfigEditor.Tests
{
    /// <summary>
    /// One test per editing job: an edit on a section view model of a ConfigurationViewModel must
    /// count as a change and reach the XML that Save writes (validated against the schema, no
    /// errors).
    /// </summary>
    public class EditorJobTests
    {
        /// <summary>
        /// Every saved element lives in this XML namespace. XName compares namespace and local name
        /// together, so a lookup without Cfg + finds nothing.
        /// </summary>
        internal static readonly XNamespace Cfg = "syncAXIS";

        internal static ConfigurationViewModel NewConfiguration()
        {
            // Pairs a fresh model with a generated file name. Nothing has been edited yet, so
            // HasChanges starts false, as the navigation test asserts.
            return new ConfigurationViewModel(ConfigurationFactory.NewConfigruation(), ConfigurationViewModel.CreateNewFileName());
        }

        internal static XElement Saved(ConfigurationViewModel configuration)
        {
            // Checked before Save, so an edit the view model fails to register as a change stops
            // the test here.
            Assert.True(configuration.HasChanges);
            var stream = new MemoryStream();
            var errors = configuration.Save(stream);
            // The errors are joined one per line into the failure message, so a failing run shows
            // each of them.
            Assert.True(errors.Count == 0, string.Join("\n", errors));
            // Writing advances the stream's position. Rewinding lets XDocument.Load read from the
            // first byte.
            stream.Position = 0;
            return XDocument.Load(stream).Root;
        }

        private static XElement Element(XElement root, params string[] path)
        {
            // Each name steps one child down and takes only the first matching child. A missing
            // middle step leaves x null, and the next lookup throws NullReferenceException; a
            // missing last step just returns null.
            return path.Aggregate(root, (x, name) => x.Element(Cfg + name));
        }

        [Fact]
        public void NewConfiguration_OffersEverySectionToTheNavigation()
        {
            var configuration = NewConfiguration();
            var navigation = new NavigationViewModel(configuration);

            // Expects eight sections, each item an instance of the type its PropertyType names,
            // with the general section selected at first.
            Assert.Equal(8, navigation.Items.Count());
            Assert.All(navigation.Items, x => Assert.IsType(x.PropertyType, x.Item));
            Assert.Same(configuration.GeneralConfig, navigation.Item);
            // a cleared selection falls back to the first section
            navigation.Current = null;
            Assert.Same(configuration.GeneralConfig, navigation.Item);
            Assert.False(configuration.HasChanges);
            // A new configuration with no edits already saves without errors.
            Assert.Empty(configuration.Save(new MemoryStream()));
        }

        [Fact]
        public void SavedFile_OpensBackWithItsEdits()
        {
            var configuration = NewConfiguration();
            configuration.GeneralConfig.LogConfig.LogfilePath = "run.log";
            // A random name in the temp folder, and the finally block deletes the file even when
            // an assertion fails.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            try
            {
                Assert.Empty(configuration.SaveFile(path));
                // SaveFile adopts the path as the view model's file name and clears HasChanges.
                Assert.Equal(path, configuration.FileName);
                Assert.False(configuration.HasChanges);

                Configuration opened;
                using (var stream = File.OpenRead(path))
                    opened = Serializer.Deserialize(stream);
                var reopened = new ConfigurationViewModel(opened, path);
                Assert.Equal("run.log", reopened.GeneralConfig.LogConfig.LogfilePath);
                Assert.False(reopened.HasChanges);
                // Serializing both models the same way and comparing the strings checks the whole
                // round trip, not just the edited field.
                Assert.Equal(Serializer.SerializeToString(configuration.Model, false), Serializer.SerializeToString(reopened.Model, false));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void XmlPreview_ShowsTheEditedValue()
        {
            var configuration = NewConfiguration();
            // The preview is switched on before the edit, and XmlText is then expected to contain
            // the edited attribute.
            configuration.IsXmlVisible = true;
            configuration.RTCConfig.ProgramFileDirectory = "programs";

            Assert.Contains("ProgramFileDirectory=\"programs\"", configuration.XmlText);
        }

        [Fact]
        public void GeneralJob_WritesLogAndSimulationSettings()
        {
            var configuration = NewConfiguration();
            configuration.GeneralConfig.LogConfig.Loglevel = LogConfigTypeLoglevel.Error;
            configuration.GeneralConfig.SimulationConfig.SimOutputFileDirectory = "sim";

            var general = Element(Saved(configuration), "GeneralConfig");
            // Enum values are written by name, so Loglevel reads "Error".
            Assert.Equal("Error", (string)Element(general, "LogConfig").Attribute("Loglevel"));
            Assert.Equal("sim", (string)Element(general, "SimulationConfig").Attribute("SimOutputFileDirectory"));
        }

        [Fact]
        public void RtcJob_WritesTheActiveBoards()
        {
            var configuration = NewConfiguration();
            // Raising the count to 2 gives two boards, and Last() is the second one, checked as
            // boards[1].
            configuration.RTCConfig.RTC6Count = 2;
            configuration.RTCConfig.Boards.Last().HeadA = IdentifierNameType.Scanner2;

            var boards = Element(Saved(configuration), "RTCConfig", "Boards").Elements(Cfg + "RTC6").ToList();
            Assert.Equal(2, boards.Count);
            Assert.Equal("Scanner2", (string)boards[1].Attribute("HeadA"));
        }

        [Fact]
        public void EthSearchJob_WritesTheIpList()
        {
            var configuration = NewConfiguration();
            configuration.RTCConfig.HasEthSearch = true;
            configuration.RTCConfig.EthSearch.SearchType = IPSearchType.IPList;
            configuration.RTCConfig.EthSearch.IPList.IPAddresses = new[] { "192.168.0.7" };

            // Element returns the first IPAddress under IPList, which here is the only address
            // set.
            var ethSearch = Element(Saved(configuration), "RTCConfig", "EthSearch");
            Assert.Equal("192.168.0.7", (string)Element(ethSearch, "IPList", "IPAddress"));
        }

        [Fact]
        public void ScanDeviceJob_WritesTheAlignment()
        {
            var configuration = NewConfiguration();
            configuration.ScanDeviceConfig.ScanDevices.First().Alignment.Offset.X = 1.5;

            var device = Element(Saved(configuration), "ScanDeviceConfig", "ScanDevice");
            Assert.Equal("1.5", (string)Element(device, "Alignment", "Offset").Attribute("X"));
            // a device without a name stays without one
            Assert.Null(device.Attribute("Name"));
        }

        [Fact]
        public void ScanHeadJob_PresetReplacesTheLimits()
        {
            var configuration = NewConfiguration();
            var limits = configuration.ScanDeviceConfig.ScanHeadDynamicLimits;
            double? before = limits.Velocity.Value;
            // Picks any device type other than the current one. before is read first, so the check
            // below can show that the preset changed Velocity.
            limits.ScanHeadDeviceType = limits.ScanHeadDeviceTypeList.First(x => x != limits.ScanHeadDeviceType);

            var velocity = Element(Saved(configuration), "ScanDeviceConfig", "ScanHeadDynamicLimits", "Velocity");
            Assert.NotEqual(before, limits.Velocity.Value);
            // Parsed with the invariant culture, matching the dot-decimal form used for doubles in
            // XML.
            Assert.Equal(limits.Velocity.Value, double.Parse(velocity.Value, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void LaserJob_WritesModeAndQSwitchDelay()
        {
            var configuration = NewConfiguration();
            configuration.LaserConfig.LaserMode = 3;
            // The optional QSwitchDelay is switched on before its value is set. It is then written
            // as element text, while LaserMode is an attribute.
            configuration.LaserConfig.HasQSwitchDelay = true;
            configuration.LaserConfig.QSwitchDelay.Value = 2;

            var laser = Element(Saved(configuration), "LaserConfig");
            Assert.Equal("3", (string)laser.Attribute("LaserMode"));
            Assert.Equal("2", Element(laser, "QSwitchDelay").Value);
        }

        [Fact]
        public void AutomaticLaserControlJob_WritesActiveChannelAndCurve()
        {
            var configuration = NewConfiguration();
            var pulseLength = configuration.LaserConfig.AutomaticLaserControl.PulseLength;
            pulseLength.IsActive.IsSelected = true;
            pulseLength.VelocityFactor.DataPoint.Last().Velocity = 10;
            pulseLength.VelocityFactor.DataPoint.Last().Factor = 0.5;
            // what OK in the points dialog does
            pulseLength.VelocityFactor.UpdateModel();

            var control = Element(Saved(configuration), "LaserConfig", "AutomaticLaserControl");
            Assert.Equal("PulseLength", (string)Element(control, "ActiveChannel"));
            // Element takes the first DataPoint under VelocityFactor.
            var point = Element(control, "PulseLength", "VelocityFactor", "DataPoint");
            Assert.Equal("10", (string)point.Attribute("Velocity"));
        }

        [Fact]
        public void MotionDecompositionJob_WritesEveryHeuristicCurve()
        {
            var configuration = NewConfiguration();
            var motion = configuration.MotionDecompositionConfig;
            motion.HasDynamicReductionFunctions = true;
            // counts typed over others, more than one apart
            motion.HeuristicCount = 4;
            // Raising the count to 4 yields four heuristic configs. Dropping back to 2 leaves two,
            // and the saved XML is expected to hold exactly two curves.
            Assert.Equal(4, motion.HeuristicConfig.Count());
            motion.HeuristicCount = 2;
            foreach (var curve in motion.HeuristicConfig.Select(x => x.DynamicReductionFunction))
            {
                // The last point of each curve is edited twice, and UpdateModel copies the edited
                // points into the model. The check below expects the second curve to be saved with
                // two DataPoints.
                curve.DataPoint.Last().Length = 1;
                curve.DataPoint.Last().Velocity = 100;
                curve.DataPoint.Last().Length = 2;
                curve.DataPoint.Last().Velocity = 50;
                curve.UpdateModel();
            }

            var functions = Element(Saved(configuration), "MotionDecompositionConfig", "HeuristicConfig", "DynamicReductionFunctions")
                .Elements(Cfg + "DynamicReductionFunction").ToList();
            Assert.Equal(2, functions.Count);
            Assert.Equal(2, functions[1].Descendants(Cfg + "DataPoint").Count());
        }

        [Fact]
        public void IoJob_WritesDefaultOutputAndLaserInitSequence()
        {
            var configuration = NewConfiguration();
            configuration.IOInitialisationConfig.HasDefaultOutputs = true;
            // a value typed in switches the output on
            configuration.IOInitialisationConfig.DefaultOutputs.AnalogOut1.Value = 0.5;
            configuration.IOInitialisationConfig.HasLaserInitSequence = true;
            var sequence = configuration.IOInitialisationConfig.LaserInitSequence;
            // The next line casts the first command's value to LaserPinOutTypeViewModel, and that
            // cast throws InvalidCastException if the command holds another type.
            sequence.Commands.Last().CommandType = ItemsChoiceType.SetLaserPinOut;
            ((LaserPinOutTypeViewModel)sequence.Commands.First().CommandValue).Value = "2";

            var io = Element(Saved(configuration), "IOInitialisationConfig");
            Assert.Equal("0.5", Element(io, "DefaultOutputs", "AnalogOut1").Value);
            Assert.Equal("2", Element(io, "LaserInitSequence", "SetLaserPinOut").Value);
        }

        [Fact]
        public void TrajectoryJob_WritesMarkSpeedAndClearsAutoCyclicGeometry()
        {
            var configuration = NewConfiguration();
            configuration.TrajectoryConfig.MarkConfig.MarkSpeed.Value = 2.5;
            var geometry = configuration.TrajectoryConfig.GeometryConfig;
            geometry.AutoCyclicGeometry = true;
            // Turning the flag on and then off must leave it false. The saved file is then checked
            // only for the mark speed.
            geometry.AutoCyclicGeometry = false;
            Assert.False(geometry.AutoCyclicGeometry);

            Assert.Equal("2.5", Element(Saved(configuration), "TrajectoryConfig", "MarkConfig", "MarkSpeed").Value);
        }

        [Fact]
        public void StageJob_WritesTheWorkArea()
        {
            var configuration = NewConfiguration();
            configuration.StageConfig.StageList.Stages.First().WorkArea.XDirection.Max = 300;

            // Each step takes the first matching element, so this reads the work area of the first
            // stage, the one edited above.
            var x = Element(Saved(configuration), "StageConfig", "StageList", "Stage", "WorkArea", "XDirection");
            Assert.Equal("300", (string)x.Attribute("Max"));
        }
    }
}
