using System;
using System.Xml.Serialization;
using ContentStar;

namespace contentStar
{
    /// <summary>
    /// PS3 part of the project XML
    /// </summary>
    [Serializable()]
    public class Ps3Data
    {
        [XmlElement("USContentIDThird")]
        public string m_UScontentIDThird = "";

        [XmlElement("EUContentIDThird")]
        public string m_EUcontentIDThird = "";

        [XmlElement("JPNContentIDThird")]
        public string m_JPNcontentIDThird = "";
    }

    /// <summary>
    /// PS4 part of the project XML
    /// </summary>
    [Serializable()]
    public class Ps4Data
    {
        [XmlElement("USContentIDThird")]
        public string m_UScontentIDThird = "";

        [XmlElement("EUContentIDThird")]
        public string m_EUcontentIDThird = "";

        [XmlElement("JPNContentIDThird")]
        public string m_JPNcontentIDThird = "";

        [XmlElement("RpfDivisionThreshold")]
        public long m_rpfDivisionThreshold = Globals.MAX_SIZE_PER_RPF;
    }

    /// <summary>
    /// Xbox 360 part of the project XML
    /// </summary>
    [Serializable()]
    public class XboxData
    {
        [XmlElement("OfferingID")]
        public string m_offeringID = "";
    }

    /// <summary>
    /// PC part of the project XML, shared by Win32 and Win64
    /// </summary>
    [Serializable()]
    public class PCData
    {
        [XmlElement("RpfDivisionThreshold")]
        public long m_rpfDivisionThreshold = Globals.MAX_SIZE_PER_RPF;
    }

    /// <summary>
    /// Xbox One part of the project XML
    /// </summary>
    [Serializable()]
    public class CXboxOneData
    {
        [XmlElement("RpfDivisionThreshold")]
        public long m_rpfDivisionThreshold = Globals.MAX_SIZE_PER_RPF;
    }
}
