/*
 * Holds the I/O initialisation section: the default outputs plus two RTC command sequences, one
 * for laser init and one for laser shutdown. A sequence is written as a mixed run of command
 * elements, with each element's name taken from the parallel ItemsElementName array, so both
 * arrays must keep the same length and order. The value types carry a fixed Format text that has
 * only a getter, so XmlSerializer does not write it.
 */
using System.Xml.Serialization;

namespace Solsalix.SyncAxisConfig.Model.Entities
{
    [XmlType(Namespace = "syncAXIS")]
    public class IOInitialisationConfigType : EntityBase
    {
        private IOInitialisationConfigTypeDefaultOutputs defaultOutputs;
        private RtcCommandSeqType laserInitSequence;
        private RtcCommandSeqType laserShutdownSequence;

        public IOInitialisationConfigTypeDefaultOutputs DefaultOutputs { get { return defaultOutputs; } set { Set(ref defaultOutputs, value); } }
        public RtcCommandSeqType LaserInitSequence { get { return laserInitSequence; } set { Set(ref laserInitSequence, value); } }
        public RtcCommandSeqType LaserShutdownSequence { get { return laserShutdownSequence; } set { Set(ref laserShutdownSequence, value); } }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class IOInitialisationConfigTypeDefaultOutputs : EntityBase
    {
        private AnalogOutType analogOut1;
        private AnalogOutType analogOut2;
        private LaserPinOutType laserPinOut;

        public AnalogOutType AnalogOut1 { get { return analogOut1; } set { Set(ref analogOut1, value); } }
        public AnalogOutType AnalogOut2 { get { return analogOut2; } set { Set(ref analogOut2, value); } }
        public LaserPinOutType LaserPinOut { get { return laserPinOut; } set { Set(ref laserPinOut, value); } }
    }

    /// <summary>
    /// A sequence of RTC commands; ItemsElementName names the command of the item at the same
    /// index of Items.
    /// </summary>
    [XmlType(Namespace = "syncAXIS")]
    public class RtcCommandSeqType : EntityBase
    {
        private object[] items;
        private ItemsChoiceType[] itemsElementName;

        /// <summary>
        /// SetAnalogOut1 and SetAnalogOut2 both map to AnalogOutType, so the item's type cannot
        /// pick the element name. For example, Items[1] holding an AnalogOutType with
        /// ItemsElementName[1] = SetAnalogOut2 is written as a SetAnalogOut2 element.
        /// </summary>
        [XmlElement("Delay", typeof(Duration))]
        [XmlElement("SetLaserPinOut", typeof(LaserPinOutType))]
        [XmlElement("SetAnalogOut1", typeof(AnalogOutType))]
        [XmlElement("SetAnalogOut2", typeof(AnalogOutType))]
        [XmlElement("SetExt1DigitalOut", typeof(DigitalOutType))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items { get { return items; } set { Set(ref items, value); } }

        /// <summary>
        /// This array is not written as its own element; the serializer reads it only as the choice
        /// identifier of Items. Set compares arrays by reference, so changing an entry inside the
        /// existing array raises no PropertyChanged.
        /// </summary>
        [XmlIgnore]
        public ItemsChoiceType[] ItemsElementName { get { return itemsElementName; } set { Set(ref itemsElementName, value); } }
    }

    /// <summary>Analog output value, normalised to 0..1.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class AnalogOutType : EntityBase
    {
        private double value;
        /// <summary>
        /// The field is written as this.value because the setter's implicit value parameter hides
        /// the field of the same name.
        /// </summary>
        [XmlText] public double Value { get { return value; } set { Set(ref this.value, value); } }
        public string Format { get { return "0..1"; } }
    }

    /// <summary>Value of the laser pins 0..3, decimal or hexadecimal (0x).</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class LaserPinOutType : EntityBase
    {
        private string value;
        /// <summary>
        /// Kept as text, so a hexadecimal entry such as "0x3" survives a round trip unchanged. The
        /// 0..3 range is not checked here.
        /// </summary>
        [XmlText] public string Value { get { return value; } set { Set(ref this.value, value); } }
        public string Format { get { return "0..3 (dec/hex)"; } }
    }

    /// <summary>Digital output value with optional mask, decimal or hexadecimal (0x).</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class DigitalOutType : EntityBase
    {
        private string value;
        private string mask;

        [XmlAttribute] public string Value { get { return value; } set { Set(ref this.value, value); } }
        /// <summary>
        /// When Mask is null it is left out of the element, because XmlSerializer skips null string
        /// attributes.
        /// </summary>
        [XmlAttribute] public string Mask { get { return mask; } set { Set(ref mask, value); } }
        public string Format { get { return "dec/hex"; } }
    }
}
