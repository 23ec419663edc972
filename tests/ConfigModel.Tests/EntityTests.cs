/*
 * Checks entity-level behaviour of the configuration model without view models: matrix
 * invertibility, adding and removing reduction functions, scan head presets, and filling in
 * missing stage limits. Each test builds fresh entities and asserts step by step, so later
 * assertions depend on the changes made before them.
 */
using Solsalix.SyncAxisConfig.Model.Entities;
using Xunit;

namespace ConfigModel.Tests
{
    /// <summary>The entity rules the editor's view models rest on.</summary>
    public class EntityTests
    {
        [Fact]
        public void HasInverseIsFalseOnlyForASingularMatrix()
        {
            // The default transformation from CreateNew is invertible.
            var transformation = TransformationType.CreateNew();
            Assert.True(transformation.HasInverse());

            // The second row is twice the first, so the determinant is 1*4 - 2*2 = 0.
            transformation.Matrix = new DoubleMatrix2x2Type { T11 = 1, T12 = 2, T21 = 2, T22 = 4 };
            Assert.False(transformation.HasInverse());

            // Without a matrix nothing is transformed, which is invertible.
            transformation.Matrix = null;
            Assert.True(transformation.HasInverse());
        }

        [Fact]
        public void AddOneAndDeleteOneChangeTheLastReductionFunction()
        {
            // InitNew(0) leaves the array null rather than empty, while InitNew(3) at the end
            // gives three entries.
            var heuristic = new HeuristicConfigType().InitNew(0);
            Assert.Null(heuristic.DynamicReductionFunctions.DynamicReductionFunction);

            // AddOne(null) still adds an entry, so the curve given next lands at index 1.
            heuristic.AddOne(null);
            var curve = new CharacteristicCurveLengthVelType();
            heuristic.AddOne(curve);
            Assert.Equal(2, heuristic.DynamicReductionFunctions.DynamicReductionFunction.Length);
            Assert.Same(curve, heuristic.DynamicReductionFunctions.DynamicReductionFunction[1]);

            // DeleteOne removes the last entry, so the curve added second goes and the entry from
            // AddOne(null) stays.
            heuristic.DeleteOne();
            Assert.Single(heuristic.DynamicReductionFunctions.DynamicReductionFunction);
            Assert.NotSame(curve, heuristic.DynamicReductionFunctions.DynamicReductionFunction[0]);

            // Removing the only entry sets the array back to null, and a further DeleteOne on the
            // null array is expected not to throw.
            heuristic.DeleteOne();
            Assert.Null(heuristic.DynamicReductionFunctions.DynamicReductionFunction);
            heuristic.DeleteOne();
            Assert.Equal(3, new HeuristicConfigType().InitNew(3).DynamicReductionFunctions.DynamicReductionFunction.Length);
        }

        [Fact]
        public void ScanHeadPresetsAreSetAndRecognised()
        {
            // A new limits object matches no preset, so DetermineType reports Custom.
            var limits = new ScanHeadDynamicLimitsType();
            Assert.Equal(ScanHeadDynamicLimitsType.ScanHeadDeviceType.Custom, limits.DetermineType());

            // SetDefaults followed by DetermineType gives back the same preset, also when
            // switching from D3X to XL.
            limits.SetDefaults(ScanHeadDynamicLimitsType.ScanHeadDeviceType.D3X);
            Assert.Equal(ScanHeadDynamicLimitsType.ScanHeadDeviceType.D3X, limits.DetermineType());
            limits.SetDefaults(ScanHeadDynamicLimitsType.ScanHeadDeviceType.XL);
            Assert.Equal(ScanHeadDynamicLimitsType.ScanHeadDeviceType.XL, limits.DetermineType());

            // Changing a single value, here Jerk by 1, breaks the match with every preset.
            limits.Jerk.Value += 1;
            Assert.Equal(ScanHeadDynamicLimitsType.ScanHeadDeviceType.Custom, limits.DetermineType());
            // Custom has no preset, so the edited values stay.
            var jerk = limits.Jerk;
            limits.SetDefaults(ScanHeadDynamicLimitsType.ScanHeadDeviceType.Custom);
            Assert.Same(jerk, limits.Jerk);
        }

        [Fact]
        public void SetNullsToDefaultsKeepsPresentLimits()
        {
            // Only Velocity is present; SetNullsToDefaults must keep that object and its 42, and
            // fill Acceleration and Jerk with the values CreateNew uses.
            var velocity = new Velocity { Value = 42 };
            var limits = new StageDynamicLimitsType { Velocity = velocity };

            limits.SetNullsToDefaults();

            Assert.Same(velocity, limits.Velocity);
            Assert.Equal(42, limits.Velocity.Value);
            Assert.Equal(StageDynamicLimitsType.CreateNew().Acceleration.Value, limits.Acceleration.Value);
            Assert.Equal(StageDynamicLimitsType.CreateNew().Jerk.Value, limits.Jerk.Value);
        }
    }
}
