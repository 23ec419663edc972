/*
 * Reads one record of scanner positions, an optional stage position, laser on and off delays, two
 * channel values and a command count from a binary stream, and turns it into a DataTuple.
 * FromBinary reads the fields in a fixed order that depends on the scanner count, which axis
 * carries Z, whether a stage is present and whether the older single-delay layout is used. It
 * returns null at end of data. ToDataTuple works out the laser state from the delay counts and
 * carries it in a static field shared by all records, so records must be converted in stream order
 * and ResetLaserState called before each new file.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace TrajectoryViewer.Model
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RawDataTuple
    {
        /// <summary>
        /// One entry per scanner; ScannerZ is always allocated but stays zero unless the scanner
        /// carries the Z axis.
        /// </summary>
        public double[] ScannerX;
        public double[] ScannerY;
        public double[] ScannerZ;
        /// <summary>
        /// Stage values stay zero when the record has no stage.
        /// </summary>
        public double StageX;
        public double StageY;
        public double StageZ;
        /// <summary>
        /// Only the lengths of the two delay arrays matter for the laser state worked out in
        /// ToDataTuple.
        /// </summary>
        public double[] LaserOnDelays;
        public double[] LaserOffDelays;
        public double ActiveChannel0;
        public double ActiveChannel1;
        public ulong CommandCount;
        /// <summary>
        /// Laser state of the last converted record, kept when its on and off delay counts are
        /// equal.
        /// </summary>
        private static bool _lastToggle;
        /// <summary>
        /// Starts the next file with the laser off.
        /// </summary>
        public static void ResetLaserState() { _lastToggle = false; }
        /// <summary>
        /// Set from the caller's lineNumber and copied to the DataTuple.
        /// </summary>
        ulong Index;


        public static RawDataTuple? FromBinary(BinaryReader reader, ulong lineNumber, ZAxisType zAxis, bool hasStage, int numScanners, bool preSCS = false)
        {
            // Fewer than five bytes left counts as end of data; a longer but still partial record
            // is caught by the EndOfStreamException handler below.
            if (reader.BaseStream.Length - reader.BaseStream.Position < 5)
            {
                return null;
            }
            var rawDataTuple = new RawDataTuple();
            try
            {
                rawDataTuple.ScannerX = new double[numScanners];
                rawDataTuple.ScannerY = new double[numScanners];
                rawDataTuple.ScannerZ = new double[numScanners];
                // Per scanner the order is X, Y, then Z only for scanner Z; two scanners with
                // scanner Z read six doubles.
                for (int i = 0; i < numScanners; i++)
                {
                    rawDataTuple.ScannerX[i] = reader.ReadDouble();
                    rawDataTuple.ScannerY[i] = reader.ReadDouble();
                    if (zAxis == ZAxisType.Scanner)
                    {
                        rawDataTuple.ScannerZ[i] = reader.ReadDouble();
                    }
                }

                if (hasStage)
                {
                    rawDataTuple.StageX = reader.ReadDouble();
                    rawDataTuple.StageY = reader.ReadDouble();
                    if (zAxis == ZAxisType.Stage)
                    {
                        rawDataTuple.StageZ = reader.ReadDouble();
                    }
                }
                // The older layout always holds exactly one on value and one off value, where zero
                // or a negative value means no delay and gives an empty array.
                if (preSCS)
                {
                    double onDelays = reader.ReadDouble();
                    if (onDelays > 0)
                    {
                        rawDataTuple.LaserOnDelays = new double[1];
                        rawDataTuple.LaserOnDelays[0] = onDelays;
                    }
                    else
                    {
                        rawDataTuple.LaserOnDelays = new double[0];
                    }
                    double offDelays = reader.ReadDouble();
                    if (offDelays > 0)
                    {
                        rawDataTuple.LaserOffDelays = new double[1];
                        rawDataTuple.LaserOffDelays[0] = offDelays;
                    }
                    else
                    {
                        rawDataTuple.LaserOffDelays = new double[0];
                    }

                } else {
                    // The newer layout stores an Int32 count before each list of doubles.
                    int numOn = ReadDelayCount(reader);
                    rawDataTuple.LaserOnDelays = new double[numOn];
                    for (int i = 0; i < numOn; i++)
                    {
                        rawDataTuple.LaserOnDelays[i] = reader.ReadDouble();
                    }
                    int numOff = ReadDelayCount(reader);
                    rawDataTuple.LaserOffDelays = new double[numOff];
                    for (int i = 0; i < numOff; i++)
                    {
                        rawDataTuple.LaserOffDelays[i] = reader.ReadDouble();
                    }
                    // Only the first off delay is checked, and a zero there clears the whole list.
                    if (numOff > 0 && rawDataTuple.LaserOffDelays[0] == 0)
                    {
                        //if there's one off delay equal to 0 then this is the off firesignal and should be ignored
                        rawDataTuple.LaserOffDelays = new double[0];
                    }
                }
                // These trailing fields are read in both layouts.
                rawDataTuple.ActiveChannel0 = reader.ReadDouble();
                rawDataTuple.ActiveChannel1 = reader.ReadDouble();
                rawDataTuple.CommandCount = reader.ReadUInt64();
                rawDataTuple.Index = lineNumber;
            }
            catch (EndOfStreamException)
            {
                // A partial record is dropped and the reader is left partway through it.
                Console.WriteLine("EndOfStream Exception");
                return null;
            }

            return rawDataTuple;
        }

        /// <summary>
        /// Rejects a negative count or one needing more doubles than bytes remain; with 40 bytes
        /// left at most 5 pass, so a corrupt count cannot allocate a huge array. The throw leads to
        /// the null return in FromBinary.
        /// </summary>
        private static int ReadDelayCount(BinaryReader reader)
        {
            int count = reader.ReadInt32();
            long remaining = reader.BaseStream.Length - reader.BaseStream.Position;
            if (count < 0 || count > remaining / sizeof(double))
            {
                throw new EndOfStreamException();
            }
            return count;
        }

        /// <summary>
        /// Indexes the arrays with numScanners, so it must not exceed the count given to
        /// FromBinary.
        /// </summary>
        public DataTuple ToDataTuple(ZAxisType zAxis, int numScanners)
        {
            var dataTuple = new DataTuple(zAxis, numScanners);
            dataTuple.LaserData.LaserToggle = _lastToggle;
            for(int i=0; i< numScanners; i++)
            {
                dataTuple.Scanner[i].X.Position = ScannerX[i];
                dataTuple.Scanner[i].Y.Position = ScannerY[i];
                if (zAxis == ZAxisType.Scanner)
                    dataTuple.Scanner[i].Z.Position = ScannerZ[i];
            }
            dataTuple.Stage.X.Position = StageX;
            dataTuple.Stage.Y.Position = StageY;
            if (zAxis == ZAxisType.Stage)
                dataTuple.Stage.Z.Position = StageZ;
            dataTuple.LaserData.LaserOnDelays = LaserOnDelays.ToList();
            dataTuple.LaserData.LaserOffDelays = LaserOffDelays.ToList();
            int lengthOnDelays = 0;
            if (dataTuple.LaserData.LaserOnDelays != null && dataTuple.LaserData.LaserOnDelays.Count > 0)
            {
                lengthOnDelays = dataTuple.LaserData.LaserOnDelays.Count;
            }
            int lengthOffDelays = 0;
            if (dataTuple.LaserData.LaserOffDelays != null && dataTuple.LaserData.LaserOffDelays.Count > 0)
            {
                lengthOffDelays = dataTuple.LaserData.LaserOffDelays.Count;
            }
            // More on delays than off delays turns the laser on and fewer turns it off; one of
            // each keeps the previous state.
            if (lengthOnDelays > lengthOffDelays)
                dataTuple.LaserData.LaserToggle = true;
            if (lengthOnDelays < lengthOffDelays)
                dataTuple.LaserData.LaserToggle = false;
            // Saved so the next record can inherit it when its counts are equal.
            _lastToggle = dataTuple.LaserData.LaserToggle;
            dataTuple.LaserData.LaserCntlParam1 = ActiveChannel0;
            dataTuple.LaserData.LaserCntlParam2 = ActiveChannel1;
            // The command count is stored as JobFunction.
            dataTuple.JobFunction = CommandCount;
            dataTuple.Index = Index;

            return dataTuple;
        }
    }
}
