/*
 * Round-trips configurations through Serializer. A configuration is built by ConfigurationFactory,
 * optionally filled by CreateFilled, written to XML with the write errors collected, then read
 * back or validated against the schema. Serialize passes errors.AddRange as the error sink, so
 * every message from writing lands in the caller's list and an empty list means the output passed.
 * Further tests cover leaving out attributes that equal their default, migrating an older Version
 * to 1.8, schema errors, and looking up annotation text from the XSD by path or by property name.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Solsalix.SyncAxisConfig.Model;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Model.Scheme;
using Xunit;

namespace ConfigModel.Tests
{
    /// <summary>Serialization, schema validation, migration and schema documentation of the configuration model.</summary>
    public class SerializerTests
    {
        /// <summary>A configuration from the factory with every section and most optional parts filled in.</summary>
        private static Configuration CreateFilled()
        {
            // Factory defaults come first; the lines below override or add optional sections so
            // that most entity types take part in the round trip.
            var c = ConfigurationFactory.NewConfigruation();
            c.GeneralConfig.SimulationConfig.SimulationMode = true;
            c.RTCConfig.EthSearch = new EthSearchType
                {
                    Broadcast = new BroadcastType { IP = "192.168.0.255", NetMask = "255.255.255.0" },
                    IPScan = new IPScanType { StartIp = "192.168.0.1", EndIp = "192.168.0.9" },
                    IPList = new IPListType { IPAddress = new[] { "10.0.0.1", "10.0.0.2" } }
                };
            var device = c.ScanDeviceConfig.ScanDevice[0];
            device.Name = ScanDeviceNameType.Scanner2;
            // For XmlSerializer a member named NameSpecified controls whether Name is written, so
            // both are set together.
            device.NameSpecified = true;
            device.CorrectionFileList.CorrectionFilePath = new[] { new CorrectionFilePathType { Value = "a.ct5", CalibrationFactor = 2.5 } };
            device.Alignment.Matrix.T12 = 0.5;
            // LaserMode is held as a string; "3" lies inside the range that "7" breaks in the
            // schema-error test.
            c.LaserConfig.LaserMode = "3";
            c.LaserConfig.LaserPortCfg = new LaserPortsConfigType { LaserOn = LaserPortType._3, Laser1 = LaserPortType._1 };
            c.LaserConfig.LaserControlFlags = new LaserControlFlagsType { LaserDisable = true };
            c.LaserConfig.AutomaticLaserControl = new LaserConfigTypeAutomaticLaserControl
                {
                    ActiveChannel = new[] { ChannelType.SpotDistance, ChannelType.PulseLength },
                    SpotDistance = new ChannelConfigurationDistanceType
                        {
                            Shift = new ChannelConfigurationTypeShift { Value = -0.5 },
                            DefaultOutput = 0.02,
                            RadiusFactor = new CharacteristicCurveRadiusFactorType
                                {
                                    Enabled = true,
                                    DataPoint = new[] { new CharacteristicCurveRadiusFactorTypeDataPoint(1, 0.5) }
                                }
                        }
                };
            // Items and ItemsElementName are parallel arrays: entry i of ItemsElementName says
            // which element Items[i] is written as, so both need the same length and order.
            c.IOInitialisationConfig = new IOInitialisationConfigType
                {
                    DefaultOutputs = new IOInitialisationConfigTypeDefaultOutputs { LaserPinOut = new LaserPinOutType { Value = "0x2" } },
                    LaserInitSequence = new RtcCommandSeqType
                        {
                            Items = new object[] { new Duration { Value = 0.001 }, new DigitalOutType { Value = "0x1", Mask = "3" }, new AnalogOutType { Value = 0.25 } },
                            ItemsElementName = new[] { ItemsChoiceType.Delay, ItemsChoiceType.SetExt1DigitalOut, ItemsChoiceType.SetAnalogOut2 }
                        }
                };
            c.TrajectoryConfig = new TrajectoryConfigType
                {
                    MarkConfig = MarkConfigType.CreateNew(),
                    GeometryConfig = GeometryConfigType.CreateNew(),
                    VectorResolution = new NonZeroLength { Value = 0.01 }
                };
            c.TrajectoryConfig.MarkConfig.MarkSpeed = new Velocity { Value = 500 };
            c.TrajectoryConfig.GeometryConfig.ApproxBlendLimit = new Length { Value = 0.1 };
            c.StageConfig.CTIME = new DurationMax1s { Value = 0.002 };
            c.StageConfig.StageList.Stage[0].WorkArea = new RectangleType { XDirection = new RangeType { Min = -10, Max = 10 } };
            // The curve added here is expected at DynamicReductionFunction[0] after the round
            // trip, where DataPoint[1] has velocity 50.
            c.MotionDecompositionConfig.HeuristicConfig.AddOne(new CharacteristicCurveLengthVelType
                {
                    DataPoint = new[] { new DataPointLengthVelType(1, 100), new DataPointLengthVelType(2, 50) }
                });
            return c;
        }

        private static string Serialize(Configuration configuration, bool serializeDefaultAttributes, List<string> errors)
        {
            // Serialize returns a stream that is read to its end; disposing the reader also closes
            // that stream.
            using (var reader = new StreamReader(Serializer.Serialize(configuration, serializeDefaultAttributes, errors.AddRange)))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void NewConfigurationValidatesAgainstTheSchema()
        {
            var errors = new List<string>();
            // The flag true asks for attributes equal to their default value to be written as
            // well.
            var xml = Serialize(ConfigurationFactory.NewConfigruation(), true, errors);

            Assert.Empty(errors);
            Assert.Contains("<cfg:Configuration", xml);
            // The written text is also validated on its own by ValidateScheme, which returns the
            // schema errors it finds.
            Assert.Empty(Serializer.ValidateScheme(new MemoryStream(Encoding.UTF8.GetBytes(xml))));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void FilledConfigurationValidatesAndRoundTrips(bool serializeDefaultAttributes)
        {
            var errors = new List<string>();
            // Runs once with and once without default-valued attributes; both forms must be free
            // of errors and read back unchanged.
            var xml = Serialize(CreateFilled(), serializeDefaultAttributes, errors);
            Assert.Empty(errors);

            var back = Serializer.Deserialize(xml);

            // A document written at the current version is not migrated, and Version stays 1.8.
            Assert.False(back.IsMigrated);
            Assert.Equal("1.8", back.Version);
            // Writing the read-back object with the same flag must give exactly the same string,
            // so nothing is lost or reordered in either direction.
            Assert.Equal(xml, Serializer.SerializeToString(back, serializeDefaultAttributes));
            Assert.True(back.GeneralConfig.SimulationConfig.SimulationMode);
            Assert.Equal(new[] { "10.0.0.1", "10.0.0.2" }, back.RTCConfig.EthSearch.IPList.IPAddress);
            // HeadB as Stage comes from the factory's first RTC6 board, not from CreateFilled.
            Assert.Equal(IdentifierNameType.Stage, back.RTCConfig.Boards.RTC6[0].HeadB);
            Assert.True(back.ScanDeviceConfig.ScanDevice[0].NameSpecified);
            Assert.Equal(ScanDeviceNameType.Scanner2, back.ScanDeviceConfig.ScanDevice[0].Name);
            Assert.Equal(2.5, back.ScanDeviceConfig.ScanDevice[0].CorrectionFileList.CorrectionFilePath[0].CalibrationFactor);
            Assert.Equal(LaserPortType._3, back.LaserConfig.LaserPortCfg.LaserOn);
            Assert.Equal(-0.5, back.LaserConfig.AutomaticLaserControl.SpotDistance.Shift.Value);
            Assert.Equal(new[] { ItemsChoiceType.Delay, ItemsChoiceType.SetExt1DigitalOut, ItemsChoiceType.SetAnalogOut2 },
                back.IOInitialisationConfig.LaserInitSequence.ItemsElementName);
            Assert.Equal("0x1", ((DigitalOutType) back.IOInitialisationConfig.LaserInitSequence.Items[1]).Value);
            Assert.Equal(500, back.TrajectoryConfig.MarkConfig.MarkSpeed.Value);
            Assert.Equal(0.002, back.StageConfig.CTIME.Value);
            Assert.Equal(50, back.MotionDecompositionConfig.HeuristicConfig.DynamicReductionFunctions.DynamicReductionFunction[0].DataPoint[1].Velocity);
        }

        [Fact]
        public void DefaultValuedAttributesAreWrittenOnlyWhenAsked()
        {
            var c = CreateFilled();

            // Both strings come from the same object; only the flag differs.
            var withDefaults = Serializer.SerializeToString(c, true);
            var withoutDefaults = Serializer.SerializeToString(c, false);

            // PulseSwitchSetting keeps its default false, so it appears only in the long form.
            Assert.Contains("PulseSwitchSetting=\"false\"", withDefaults);
            Assert.DoesNotContain("PulseSwitchSetting", withoutDefaults);
            // A value that differs from the default is written either way.
            Assert.Contains("LaserDisable=\"true\"", withoutDefaults);
            // Reading the short form gives the defaults back.
            Assert.False(Serializer.Deserialize(withoutDefaults).LaserConfig.LaserControlFlags.PulseSwitchSetting);

            // A public field with a default keeps its element form.
            var writer = new StringWriter();
            // The serializer is built with the default-omitting flag false, and Count equals its
            // DefaultValue of 0, yet it is still written.
            XmlSerializerIgnoringDefaultValuesKey.Create(typeof(FieldHolder), new[] {typeof(FieldHolder)}, false).GetSerializer().Serialize(writer, new FieldHolder());
            Assert.Contains("<Count>0</Count>", writer.ToString());
        }

        public class FieldHolder
        {
            [System.ComponentModel.DefaultValue(0)] public int Count;
        }

        [Fact]
        public void OlderVersionIsMigratedToTheNewest()
        {
            // A version 1.3 document using the older element names MaxVectorBlendRadius and
            // VectorApproxLimit.
            const string xml =
                "<cfg:Configuration Version=\"1.3\" xmlns:cfg=\"syncAXIS\"><cfg:TrajectoryConfig>" +
                "<cfg:GeometryConfig BlendMode=\"On\"><cfg:MaxVectorBlendRadius>0.5</cfg:MaxVectorBlendRadius>" +
                "<cfg:VectorApproxLimit>0.01</cfg:VectorApproxLimit></cfg:GeometryConfig>" +
                "</cfg:TrajectoryConfig></cfg:Configuration>";

            // Deserialize migrates while reading: the old elements end up in MaxBlendRadius and
            // ApproxBlendLimit, PreviousVersion keeps 1.3, Version becomes 1.8, and BlendMode
            // carries over.
            var c = Serializer.Deserialize(xml);

            Assert.True(c.IsMigrated);
            Assert.Equal("1.3", c.PreviousVersion);
            Assert.Equal("1.8", c.Version);
            Assert.Equal(0.5, c.TrajectoryConfig.GeometryConfig.MaxBlendRadius.Value);
            Assert.Equal(0.01, c.TrajectoryConfig.GeometryConfig.ApproxBlendLimit.Value);
            Assert.Equal(GeometryConfigTypeBlendMode.On, c.TrajectoryConfig.GeometryConfig.BlendMode);

            // The newest and unlisted versions are taken as they are.
            Assert.False(Serializer.Deserialize(xml.Replace("1.3", "1.8")).IsMigrated);
            // 9.9 is a version the migration does not list, so it is left as it is and IsMigrated
            // stays false.
            Assert.False(Serializer.Deserialize(xml.Replace("1.3", "9.9")).IsMigrated);
        }

        [Fact]
        public void DocumentBreakingTheSchemaGivesErrors()
        {
            // An element the schema does not define makes ValidateScheme return errors.
            const string xml = "<cfg:Configuration xmlns:cfg=\"syncAXIS\"><cfg:Unknown/></cfg:Configuration>";
            Assert.NotEmpty(Serializer.ValidateScheme(new MemoryStream(Encoding.UTF8.GetBytes(xml))));

            var c = ConfigurationFactory.NewConfigruation();
            // An out-of-range LaserMode fails while writing: the sink receives a message that
            // starts with "Error:" and names LaserMode.
            c.LaserConfig.LaserMode = "7";
            var errors = new List<string>();
            Serialize(c, false, errors);
            Assert.Contains(errors, x => x.StartsWith("Error:") && x.Contains("LaserMode"));
        }

        [Fact]
        public void AnnotationIsFoundByPathAndByPropertyName()
        {
            // Instance is one shared reader of annotation text taken from the schema.
            var reader = XsdAnnotationReader.Instance;

            Assert.Equal("Path of the log file.", reader.GetAnnotation("Configuration/GeneralConfig/LogConfig", "LogfilePath"));
            Assert.Equal("Laser switch timing.", reader.GetAnnotation("Configuration/TrajectoryConfig/MarkConfig", "LaserSwitchConfig"));
            // With a null path the lookup goes by property name alone.
            Assert.Equal("Cycle time of the stage in s, at most 1 s.", reader.GetAnnotation(null, "CTIME"));
            // An unknown property gives null rather than an exception.
            Assert.Null(reader.GetAnnotation("Configuration/GeneralConfig", "NoSuchProperty"));
        }
    }
}
