/*
 * Describes the boards configuration. It says how boards are searched on the network, lists the
 * RTC6 boards with the identifier assigned to each of their two heads, and stores the
 * identification method and a program file directory. InitNew always overwrites the directory but
 * calls EnsureBoardTypes, which adds the default board only when no board exists. Calling it on a
 * loaded configuration therefore keeps the boards that are already there.
 */
using System.Xml.Serialization;

namespace Solsalix.SyncAxisConfig.Model.Entities
{
    [XmlType(Namespace = "syncAXIS")]
    public class RTCConfigType : EntityBase
    {
        private EthSearchType ethSearch;
        private RTCConfigTypeBoards boards;
        private RTCConfigTypeBoardIdentificationMethod boardIdentificationMethod;
        private string programFileDirectory;

        public EthSearchType EthSearch { get { return ethSearch; } set { Set(ref ethSearch, value); } }
        public RTCConfigTypeBoards Boards { get { return boards; } set { Set(ref boards, value); } }
        /// <summary>
        /// XmlAttribute writes the enum member's name as the attribute value. There is no
        /// DefaultValue, so the attribute is always written.
        /// </summary>
        [XmlAttribute] public RTCConfigTypeBoardIdentificationMethod BoardIdentificationMethod { get { return boardIdentificationMethod; } set { Set(ref boardIdentificationMethod, value); } }
        [XmlAttribute] public string ProgramFileDirectory { get { return programFileDirectory; } set { Set(ref programFileDirectory, value); } }

        /// <summary>Fills in the defaults: one board with a scanner on head A and the stage on head B.</summary>
        public RTCConfigType InitNew()
        {
            // Replaces any directory that was already set; "." is a relative path.
            ProgramFileDirectory = ".";
            EnsureBoardTypes();
            return this;
        }

        /// <summary>
        /// Makes sure the board list exists and holds at least one board, a scanner on head A and
        /// the stage on head B.
        /// </summary>
        public void EnsureBoardTypes()
        {
            if (Boards == null) Boards = new RTCConfigTypeBoards();
            // Both a null array and an empty array get the single default board. An array of two
            // boards, for example, is left untouched.
            if (Boards.RTC6 == null || Boards.RTC6.Length == 0)
                Boards.RTC6 = new[] { new BoardType { HeadA = IdentifierNameType.Scanner1, HeadB = IdentifierNameType.Stage } };
        }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class RTCConfigTypeBoards : EntityBase
    {
        private BoardType[] rtc6;

        /// <summary>
        /// Each board is written as a repeated RTC6 element directly inside Boards.
        /// </summary>
        [XmlElement("RTC6")] public BoardType[] RTC6 { get { return rtc6; } set { Set(ref rtc6, value); } }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class BoardType : EntityBase
    {
        private IdentifierNameType headA;
        private IdentifierNameType headB;

        [XmlAttribute] public IdentifierNameType HeadA { get { return headA; } set { Set(ref headA, value); } }
        [XmlAttribute] public IdentifierNameType HeadB { get { return headB; } set { Set(ref headB, value); } }
    }

    /// <summary>How the boards are searched on the network: by broadcast, an IP range or an IP list.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class EthSearchType : EntityBase
    {
        /// <summary>
        /// The three search methods are independent properties. These types do not require exactly
        /// one of them to be set.
        /// </summary>
        private BroadcastType broadcast;
        private IPScanType ipScan;
        private IPListType ipList;

        public BroadcastType Broadcast { get { return broadcast; } set { Set(ref broadcast, value); } }
        public IPScanType IPScan { get { return ipScan; } set { Set(ref ipScan, value); } }
        public IPListType IPList { get { return ipList; } set { Set(ref ipList, value); } }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class BroadcastType : EntityBase
    {
        private string ip;
        private string netMask;

        [XmlAttribute] public string IP { get { return ip; } set { Set(ref ip, value); } }
        [XmlAttribute] public string NetMask { get { return netMask; } set { Set(ref netMask, value); } }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class IPScanType : EntityBase
    {
        private string startIp;
        private string endIp;

        [XmlAttribute] public string StartIp { get { return startIp; } set { Set(ref startIp, value); } }
        [XmlAttribute] public string EndIp { get { return endIp; } set { Set(ref endIp, value); } }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class IPListType : EntityBase
    {
        private string[] ipAddress;

        /// <summary>
        /// Each address is written as a repeated IPAddress element. The strings are stored without
        /// checking that they are addresses.
        /// </summary>
        [XmlElement("IPAddress")] public string[] IPAddress { get { return ipAddress; } set { Set(ref ipAddress, value); } }
    }
}
