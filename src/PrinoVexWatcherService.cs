/*
 * Runs as a Windows service that watches a configured folder for batch files and hands each one to
 * CaseFilesDetails. The constructor wires the file watcher, builds the shared BusinessLogic with
 * its reader map, and creates the storage folders. OnStart then moves configuration reading and
 * the startup sweep of existing files onto a separate thread. Every Created event starts its own
 * thread, which waits until the new file can be opened before processing it. Several files may
 * therefore be handled at once against the same BusinessLogic instance.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Xml;

namespace TellaNix
{
    public partial class PrinoVexWatcherService : ServiceBase
    {
        private const string CLASS_NAME = nameof(PrinoVexWatcherService);
        private BusinessLogic m_objBusinessLog;
        private Logger.ExceptionLogger m_objLogFile;

        public PrinoVexWatcherService()
        {
            m_objLogFile = new Logger.ExceptionLogger("");
            string methodName = "MarkGivenMailAsPrivilege";
            try
            {
                InitializeComponent();
                m_objBusinessLog = new BusinessLogic();
                // The bool result is ignored. A failure is logged inside CreateAppDirectory and
                // construction continues.
                m_objBusinessLog.CreateAppDirectory();
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, exp);
            }
        }

        protected override void OnStart(string[] args)
        {
            // Start and stop markers go through the error logger, the only logger this class
            // holds.
            m_objLogFile.LogError("*********************Service started********************", "", "");

            // The sweep runs on its own thread, so OnStart returns without waiting for existing
            // files to be processed.
            Thread IndexingThread = new Thread(new ThreadStart(StartIndexing));
            IndexingThread.Start();
        }

        protected override void OnStop()
        {
            m_objLogFile.LogError("*********************Service stoped********************", "", "");
        }

        private void StartIndexing()
        {
            string methodName = "StartIndexing";
            try
            {
                string monitorFolder = string.Empty;
                //read target folder from config
                if (ConfigurationManager.AppSettings["MonitorFolder"] != null)
                {
                    monitorFolder = ConfigurationManager.AppSettings["MonitorFolder"];
                }
                if (ConfigurationManager.AppSettings["FileType"] != null)
                {
                    MessageClass.INPUT_FILE_EXTENSION = ConfigurationManager.AppSettings["FileType"];
                }

                if (!string.IsNullOrEmpty(monitorFolder))
                {
                    // Path.Combine returns MonitorFolder unchanged when it is rooted, so the
                    // setting may be absolute or relative to the executable's folder.
                    monitorFolder = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), monitorFolder);
                    //Create target folder if not exists
                    if (!Directory.Exists(monitorFolder))
                    {
                        Directory.CreateDirectory(monitorFolder);
                    }
                    // The watcher is pointed at the folder before the sweep runs. Files arriving
                    // from here on raise Created events, while files already present are handled
                    // by initiate.
                    SysFileWatcher.Path = monitorFolder;
                    // Replaces the designer's "*.xml" filter with the configured pattern.
                    SysFileWatcher.Filter = MessageClass.INPUT_FILE_EXTENSION;
                    CaseFilesDetails objCaseFileDetails = new CaseFilesDetails(m_objBusinessLog);
                    //Cloud Reader Xml
                    if (ConfigurationManager.AppSettings["CloudReaderXmlFile"]!=null)
                    {
                        objCaseFileDetails.XmlFileName = ConfigurationManager.AppSettings["CloudReaderXmlFile"];
                    }

                    //Start checking files in monitor folder
                    objCaseFileDetails.initiate(monitorFolder);
                }
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, exp);
            }

        }

        private void SysFileWatcher_Created(object sender, FileSystemEventArgs e)
        {
            string methodName = "SysFileWatcher_Created";
            try
            {
                // double check that the file is copied
                System.Threading.Thread th = new Thread(CheckFileHasCopied);
                // The wait runs on a new thread so the watcher's event callback returns at once.
                // FullPath is passed in as the object argument.
                th.Start(e.FullPath);

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
        }

        /// <summary>
        /// Thread entry for one created file. The string overload below blocks until the file is
        /// readable; then a new CaseFilesDetails reads, splits and deletes it.
        /// </summary>
        private void CheckFileHasCopied(object p_filepath)
        {
            try
            {
                string fpath = p_filepath as string;
                if (!string.IsNullOrEmpty(fpath))
                {
                    //Check if file is copied to end
                    if (CheckFileHasCopied(fpath))
                    {
                        CaseFilesDetails objCaseFileDetails = new CaseFilesDetails(m_objBusinessLog);
                        //Read Xml File and write reader wise batch files
                        objCaseFileDetails.addFile(fpath);
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "CheckFileHasCopied", ex);
            }
        }

        /// <summary>
        /// Returns true once the file can be opened for reading, and false if it is gone. While the
        /// file stays locked, this retries every 500 ms in a loop, with no limit on the number
        /// of tries.
        /// </summary>
        internal bool CheckFileHasCopied(string FilePath)
        {
            while (true)
            {
                try
                {
                    if (!string.IsNullOrEmpty(FilePath))
                    {
                        if (File.Exists(FilePath))
                        {
                            using (File.OpenRead(FilePath))
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
                catch (Exception)
                {
                    Thread.Sleep(500);
                }
            }
        }
    }
}
