using System.Xml.Serialization;

namespace Solsalix.SyncAxisConfig.Model.Entities
{
    /// <summary>Identifies what is connected to a head of a board; NONE is neither a scanner nor a stage.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public enum IdentifierNameType { NONE, Scanner1, Scanner2, Scanner3, Scanner4, Stage }

    [XmlType(Namespace = "syncAXIS")]
    public enum RTCConfigTypeBoardIdentificationMethod { SerialNumber, IPAddress }

    [XmlType(Namespace = "syncAXIS")]
    public enum ScanDeviceNameType { Scanner1, Scanner2, Scanner3, Scanner4 }

    [XmlType(Namespace = "syncAXIS")]
    public enum LogConfigTypeLoglevel { Trace, Debug, Info, Warn, Error, Critical, Off }

    [XmlType(Namespace = "syncAXIS")]
    public enum StageConfigTypeMonitoringLevel { Off, Warning, Error }

    [XmlType(Namespace = "syncAXIS")]
    public enum GeometryConfigTypeBlendMode { Off, On }

    [XmlType(Namespace = "syncAXIS")]
    public enum GeometryConfigTypeSplineMode { Off, On }

    /// <summary>The channels of the automatic laser control, in the order they are offered.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public enum ChannelType { AnalogOut1, AnalogOut2, HalfPeriod, PulseLength, SpotDistance }

    /// <summary>Laser port numbers 0..3, written as digits.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public enum LaserPortType
    {
        [XmlEnum("0")] _0,
        [XmlEnum("1")] _1,
        [XmlEnum("2")] _2,
        [XmlEnum("3")] _3
    }

    /// <summary>Element names of the commands of an RTC command sequence.</summary>
    [XmlType(Namespace = "syncAXIS", IncludeInSchema = false)]
    public enum ItemsChoiceType { Delay, SetLaserPinOut, SetAnalogOut1, SetAnalogOut2, SetExt1DigitalOut }
}
