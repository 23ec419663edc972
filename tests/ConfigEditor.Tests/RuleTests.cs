/*
 * Checks the editor's validation and editing rules by driving view models, either taken from a
 * fresh configuration or built directly, and reading back their error text or model state. Most
 * tests go through Check, which runs Validate before reading IsValid and GetError, so each result
 * reflects the values set just before the call. Several tests reuse one view model across steps.
 * Each assertion therefore depends on the state left by the earlier ones, and a final step often
 * restores valid values to show that errors from an earlier pass do not stay.
 */
using System.IO;
using System.Linq;
using Solsalix.SyncAxisConfig.Model;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;
using Solsalix.SyncAxisConfig.ViewModels;
using Solsalix.SyncAxisConfig.Views;
using Xunit;

namespace ConfigEditor.Tests
{
    /// <summary>
    /// The rules the editing jobs rest on, each in one place.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Validates as the editor does before saving: null when valid, else the error text.
        /// </summary>
        private static string Check(ObservableEntity viewModel)
        {
            // Validation runs first so that the result covers the values set just before Check;
            // the RTC test relies on a new pass replacing the errors of an earlier one.
            viewModel.Validate();
            // A null return means valid, so tests use Assert.Null for the valid case and
            // Assert.Contains on the error text otherwise.
            return viewModel.IsValid() ? null : viewModel.GetError();
        }

        [Fact]
        public void RtcBoards_NeedAScannerAndExactlyOneStageOnHeadB()
        {
            // The test assumes the default configuration starts with exactly one board, since
            // Single throws on any other count.
            var rtc = EditorJobTests.NewConfiguration().RTCConfig;
            var board = rtc.Boards.Single();

            // A Stage on head A with a scanner on head B breaks the rule that the stage belongs on
            // head B.
            board.HeadA = IdentifierNameType.Stage;
            board.HeadB = IdentifierNameType.Scanner1;
            Assert.Contains("Stage must be defined on Board B", Check(rtc));

            // With no scanner on either head, the missing-scanner error is the one expected.
            board.HeadA = IdentifierNameType.NONE;
            board.HeadB = IdentifierNameType.Stage;
            Assert.Contains("At least one Scanner must be defined", Check(rtc));

            board.HeadA = IdentifierNameType.Scanner1;
            // Raising RTC6Count to 2 is expected to add a second board, which the next lines fill;
            // both boards then use Scanner1 and both carry a Stage, so one pass reports two
            // errors.
            rtc.RTC6Count = 2;
            rtc.Boards.Last().HeadA = IdentifierNameType.Scanner1;
            rtc.Boards.Last().HeadB = IdentifierNameType.Stage;
            string errors = Check(rtc);
            Assert.Contains("A Scanner is used on multiple Heads", errors);
            Assert.Contains("Exact 1 Stage must be defined", errors);

            // errors of an earlier pass are gone once the boards are right again
            rtc.RTC6Count = 1;
            Assert.Null(Check(rtc));
        }

        [Fact]
        public void Transformation_MatrixMustBeInvertible()
        {
            // The determinant rule is tested by setting all four matrix entries of the first scan
            // device's alignment.
            var alignment = EditorJobTests.NewConfiguration().ScanDeviceConfig.ScanDevices.First().Alignment;
            // The determinant is 2*2 - 4*1 = 0, so the matrix is singular.
            alignment.Matrix.T11 = 2;
            alignment.Matrix.T12 = 4;
            alignment.Matrix.T21 = 1;
            alignment.Matrix.T22 = 2;
            Assert.Contains("The Matrix is not invertible!", Check(alignment));

            // With T22 = 3 the determinant becomes 2*3 - 4*1 = 2, which is nonzero, so no error is
            // reported.
            alignment.Matrix.T22 = 3;
            Assert.Null(Check(alignment));
        }

        /// <summary>
        /// Each row holds flattened length, velocity pairs. Lengths 1, 2, 3 with velocities 100,
        /// 50, 50 pass, which shows equal velocities are allowed; repeated length 1 or velocity
        /// rising from 50 to 60 fails, and so does an empty list.
        /// </summary>
        [Theory]
        [InlineData(new double[] { }, false)]
        [InlineData(new double[] { 1, 100, 2, 50, 3, 50 }, true)]
        [InlineData(new double[] { 1, 100, 1, 50 }, false)]
        [InlineData(new double[] { 1, 50, 2, 60 }, false)]
        public void LengthVelocityCurve_NeedsTwoPointsAscendingLengthsAndFallingVelocities(double[] points, bool valid)
        {
            // Writing to Last on each pass only fills separate rows if DataPoint keeps a fresh
            // empty row at its end, and the test relies on that.
            var curve = new CharacteristicCurveLengthVelTypeViewModel(null, 0);
            for (int i = 0; i < points.Length; i += 2)
            {
                curve.DataPoint.Last().Length = points[i];
                curve.DataPoint.Last().Velocity = points[i + 1];
            }

            // the order is checked by the chart, which the points dialog asks before OK
            Assert.Equal(valid, curve.Chart.IsValid);
            // Only the empty and the valid rows check the error text; a wrong order is reported
            // through Chart.IsValid alone.
            if (points.Length == 0)
                Assert.Contains("Must contain a minimum of 2 data points", Check(curve));
            else if (valid)
                Assert.Null(Check(curve));
        }

        [Fact]
        public void LengthVelocityCurve_OrderSkipsHalfFilledRowsAndAMissingCurveIsNoError()
        {
            var curve = new CharacteristicCurveLengthVelTypeViewModel(null, 0);
            foreach (var point in new[] { new[] { 1.0, 100 }, new[] { 2.0, 50 }, new[] { 3.0, 60 } })
            {
                curve.DataPoint.Last().Length = point[0];
                curve.DataPoint.Last().Velocity = point[1];
            }
            // Clearing the middle velocity leaves row 1 half filled; the order check skips it and
            // compares (1, 100) with (3, 60), which falls, so the curve is valid.
            curve.DataPoint[1].Velocity = null;
            Assert.True(curve.Chart.IsValid);
            // Velocity 200 at length 3 now rises above the 100 at length 1, so the order fails.
            curve.DataPoint[2].Velocity = 200;
            Assert.False(curve.Chart.IsValid);

            // InitNew(0) gives a heuristic config with no reduction curve, and its view model
            // reports no error for that.
            Assert.Null(Check(new HeuristicConfigTypeViewModel(new HeuristicConfigType().InitNew(0), 0, 0)));
        }

        [Fact]
        public void LaserChannels_KeepOnlyAllowedCombinationsActive()
        {
            var control = EditorJobTests.NewConfiguration().LaserConfig.AutomaticLaserControl;
            // Channels are switched on one at a time and read after each step, so each assertion
            // shows which earlier channels the newest one displaced.
            control.AnalogOut1.IsActive.IsSelected = true;
            control.AnalogOut2.IsActive.IsSelected = true;
            // Selecting AnalogOut2 after AnalogOut1 leaves only AnalogOut2, so the two analog
            // outputs may not be active together.
            Assert.Equal(new[] { "AnalogOut2" }, control.ActiveChannels);

            control.SpotDistance.IsActive.IsSelected = true;
            // SpotDistance may be active alongside AnalogOut2.
            Assert.Equal(new[] { "AnalogOut2", "SpotDistance" }, control.ActiveChannels);

            control.HalfPeriod.IsActive.IsSelected = true;
            // HalfPeriod displaces both others, and the model's ActiveChannel array follows the
            // view model.
            Assert.Equal(new[] { "HalfPeriod" }, control.ActiveChannels);
            Assert.Equal(new[] { ChannelType.HalfPeriod }, control.Model.ActiveChannel);
            Assert.Null(Check(control));
        }

        [Fact]
        public void ValueRanges_ReportTheirErrorText()
        {
            var laser = EditorJobTests.NewConfiguration().LaserConfig;
            // 7 is one past the upper bound of the 0 to 6 range; 6 is accepted.
            laser.LaserMode = 7;
            Assert.Contains("LaserMode: The field LaserMode must be between 0 and 6.", Check(laser));
            laser.LaserMode = 6;
            Assert.Null(Check(laser));

            // The Maximum from the initializer is the bound named in the message, so 20 fails
            // against 10.
            var jerk = new JerkViewModel(new Jerk(), 0) { Maximum = 10 };
            jerk.Value = 20;
            Assert.Contains("Value: Must be smaller or eaqual to 10", Check(jerk));

            var resolution = new NonZeroLengthViewModel(null, 0);
            // Zero is set explicitly so that the non-zero rule fires whatever the initial value
            // is.
            resolution.Value = 0;
            Assert.Contains("Value: Value must a non zero double", Check(resolution));
        }

        /// <summary>
        /// An address needs four octets, each from 0 to 255, so 256 and a three-part address are
        /// rejected.
        /// </summary>
        [Theory]
        [InlineData("192.168.0.1", true)]
        [InlineData("192.168.0.256", false)]
        [InlineData("192.168.1", false)]
        public void BroadcastAddress_MustBeAnIPv4Address(string address, bool valid)
        {
            var broadcast = new BroadcastTypeViewModel(null, "Broadcast", 0);
            broadcast.IP = address;
            Assert.Equal(valid, Check(broadcast) == null);
        }

        [Fact]
        public void IpList_IsKeptSortedWithoutBlanks()
        {
            var ipList = new IPListTypeViewModel(null, "IPList", 0);
            ipList.IPAddresses = new[] { "10.0.0.9", "", "10.0.0.10", "10.0.0.1" };
            Assert.Equal(new[] { "10.0.0.1", "10.0.0.10", "10.0.0.9" }, ipList.Model.IPAddress);

            ipList.RemoveIpAddress("10.0.0.10");
            Assert.DoesNotContain("10.0.0.10", ipList.Model.IPAddress);
            // After removal the view-side list holds a blank first entry besides the sorted
            // addresses, while the model holds only real addresses.
            Assert.Equal(new[] { "", "10.0.0.1", "10.0.0.9" }, ipList.IPAddresses);
        }

        [Fact]
        public void RtcCommandSequence_IsSavedInOrderAndLoadsBack()
        {
            var configuration = EditorJobTests.NewConfiguration();
            // The flag is set before the sequence is read; the test relies on the sequence being
            // present once the flag is on.
            configuration.IOInitialisationConfig.HasLaserShutdownSequence = true;
            var sequence = configuration.IOInitialisationConfig.LaserShutdownSequence;
            // Giving the last, untyped row a CommandType turns it into a command and appends a new
            // untyped row. This is why each value is fetched through the last row with a type, and
            // why the reloaded list ends in null.
            sequence.Commands.Last().CommandType = ItemsChoiceType.SetAnalogOut2;
            ((AnalogOutTypeViewModel)sequence.Commands.Last(x => x.CommandType != null).CommandValue).Value = 0.5;
            sequence.Commands.Last().CommandType = ItemsChoiceType.Delay;
            ((DurationViewModel)sequence.Commands.Last(x => x.CommandType != null).CommandValue).Value = 5;
            sequence.Commands.Last().CommandType = ItemsChoiceType.SetExt1DigitalOut;
            ((DigitalOutTypeViewModel)sequence.Commands.Last(x => x.CommandType != null).CommandValue).Value = "0x3";

            // the untyped entry row has nothing to be invalid
            Assert.True(sequence.Commands.Last().IsValid());

            // Save writes into the stream and returns its errors, which are expected to be empty;
            // Position is reset so the stream can be read back from its start.
            var stream = new MemoryStream();
            Assert.Empty(configuration.Save(stream));
            stream.Position = 0;
            var reloaded = new ConfigurationViewModel(Serializer.Deserialize(stream), "reloaded.xml").IOInitialisationConfig.LaserShutdownSequence;

            Assert.Equal(new ItemsChoiceType?[] { ItemsChoiceType.SetAnalogOut2, ItemsChoiceType.Delay, ItemsChoiceType.SetExt1DigitalOut, null },
                reloaded.Commands.Select(x => x.CommandType));
            // Only the three typed commands carry values; the trailing row is left out.
            var values = reloaded.Commands.Take(3).Select(x => x.CommandValue).ToList();
            Assert.Equal(0.5, ((AnalogOutTypeViewModel)values[0]).Value);
            Assert.Equal(5, ((DurationViewModel)values[1]).Value);
            Assert.Equal("0x3", ((DigitalOutTypeViewModel)values[2]).Value);
        }

        [Theory]
        [InlineData("1,2;3.5,4")]
        [InlineData("1\t2\t\r\n3.5 \t4\r\n\r\n")]
        public void PastedPoints_AreSanitizedIntoTabSeparatedLines(string pasted)
        {
            // Sanitize rewrites the text in place: commas and tabs between values become one tab,
            // semicolons and CRLF between rows become one newline, and trailing tabs, spaces and
            // blank lines are removed.
            EditDataPairDialogUtilites.Sanitize(ref pasted);
            Assert.Equal("1\t2\n3.5\t4", pasted);
        }
    }
}
