/*
 * These tests copy the built program, its config and its reader list into a new temp folder and
 * run it under mono-service. They then check how batch files in that folder's Watch directory are
 * split into per-reader files. Batches already present when the service starts, including those in
 * subfolders, are handled by the scan at start. A batch moved in while the service runs is handled
 * when it arrives. In each case the input batch disappears, and its disappearance is what
 * WaitUntil polls for, because the work happens in another process. Run owns the service process:
 * it runs the checks, stops the service through the pid in the lock file, and kills the process as
 * a last resort.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Xunit;

namespace TellaNix.Tests
{
    /// <summary>
    /// Runs a temp copy of the built program under mono-service, as the README starts it.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// The three entries belong to one case but to three readers, so one batch is expected to
        /// split into .PST, .eml and .cloud files. The IMAP entry has no FileName and is expected
        /// as User_Details.
        /// </summary>
        private const string Batch = "<BRASATRO><CaseFiles>" +
            "<File_Details FileName=\"a.pst\" ScanType=\"Full\" Status=\"New\" CaseName=\"C1\" ReaderName=\"PST\" CaseId=\"7\"/>" +
            "<File_Details FileName=\"b.eml\" ScanType=\"Quick\" Status=\"New\" CaseName=\"C1\" ReaderName=\"EML\" CaseId=\"7\"/>" +
            "<File_Details UserName=\"u@example.test\" Password=\"p\" HostName=\"localhost\" PortNumber=\"993\" ReaderName=\"IMAP\" CaseName=\"C1\" CaseId=\"7\"/>" +
            "</CaseFiles></BRASATRO>";

        [Fact]
        public void StartSplitsWaitingBatchFilesByReaderAndLogsStartAndStop()
        {
            string dir = CopyProgram();
            string watch = Path.Combine(dir, "Watch");
            string sub = Path.Combine(watch, "sub");
            Directory.CreateDirectory(sub);
            File.WriteAllText(Path.Combine(watch, "in1.xml"), Batch);
            // Placing a second copy in a subfolder shows that the scan at start reaches nested
            // folders and writes the output next to each input.
            File.WriteAllText(Path.Combine(sub, "in2.xml"), Batch);
            Run(dir, () =>
            {
                WaitUntil(() => !File.Exists(Path.Combine(watch, "in1.xml")) && !File.Exists(Path.Combine(sub, "in2.xml")));
                foreach (string folder in new[] { watch, sub })
                {
                    // The exact list also proves that the input file is gone and that no numbered
                    // duplicate was made within each folder.
                    Assert.Equal(new[] { "BRASATRO_Batch.PST", "BRASATRO_Batch.cloud", "BRASATRO_Batch.eml" },
                        Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
                    var pst = Entries(Path.Combine(folder, "BRASATRO_Batch.PST")).Single();
                    Assert.Equal(new[] { "File_Details", "a.pst", "Full", "New", "C1", "PST", "7" },
                        new[] { pst.Name, pst.GetAttribute("FileName"), pst.GetAttribute("ScanType"), pst.GetAttribute("Status"),
                            pst.GetAttribute("CaseName"), pst.GetAttribute("ReaderName"), pst.GetAttribute("CaseId") });
                    Assert.Equal("b.eml", Entries(Path.Combine(folder, "BRASATRO_Batch.eml")).Single().GetAttribute("FileName"));
                    var cloud = Entries(Path.Combine(folder, "BRASATRO_Batch.cloud")).Single();
                    Assert.Equal(new[] { "User_Details", "u@example.test", "p", "localhost", "993", "IMAP" },
                        new[] { cloud.Name, cloud.GetAttribute("UserName"), cloud.GetAttribute("Password"),
                            cloud.GetAttribute("HostName"), cloud.GetAttribute("PortNumber"), cloud.GetAttribute("ReaderName") });
                }
            });
            // This is read only after Run returns, once the service has exited, so the stop line
            // is already in the log.
            string log = File.ReadAllText(Path.Combine(dir, "TellaNix.log"));
            Assert.Contains("Service started", log);
            Assert.Contains("Service stoped", log);
        }

        [Fact]
        public void BatchFileDroppedWhileRunningIsSplitWithoutOverwriting()
        {
            string dir = CopyProgram();
            string watch = Path.Combine(dir, "Watch");
            Directory.CreateDirectory(watch);
            // A batch without entries is deleted by the scan at start: once it is gone, the scan is over.
            File.WriteAllText(Path.Combine(watch, "empty.xml"), "<BRASATRO/>");
            Run(dir, () =>
            {
                WaitUntil(() => !File.Exists(Path.Combine(watch, "empty.xml")));
                Drop(dir, "in1.xml", Batch);
                // Waiting for both the .eml output and the removal of the input makes sure that
                // in1.xml was fully handled before in2.xml arrives.
                WaitUntil(() => File.Exists(Path.Combine(watch, "BRASATRO_Batch.eml")) && !File.Exists(Path.Combine(watch, "in1.xml")));
                Drop(dir, "in2.xml", "<BRASATRO><CaseFiles><File_Details FileName=\"c.pst\" ReaderName=\"PST\"/></CaseFiles></BRASATRO>");
                // BRASATRO_Batch.PST already exists from in1.xml, so the new PST batch is expected
                // under the _1xml name instead of overwriting it.
                WaitUntil(() => File.Exists(Path.Combine(watch, "BRASATRO_Batch_1xml.PST")) && !File.Exists(Path.Combine(watch, "in2.xml")));
                Assert.Equal("a.pst", Entries(Path.Combine(watch, "BRASATRO_Batch.PST")).Single().GetAttribute("FileName"));
                Assert.Equal("c.pst", Entries(Path.Combine(watch, "BRASATRO_Batch_1xml.PST")).Single().GetAttribute("FileName"));
            });
        }

        private static string CopyProgram()
        {
            // The program files are taken from the folder of the assembly that defines
            // BusinessLogic.
            string from = Path.GetDirectoryName(typeof(BusinessLogic).Assembly.Location);
            string dir = NewFolder();
            Directory.CreateDirectory(Path.Combine(dir, "XML"));
            // Only these three files are copied, so each test gets its own log, lock file and
            // Watch folder.
            foreach (string name in new[] { "TellaNix.exe", "TellaNix.exe.config", Path.Combine("XML", "Reader.xml") })
            {
                File.Copy(Path.Combine(from, name), Path.Combine(dir, name));
            }
            return dir;
        }

        /// <summary>
        /// Starts the service, runs the checks, then stops it through the lock file's pid as the README does.
        /// </summary>
        private static void Run(string dir, Action checks)
        {
            string lockFile = Path.Combine(dir, "service.lock");
            // --no-daemon keeps the service in this process, so the Process handle tracks its
            // exit. -l: names the lock file that the pid is later read from.
            var info = new ProcessStartInfo("mono-service", "--no-daemon -l:" + lockFile + " " + Path.Combine(dir, "TellaNix.exe")) { UseShellExecute = false };
            // MONO_IOMAP=all makes Mono map file names without regard to case and accept backslash
            // separators.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process service = Process.Start(info))
            {
                try
                {
                    checks();
                    // The pid is trimmed because the lock file may end with a newline. kill sends
                    // the default SIGTERM, which lets mono-service stop the service normally so
                    // that it can log the stop.
                    Process.Start("kill", File.ReadAllText(lockFile).Trim()).WaitForExit();
                    // The service is given ten seconds to exit after the signal.
                    Assert.True(service.WaitForExit(10000));
                }
                finally
                {
                    // If a check throws before the kill, this keeps a stray service from outliving
                    // the test.
                    if (!service.HasExited)
                    {
                        service.Kill();
                    }
                }
            }
        }

        /// <summary>
        /// Writes the batch beside the folder and moves it in whole, so the service never reads half a file.
        /// </summary>
        private static void Drop(string dir, string name, string xml)
        {
            File.WriteAllText(Path.Combine(dir, name), xml);
            // Both paths lie under the same folder, so the move is a rename on one file system.
            File.Move(Path.Combine(dir, name), Path.Combine(dir, "Watch", name));
        }

        private static void WaitUntil(Func<bool> done)
        {
            // This polls at most 200 times at 100 ms, about twenty seconds in all.
            for (int i = 0; i < 200 && !done(); i++)
            {
                Thread.Sleep(100);
            }
            // A final check makes a timeout fail with an assertion rather than pass silently.
            Assert.True(done());
        }

        internal static string NewFolder()
        {
            // A GUID in "N" format (32 hex digits) keeps separate runs and tests from sharing a
            // folder.
            string dir = Path.Combine(Path.GetTempPath(), "tellanix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        internal static IEnumerable<XmlElement> Entries(string batchFile)
        {
            var doc = new XmlDocument();
            doc.Load(batchFile);
            // Entries are the children of CaseFiles in document order. Cast throws if any child is
            // not an element.
            return doc.DocumentElement["CaseFiles"].ChildNodes.Cast<XmlElement>();
        }
    }
}
