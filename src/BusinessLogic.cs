/*
 * Turns parsed batch entries into per-reader XML batch files and sets up the storage folders. The
 * constructor loads a map from reader name to extension pattern out of an encrypted reader
 * definition file. CreateXML uses that map to choose each output file's extension.
 * CreateAppDirectory builds a two-level folder under the common application data folder and
 * publishes its path through a static field. Every method catches and logs its own exceptions, so
 * callers see a false result or an empty or partly filled map rather than a throw.
 */
using CDT.MailExaminerCommon;
using Logger;
using System;
using System.Collections;
using System.Collections.Generic;
using static System.Environment;
using System.IO;
using System.Xml;

namespace TellaNix
{
    class BusinessLogic
    {
        private const string CLASS_NAME = nameof(CaseFilesDetails);
        private ExceptionLogger m_objLogFile;
        /// <summary>
        /// Filled once by the constructor and only read afterwards by CreateXML. A value is null
        /// when the reader entry had no Extensions attribute.
        /// </summary>
        private Dictionary<string, string> m_objReaderDic;

        public BusinessLogic()
        {
            m_objLogFile = new ExceptionLogger("BusinessLogic");
            string methodName = "BusinessLogic [CTOR]";
            try
            {
                // GetAllReaderList logs its own failures and still returns its map, so this catch
                // only sees errors raised outside it.
                m_objReaderDic = this.GetAllReaderList();
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, exp);
            }
        }

        public bool CreateAppDirectory()
        {
            string methodName = "CreateAppDirectory";
            bool blnResult = false;
            try
            {
                //For main application folder i.e BRASATRO
                string rootPathWithoutCase = Path.Combine(GetFolderPath(SpecialFolder.CommonApplicationData), MessageClass.RootStorageFolderName);
                // Directory.CreateDirectory also succeeds on an existing folder, so these Exists
                // checks only skip a redundant call.
                if (!Directory.Exists(rootPathWithoutCase))
                {
                    Directory.CreateDirectory(rootPathWithoutCase);
                }
                //For Individual App directory like MailXaminer
                rootPathWithoutCase = rootPathWithoutCase.TrimEnd('\\') + "\\" + MessageClass.StorageFolderName;
                if (!Directory.Exists(rootPathWithoutCase))
                {
                    Directory.CreateDirectory(rootPathWithoutCase);
                }
                // Set only after both folders exist. If either creation throws, the static path
                // keeps its previous value (empty at start) and the method returns false.
                MessageClass.AppDestinationPathWithoutCase = rootPathWithoutCase;
                blnResult = true;
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, exp);
                blnResult = false;
            }
            return blnResult;
        }

        /// <summary>
        /// Writes one XML document per reader key into p_caseDirectory. Each holds a root element
        /// with a namespace attribute, a CaseFiles element, and one child per entry: File_Details
        /// for file readers, User_Details for cloud readers. Returns false without writing when the
        /// map is empty or the directory is missing. After logging, it also returns false if any
        /// step throws, and documents already saved for earlier keys stay on disk.
        /// </summary>
        internal bool CreateXML(string p_caseDirectory, Dictionary<string, ArrayList> p_inputFiles)
        {
            string methodName = "createXML";
            bool blnResult = false;
            XmlDocument xmlDocument = null;
            XmlNode rootNode = null;
            XmlElement rootElement = null;
            XmlNode node2 = null;
            XmlElement child1 = null;
            string strXmlFile = string.Empty;
            string strXmlFileName = null;
            string strExt = string.Empty;
            int iCount = 0;

            try
            {
                if (p_inputFiles.Count == 0 || !Directory.Exists(p_caseDirectory))
                {
                    return false;
                }
                strXmlFileName = MessageClass.XMLElementNames.XMLFileName;
                //Traverse ReaderName(Key) wise files detail
                foreach (string sKey in p_inputFiles.Keys)
                {
                    //XMl document instance for ReaderName(Key) wise Files
                    xmlDocument = new XmlDocument();
                    //Create Root Nodes
                    rootElement = xmlDocument.CreateElement(MessageClass.XMLElementNames.RootNode);
                    rootElement.SetAttribute(MessageClass.XMLElementNames.NamespaceName, MessageClass.XMLElementNames.NamespaceValue);
                    rootNode = xmlDocument.AppendChild(rootElement);
                    rootElement = xmlDocument.CreateElement(MessageClass.XMLElementNames.RoolNode2);
                    node2 = rootNode.AppendChild(rootElement);
                    // The suffix counter and the extension restart for each reader, so a reader
                    // missing from the map gets no extension.
                    iCount = 0;
                    strExt = string.Empty;
                    // The foreach casts each ArrayList item to CaseDetails. An item of another
                    // type throws InvalidCastException, which ends the whole method through the
                    // outer catch.
                    foreach (CaseDetails objCaseDetails in p_inputFiles[sKey])
                    {
                        if (!objCaseDetails.IsCloudReader)
                        {
                            // create child element for each Reader
                            child1 = xmlDocument.CreateElement(MessageClass.XMLElementNames.Elements1);
                            node2.AppendChild(child1);

                            //Save file details in child element
                            child1.SetAttribute(MessageClass.XMLElementNames.FileName, objCaseDetails.FileName);
                            child1.SetAttribute(MessageClass.XMLElementNames.Scan_Type, objCaseDetails.ScanType);
                            child1.SetAttribute(MessageClass.XMLElementNames.Status, objCaseDetails.Status);
                            child1.SetAttribute(MessageClass.XMLElementNames.CaseName, objCaseDetails.CaseName);
                            child1.SetAttribute(MessageClass.XMLElementNames.ReaderName, objCaseDetails.ReaderName);
                            child1.SetAttribute(MessageClass.XMLElementNames.CaseId, objCaseDetails.CaseID.ToString());

                            // strExt is reassigned for every matching entry, so when a key holds
                            // both file and cloud entries, the last one decides the extension.
                            if (m_objReaderDic.ContainsKey(sKey))
                            {
                                strExt = m_objReaderDic[sKey];
                                // A catch-all pattern cannot serve as a file extension, so three
                                // reader names get fixed ones. Any other name keeps "*.*", which
                                // the trim after the loop reduces to ".".
                                if (strExt.Equals("*.*"))
                                {
                                    if (sKey.Equals("Mozilla Thunderbird"))
                                    {
                                        strExt = ".thunderbird";
                                    }
                                    else if (sKey.Equals("Sea Monkey"))
                                    {
                                        strExt = ".cmonkey";
                                    }
                                    else if (sKey.Equals("MBOX"))
                                    {
                                        strExt = ".mbox";
                                    }
                                }
                                // A reader listed without an Extensions attribute has a null value
                                // here, so its name becomes the extension: a key "EML" gives
                                // ".EML".
                                if(string.IsNullOrEmpty(strExt))
                                {
                                    strExt = "." + sKey;
                                }
                            }
                        }
                        else
                        {
                            // create child element for each Reader
                            child1 = xmlDocument.CreateElement(MessageClass.XMLElementNames.CloudElements1);
                            node2.AppendChild(child1);

                            //Save file details in child element
                            child1.SetAttribute(MessageClass.XMLElementNames.UserName, objCaseDetails.UserName);
                            child1.SetAttribute(MessageClass.XMLElementNames.Password, objCaseDetails.Password);
                            child1.SetAttribute(MessageClass.XMLElementNames.HostName, objCaseDetails.HostName);
                            child1.SetAttribute(MessageClass.XMLElementNames.PortNumber, objCaseDetails.PortNumber.ToString());
                            child1.SetAttribute(MessageClass.XMLElementNames.ReaderName, objCaseDetails.ReaderName);
                            child1.SetAttribute(MessageClass.XMLElementNames.ThrottlongBPS, objCaseDetails.ThrottlingBPS.ToString());
                            child1.SetAttribute(MessageClass.XMLElementNames.ThrottlongPercent, objCaseDetails.ThrottlingPercent.ToString());
                            child1.SetAttribute(MessageClass.XMLElementNames.Scan_Type, objCaseDetails.ScanType);
                            child1.SetAttribute(MessageClass.XMLElementNames.Status, objCaseDetails.Status);
                            child1.SetAttribute(MessageClass.XMLElementNames.CaseName, objCaseDetails.CaseName);
                            child1.SetAttribute(MessageClass.XMLElementNames.Date_To, objCaseDetails.ToFilterDate);
                            child1.SetAttribute(MessageClass.XMLElementNames.Date_From, objCaseDetails.FromFilterDate);
                            child1.SetAttribute(MessageClass.XMLElementNames.DeserializePath, objCaseDetails.DeserializePath);
                            child1.SetAttribute(MessageClass.XMLElementNames.CaseId, objCaseDetails.CaseID.ToString());

                            if (m_objReaderDic.ContainsKey(sKey))
                            {
                                // Cloud entries get a fixed extension, but only for readers
                                // present in the map. Otherwise strExt keeps whatever an earlier
                                // entry of this key set.
                                strExt = ".cloud";
                            }
                        }
                    }
                    // Removes asterisks from both ends of the pattern, so a map value of "*.pst"
                    // yields ".pst". The file is then named from XMLFileName plus that extension.
                    strExt = strExt.Trim('*');

                    strXmlFile = (p_caseDirectory + "\\" + strXmlFileName + strExt);
                    // Never overwrites an earlier batch file. If BRASATRO_Batch.pst exists, the
                    // next name is BRASATRO_Batch_1xml.pst, then BRASATRO_Batch_2xml.pst.
                    while (File.Exists(strXmlFile))
                    {
                        strXmlFile = p_caseDirectory + "\\" + strXmlFileName + "_" + (++iCount) + "xml" + strExt;
                    }
                    xmlDocument.Save(strXmlFile);
                }
                blnResult = true;
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, exp);
                blnResult = false;
            }
            finally
            {
                methodName = null;
                xmlDocument = null;
                rootNode = null;
                rootElement = null;
                node2 = null;
                child1 = null;
                strXmlFile = null;
                strXmlFileName = null;
            }
            return blnResult;
        }

        /// <summary>
        /// Builds the reader name to extension map from the file at XML_File_PATH, decrypted
        /// through FileProtection. Readers are only collected when the first Category element has a
        /// Name attribute; without one, or with no Category at all, the map comes back empty. Each
        /// Reader element then adds its Name and Extensions attributes, either of which may be
        /// null.
        /// </summary>
        internal Dictionary<string,string> GetAllReaderList()
        {
            string strReaderName = null;
            string strReaderExtension = null;
            Dictionary<string, string> _objreaderDic = null;
            try
            {
                _objreaderDic = new Dictionary<string, string>();
                FileProtection objFileProtection = new FileProtection();
                string strReaderXml = objFileProtection.DecryptXMLFile(MessageClass.Reader.XML_File_PATH);

                // The decrypt call returns the XML text itself. An empty result leaves
                // the map empty.
                if (!string.IsNullOrEmpty(strReaderXml))
                {
                    XmlDocument objReaderXmlDocument = new XmlDocument();
                    // With no resolver, external DTDs or entities referenced by the decrypted text
                    // are not fetched.
                    objReaderXmlDocument.XmlResolver = null;
                    objReaderXmlDocument.LoadXml(strReaderXml);

                    //Get all Category Nodes from xml file
                    XmlNodeList colCategories = objReaderXmlDocument.GetElementsByTagName(MessageClass.Reader.CATEGORY_TAG_NAME);
                    if (colCategories != null && colCategories.Count > 0 &&
                      colCategories[0].Attributes[MessageClass.Reader.CATEGORY_ATTR_NAME] != null)
                    {
                        //Get value of Attribute named 'Name'
                        string strCategoryName = colCategories[0].Attributes[MessageClass.Reader.CATEGORY_ATTR_NAME].Value;

                        // Get Files readers
                        XmlNodeList colReadersNode = objReaderXmlDocument.GetElementsByTagName(MessageClass.Reader.TAG_NAME);
                        if (colReadersNode != null && colReadersNode.Count > 0)
                        {
                            foreach (XmlNode objReaderNode in colReadersNode)
                            {
                                // GetElementsByTagName already filters by this name, so the check
                                // only guards against a null entry.
                                if (objReaderNode != null && objReaderNode.Name == MessageClass.Reader.TAG_NAME)
                                {
                                    strReaderName = null;
                                    strReaderExtension = null;
                                    if (objReaderNode.Attributes[MessageClass.Reader.NAME] != null)
                                    {
                                        strReaderName = objReaderNode.Attributes[MessageClass.Reader.NAME].Value;
                                    }
                                    if (objReaderNode.Attributes[MessageClass.Reader.EXTENSIONS] != null)
                                    {
                                        strReaderExtension = objReaderNode.Attributes[MessageClass.Reader.EXTENSIONS].Value;
                                    }
                                    // Dictionary.Add throws on a duplicate name and on a null
                                    // name. Either one ends the loop, and the catch below returns
                                    // the readers added so far.
                                    _objreaderDic.Add(strReaderName, strReaderExtension);
                                }
                            }
                        }
                        else
                        {

                            // Thrown inside the try, so it is only logged and the caller gets an
                            // empty map.
                            throw new Exception("Unable to find tag '" + MessageClass.Reader.TAG_NAME + "' in readers xml file.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "GetAllReaders", ex);
            }
            return _objreaderDic;
        }
    }
}
