using System.Collections.Generic;

namespace contentStar
{
    /// <summary>
    /// One bank of fields shared by the projects that name it
    /// </summary>
    public class GlobalFields
    {
        public string m_titleID = ""; // Xbox 360 title ID

        // PS3 content ID parts, the third part comes from each project
        public string m_UScontentIDFirst = "";
        public string m_UScontentIDSecond = "";
        public string m_EUcontentIDFirst = "";
        public string m_EUcontentIDSecond = "";
        public string m_JPNcontentIDFirst = "";
        public string m_JPNcontentIDSecond = "";

        // PS4 content ID parts
        public string m_PS4UScontentIDFirst = "";
        public string m_PS4UScontentIDSecond = "";
        public string m_PS4EUcontentIDFirst = "";
        public string m_PS4EUcontentIDSecond = "";
        public string m_PS4JPNcontentIDFirst = "";
        public string m_PS4JPNcontentIDSecond = "";
    } // GlobalFields

    /// <summary>
    /// Keeps the banks of global fields by name
    /// </summary>
    public class GlobalFieldsManager
    {
        private static GlobalFieldsManager ms_instance = new GlobalFieldsManager();

        public Dictionary<string, GlobalFields> m_banks = new Dictionary<string, GlobalFields>(); // filled by the caller

        /// <summary>
        /// The one shared manager
        /// </summary>
        public static GlobalFieldsManager GetInstance
        {
            get
            {
                return ms_instance;
            }
        }

        /// <summary>
        /// Checks whether a bank of the given name exists
        /// </summary>
        /// <param name="bankName">Bank name</param>
        /// <returns>True if the bank exists</returns>
        public bool globalFieldBankExists(string bankName)
        {
            return m_banks.ContainsKey(bankName);
        }

        /// <summary>
        /// Gets the fields of the given bank
        /// </summary>
        /// <param name="bankName">Bank name, blank if not used</param>
        /// <returns>The bank's fields, or empty fields when there is no such bank</returns>
        public GlobalFields getGlobalFieldsFromBank(string bankName)
        {
            GlobalFields fields;
            if (!m_banks.TryGetValue(bankName, out fields))
            {
                fields = new GlobalFields();
            }
            return fields;
        }
    } // GlobalFieldsManager
}
