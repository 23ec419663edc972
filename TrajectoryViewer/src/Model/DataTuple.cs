using System;
using System.Collections.Generic;

namespace TrajectoryViewer.Model
{
    /// <summary>
    /// One axis of a device: position in mm, velocity in m/s, acceleration in m/s² and jerk in
    /// m/s³.
    /// </summary>
    public class AxisData
    {
        public double Position { get; set; }
        public double Velocity { get; set; }
        public double Acceleration { get; set; }
        public double Jerk { get; set; }

        public double Get(DataDynamicsType dynamics)
        {
            switch (dynamics)
            {
                case DataDynamicsType.Velocity: return Velocity;
                case DataDynamicsType.Acceleration: return Acceleration;
                case DataDynamicsType.Jerk: return Jerk;
                default: return Position;
            }
        }

        public void Set(DataDynamicsType dynamics, double value)
        {
            switch (dynamics)
            {
                case DataDynamicsType.Velocity: Velocity = value; break;
                case DataDynamicsType.Acceleration: Acceleration = value; break;
                case DataDynamicsType.Jerk: Jerk = value; break;
                default: Position = value; break;
            }
        }
    }

    /// <summary>
    /// The X, Y and Z axes of one scan head, of the stage, or of both combined.
    /// </summary>
    public class AxesData
    {
        public AxesData()
        {
            X = new AxisData();
            Y = new AxisData();
            Z = new AxisData();
        }

        public AxisData X { get; }
        public AxisData Y { get; }
        public AxisData Z { get; }

        public AxisData this[int axis] { get { return axis == 0 ? X : axis == 1 ? Y : Z; } }

        /// <summary>
        /// SqrtX2Y2 gives the norm of the x and y values, e.g. the path velocity; anything but a
        /// component or the norm gives NaN.
        /// </summary>
        public double Query(DataXYZType xyz, DataDynamicsType dynamics)
        {
            switch (xyz)
            {
                case DataXYZType.X: return X.Get(dynamics);
                case DataXYZType.Y: return Y.Get(dynamics);
                case DataXYZType.Z: return Z.Get(dynamics);
                case DataXYZType.SqrtX2Y2: return Math.Sqrt(X.Get(dynamics) * X.Get(dynamics) + Y.Get(dynamics) * Y.Get(dynamics));
                default: return double.NaN;
            }
        }
    }

    public class LaserData
    {
        public LaserData()
        {
            LaserOnDelays = new List<double>();
            LaserOffDelays = new List<double>();
        }

        public bool LaserToggle { get; set; }
        /// <summary>
        /// Delays in seconds from the start of the sample's cycle.
        /// </summary>
        public List<double> LaserOnDelays { get; set; }
        public List<double> LaserOffDelays { get; set; }
        public double LaserCntlParam1 { get; set; }
        public double LaserCntlParam2 { get; set; }
    }

    /// <summary>
    /// One sample of a trajectory: every scan head, the stage and the laser state at Time.
    /// </summary>
    public class DataTuple
    {
        public DataTuple(ZAxisType zAxis, int numScanners)
        {
            Scanner = new List<AxesData>();
            for (int i = 0; i < numScanners; i++)
            {
                Scanner.Add(new AxesData());
            }
            Stage = new AxesData();
            LaserData = new LaserData();
        }

        public List<AxesData> Scanner { get; }
        public AxesData Stage { get; }
        public LaserData LaserData { get; }
        public ulong JobFunction { get; set; }
        public ulong Index { get; set; }
        /// <summary>
        /// Position of an inserted sample within the cycle of Index; 0 for a recorded sample.
        /// </summary>
        public int SubIndex { get; set; }
        /// <summary>
        /// True for a sample inserted at a laser switch (accurate positions), not recorded.
        /// </summary>
        public bool Fake { get; set; }
        public int FileIndex { get; set; }
        /// <summary>
        /// Seconds from the first record of the file.
        /// </summary>
        public double Time { get; set; }
        /// <summary>
        /// Micrometres between two laser spots.
        /// </summary>
        public double SpotDistance { get; set; }

        public double QueryX(DataType dataType, DataTimeOrXType timeOrX, DataDynamicsType dynamics, int head)
        {
            if (timeOrX == DataTimeOrXType.Time)
            {
                return Time;
            }
            return QueryY(dataType, DataXYZType.X, dynamics, head, false);
        }

        /// <summary>
        /// The laser control parameters give the spot distance instead when spotDistance is set.
        /// Combined adds the stage to the scan head axis by axis; a head the sample lacks gives
        /// NaN.
        /// </summary>
        public double QueryY(DataType dataType, DataXYZType xyz, DataDynamicsType dynamics, int head, bool spotDistance)
        {
            switch (xyz)
            {
                case DataXYZType.None:
                case DataXYZType.NoData:
                    return double.NaN;
                case DataXYZType.Job:
                    return JobFunction;
                case DataXYZType.LaserControlParameter1:
                    return spotDistance ? SpotDistance : LaserData.LaserCntlParam1;
                case DataXYZType.LaserControlParameter2:
                    return spotDistance ? SpotDistance : LaserData.LaserCntlParam2;
            }
            if (dataType == DataType.Stage)
            {
                return Stage.Query(xyz, dynamics);
            }
            if (head < 0 || head >= Scanner.Count)
            {
                return double.NaN;
            }
            if (dataType == DataType.Scanner)
            {
                return Scanner[head].Query(xyz, dynamics);
            }
            double x = Scanner[head].X.Get(dynamics) + Stage.X.Get(dynamics);
            double y = Scanner[head].Y.Get(dynamics) + Stage.Y.Get(dynamics);
            switch (xyz)
            {
                case DataXYZType.X: return x;
                case DataXYZType.Y: return y;
                case DataXYZType.Z: return Scanner[head].Z.Get(dynamics) + Stage.Z.Get(dynamics);
                default: return Math.Sqrt(x * x + y * y);
            }
        }
    }
}
