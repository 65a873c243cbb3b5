/*
 * Holds one case's settings and state as plain internal fields, with no logic or validation of its
 * own.
 */
namespace TellaNix
{
    class CaseDetails
    {
        internal int CaseID;
        internal string FileName;
        internal string ScanType;
        internal string Status;
        internal string CaseName;
        internal string ReaderName;
        internal string XmlFilePath;
        internal string CurrFileCount;
        internal bool IsCloudReader;
        internal string UserName;
        internal string Password;
        internal string HostName;
        internal int PortNumber;
        internal long ThrottlingBPS;
        internal float ThrottlingPercent;
        /// <summary>
        /// Both filter dates are kept as unparsed strings, so no date format is checked here.
        /// </summary>
        internal string ToFilterDate;
        internal string FromFilterDate;
        internal string DeserializePath;

        /// <summary>
        /// The constructor assigns nothing, so string fields start null, numeric fields start at
        /// zero and IsCloudReader starts false until a caller sets them.
        /// </summary>
        public CaseDetails()
        {
        }
    }
}
