/*
 * Holds the names and paths shared across the service. These cover the storage folder names, the
 * batch element and attribute names that CreateXML writes and ReadXML reads, and the tag names and
 * file locations used to load the reader definitions. Most are constants or fixed statics.
 * AppDestinationPathWithoutCase and INPUT_FILE_EXTENSION are filled at run time, by
 * CreateAppDirectory and by StartIndexing from configuration.
 */
using System;
using System.IO;
using System.Reflection;

namespace TellaNix
{
    class MessageClass
    {
        #region Declaration
        internal static string AppDestinationPathWithoutCase = "";
        internal static string CurrentCaseName = null;
        /// <summary>
        /// Empty until StartIndexing copies the FileType setting. It is used both as the
        /// Directory.GetFiles pattern in initiate and as the watcher filter, so it is a search
        /// pattern such as "*.xml", not a bare extension.
        /// </summary>
        public static string INPUT_FILE_EXTENSION=string.Empty;
        internal const string nsfFileExtension = ".nsf";
        internal const string GeneralReaderXmlFileName = "BRASATRO_Batch";
        internal const string CloudReaderXmlFile = "CloudReaderXmlFile";
        internal const string RootStorageFolderName = "BRASATRO";
        internal const string StorageFolderName = "MailXaminer";
        #endregion

        #region Generate XML
        /// <summary>
        /// ReadXML matches these names exactly. Renaming one stops files written under the old name
        /// from being read, including the throttling keys as they are spelled here.
        /// </summary>
        internal class XMLElementNames
        {
            internal static string NamespaceValue = "http://www.watcher.example/";
            internal static string NamespaceName = "PrinoVex";
            internal static string XMLFileName = MessageClass.GeneralReaderXmlFileName;
            /// <summary>
            /// The batch root element reuses the storage folder name.
            /// </summary>
            internal static string RootNode = MessageClass.RootStorageFolderName;
            internal static string RoolNode2 = "CaseFiles";
            internal static string Elements1 = "File_Details";
            internal static string FileName = "FileName";
            internal static string Scan_Type = "ScanType";
            internal static string Status = "Status";
            internal static string CaseId = "CaseId";
            internal static string CaseName = "CaseName";
            internal static string FileCount = "FileCount";
            internal static string CloudXMLFileName = "BRASATRO_Cloud_Batch";
            internal static string CloudElements1 = "User_Details";
            internal static string UserName = "UserName";
            internal static string Password = "Password";
            internal static string PortNumber = "PortNumber";
            internal static string HostName = "HostName";
            internal static string ThrottlongBPS = "ThrottlongBPS";
            internal static string ThrottlongPercent = "ThrottlongPercent";
            internal static string ReaderName = "ReaderName";
            internal static string Date_To = "FilterDateTo";
            internal static string Date_From = "FilterDateFrom";
            internal static string DeserializePath = "DeserializePath";
        }
        #endregion

        internal class Reader
        {
            //Static Variable
            internal static string READER_TYPE_TAGE = "ReaderType";
            internal static string HOST_NAME_TAGE = "HostName";
            internal static string PORT_NUMBER_TAGE = "PortNumber";
            internal static string TAG_NAME = "Reader";
            internal static string CATEGORY_TAG_NAME = "Category";
            internal static string CATEGORY_ATTR_NAME = "Name";
            internal static string NAME = "Name";
            internal static string EXTENSIONS = "Extensions";
            internal static string DLL = "Dll";
            internal static string VERSION = "Version";
            internal static string Description = "Description";
            internal static string Category = "Category";
            internal static string CLASS_NAME = "ClassName";
            /// <summary>
            /// These paths are computed once, at type initialization, from the folder of the
            /// running assembly rather than the working directory.
            /// </summary>
            internal static string XML_File_PATH = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\XML\\Reader.xml";
            internal static string ICON_PATH = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Images\\";
            internal static string XML_File_NAME = "Reader.xml";
            internal static string DLL_PATH = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\";
        }
    }
}
