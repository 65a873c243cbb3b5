/*
 * Reads incoming batch XML files and groups their File_Details entries by reader name into
 * CaseDetails lists. Each grouping goes to BusinessLogic.CreateXML, which writes per-reader batch
 * files next to the input. initiate sweeps the files already in the monitor folder at startup,
 * while addFile handles one file reported later by the watcher; both end in ReadXML. ReadXML
 * deletes the input once it has loaded, whether or not any output was written.
 */
using Logger;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace TellaNix
{
    class CaseFilesDetails
    {
        #region Private Declaration

        private const string CLASS_NAME = nameof(CaseFilesDetails);
        public string XmlFileName;
        private ExceptionLogger m_objLogFile;
        /// <summary>
        /// The BusinessLogic passed in by the service, so every instance shares one reader map.
        /// </summary>
        private BusinessLogic m_objBusinessLog;

        #endregion

        public CaseFilesDetails(BusinessLogic p_objBusinessLog)
        {
            m_objLogFile = new ExceptionLogger(CLASS_NAME);
            m_objBusinessLog = p_objBusinessLog;
        }

        /// <summary>
        /// Searches f_monitorFolder and all its subfolders with INPUT_FILE_EXTENSION as the pattern
        /// and processes each match in turn. The inner catch keeps one bad file from stopping the
        /// rest. The outer catch logs errors from the search itself, such as a missing folder.
        /// </summary>
        internal void initiate(string f_monitorFolder)
        {
            try
            {
                string[] fileEntries = Directory.GetFiles(f_monitorFolder, MessageClass.INPUT_FILE_EXTENSION, SearchOption.AllDirectories);
                if (fileEntries != null && fileEntries.Length > 0)
                {
                    for (int i = 0; i < fileEntries.Length; i++)
                    {
                        try
                        {
                            ReadXML(fileEntries[i]);
                        }
                        catch (Exception exp)
                        {
                            m_objLogFile.LogError(CLASS_NAME, "initiate[For Loop]", exp);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, "initiate", exp);
            }
        }

        /// <summary>
        /// Processes the given batch file.
        /// </summary>
        /// <param name="f_filePath"></param>
        internal void addFile(string f_filePath)
        {            
                ReadXML(f_filePath);            
        }

        /// <summary>
        /// Parses one batch file into reader-keyed lists and passes them to CreateXML, with the
        /// file's own directory as the target. Only File_Details elements are read. A FileName
        /// attribute marks a file entry; failing that, a UserName attribute marks a cloud entry
        /// with its connection, date filter and throttling fields. A file with no File_Details
        /// elements writes nothing but is still deleted. A file that fails to load is logged and
        /// left in place.
        /// </summary>
        internal void ReadXML(string p_XmlFilePath)
        {
            XmlDocument xmlDoc = null;
            XmlNodeList colNodeList = null;
            Dictionary<string, ArrayList> _objReaderWiseList = null;
            CaseDetails objCaseDetails = null;
            FileInfo _objFileInfo = null;
            string _strXmlFile = null;
            try
            {
                if (File.Exists(p_XmlFilePath))
                {
                    _objFileInfo = new FileInfo(p_XmlFilePath);
                    _strXmlFile = _objFileInfo.Name;
                    _strXmlFile = _strXmlFile.Replace(_objFileInfo.Extension, "").Trim();

                    xmlDoc = new XmlDocument();
                    // No resolver, so external DTDs or entities referenced by the input are not
                    // fetched.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(p_XmlFilePath);
                    colNodeList = xmlDoc.GetElementsByTagName(MessageClass.XMLElementNames.Elements1);
                    if (colNodeList != null && colNodeList.Count > 0)
                    {
                        _objReaderWiseList = new Dictionary<string, ArrayList>();
                        foreach (XmlNode node in colNodeList)
                        {
                            try
                            {
                                objCaseDetails = new CaseDetails();
                                if (node.Attributes[MessageClass.XMLElementNames.FileName] != null)
                                {
                                    objCaseDetails.FileName = node.Attributes[MessageClass.XMLElementNames.FileName].Value;
                                    objCaseDetails.IsCloudReader = false;
                                }
                                else if (node.Attributes[MessageClass.XMLElementNames.UserName] != null)
                                {
                                    objCaseDetails.UserName = node.Attributes[MessageClass.XMLElementNames.UserName].Value;
                                    if (node.Attributes[MessageClass.XMLElementNames.Password] != null)
                                    {
                                        objCaseDetails.Password = node.Attributes[MessageClass.XMLElementNames.Password].Value;
                                    }
                                    if (node.Attributes[MessageClass.XMLElementNames.Date_To] != null)
                                    {
                                        objCaseDetails.ToFilterDate = node.Attributes[MessageClass.XMLElementNames.Date_To].Value;
                                    }
                                    if (node.Attributes[MessageClass.XMLElementNames.Date_From] != null)
                                    {
                                        objCaseDetails.FromFilterDate = node.Attributes[MessageClass.XMLElementNames.Date_From].Value;
                                    }
                                    if (node.Attributes[MessageClass.XMLElementNames.DeserializePath] != null)
                                    {
                                        objCaseDetails.DeserializePath = node.Attributes[MessageClass.XMLElementNames.DeserializePath].Value;
                                    }
                                    if (node.Attributes[MessageClass.XMLElementNames.HostName] != null)
                                    {
                                        objCaseDetails.HostName = node.Attributes[MessageClass.XMLElementNames.HostName].Value;
                                    }
                                    if (node.Attributes[MessageClass.XMLElementNames.ThrottlongBPS] != null)
                                    {
                                        // TryParse writes the field through out and returns
                                        // whether it succeeded. On failure the ternary stores 0,
                                        // so "abc" or an out-of-range number both leave 0.
                                        objCaseDetails.ThrottlingBPS = long.TryParse(node.Attributes[MessageClass.XMLElementNames.ThrottlongBPS].Value, out objCaseDetails.ThrottlingBPS) == true ? objCaseDetails.ThrottlingBPS : 0;
                                    }
                                    if (node.Attributes[MessageClass.XMLElementNames.ThrottlongPercent] != null)
                                    {
                                        objCaseDetails.ThrottlingPercent = float.TryParse(node.Attributes[MessageClass.XMLElementNames.ThrottlongPercent].Value, out objCaseDetails.ThrottlingPercent) == true ? objCaseDetails.ThrottlingPercent : 0;
                                    }
                                    if (node.Attributes[MessageClass.XMLElementNames.PortNumber] != null)
                                    {
                                        objCaseDetails.PortNumber = int.TryParse(node.Attributes[MessageClass.XMLElementNames.PortNumber].Value, out objCaseDetails.PortNumber) == true ? objCaseDetails.PortNumber : 0;
                                    }
                                    objCaseDetails.IsCloudReader = true;
                                }
                                if (node.Attributes[MessageClass.XMLElementNames.ReaderName] != null)
                                {
                                    objCaseDetails.ReaderName = node.Attributes[MessageClass.XMLElementNames.ReaderName].Value;
                                }
                                if (node.Attributes[MessageClass.XMLElementNames.CaseId] != null)
                                {
                                    objCaseDetails.CaseID = int.TryParse(node.Attributes[MessageClass.XMLElementNames.CaseId].Value, out objCaseDetails.CaseID) == true ? objCaseDetails.CaseID : 0;
                                }
                                if (node.Attributes[MessageClass.XMLElementNames.CaseName] != null)
                                {
                                    objCaseDetails.CaseName = node.Attributes[MessageClass.XMLElementNames.CaseName].Value;
                                }
                                if (node.Attributes[MessageClass.XMLElementNames.FileCount] != null)
                                {
                                    objCaseDetails.CurrFileCount = node.Attributes[MessageClass.XMLElementNames.FileCount].Value;
                                }
                                if (node.Attributes[MessageClass.XMLElementNames.Scan_Type] != null)
                                {
                                    objCaseDetails.ScanType = node.Attributes[MessageClass.XMLElementNames.Scan_Type].Value;
                                }
                                if (node.Attributes[MessageClass.XMLElementNames.Status] != null)
                                {
                                    objCaseDetails.Status = node.Attributes[MessageClass.XMLElementNames.Status].Value;
                                }
                                objCaseDetails.XmlFilePath = p_XmlFilePath;
                                // ReaderName stays null when its attribute is missing, and
                                // ContainsKey(null) throws. The per-node catch logs this, and that
                                // entry is left out of the grouping.
                                if (_objReaderWiseList.ContainsKey(objCaseDetails.ReaderName))
                                {
                                    _objReaderWiseList[objCaseDetails.ReaderName].Add(objCaseDetails);
                                }
                                else
                                {
                                    _objReaderWiseList.Add(objCaseDetails.ReaderName, new ArrayList());
                                    _objReaderWiseList[objCaseDetails.ReaderName].Add(objCaseDetails);
                                }
                            }
                            catch (Exception exp)
                            {
                                m_objLogFile.LogError(CLASS_NAME, "ReadXML [For Loop] ", exp);
                            }
                        }
                        // The return value is ignored, so the delete below runs whether CreateXML
                        // succeeds or fails.
                        m_objBusinessLog.CreateXML(Path.GetDirectoryName(p_XmlFilePath), _objReaderWiseList);
                    }
                    File.Delete(p_XmlFilePath);
                }
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, "ReadXML", exp);
            }
            finally
            {
                xmlDoc = null;
                colNodeList = null;
                objCaseDetails = null;
            }
        }
    }
}
