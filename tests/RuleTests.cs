/*
 * These tests call BusinessLogic.CreateXML, CaseFilesDetails.ReadXML and GetAllReaderList directly
 * against fresh temp folders from ServiceTests.NewFolder, and read the written files back with
 * ServiceTests.Entries. Each test checks the exact set of file names left in the folder and the
 * attributes on the entries inside. The reader-list test rewrites the reader list file in place
 * and restores it afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace TellaNix.Tests
{
    public class RuleTests
    {
        [Fact]
        public void CreateXmlNamesEachReadersFileFromTheReaderListAndNeverOverwrites()
        {
            string dir = ServiceTests.NewFolder();
            var entries = new Dictionary<string, ArrayList>();
            foreach (string reader in new[] { "Mozilla Thunderbird", "Sea Monkey", "MBOX", "PST", "EML" })
            {
                // Each file-based reader gets one entry with only FileName and ReaderName set. The
                // expected list below maps them to .thunderbird, .cmonkey, .mbox, .PST and .eml.
                entries[reader] = new ArrayList { new CaseDetails { FileName = "f", ReaderName = reader } };
            }
            // Marked IsCloudReader with a UserName and port 993, this entry is expected in the
            // .cloud file as a User_Details element rather than File_Details.
            entries["IMAP"] = new ArrayList { new CaseDetails { IsCloudReader = true, UserName = "u", ReaderName = "IMAP", PortNumber = 993 } };
            // Lotus has no extension of its own in the expected list, so it accounts for the bare
            // BRASATRO_Batch file, the one name no other reader claims.
            entries["Lotus"] = new ArrayList { new CaseDetails { FileName = "f", ReaderName = "Lotus" } };
            var logic = new BusinessLogic();
            // Reuses the same PST entry list, so the later calls write exactly what the first call
            // wrote for PST.
            var pst = new Dictionary<string, ArrayList> { ["PST"] = entries["PST"] };

            Assert.True(logic.CreateXML(dir, entries));
            // BRASATRO_Batch.PST already exists here, so this call is expected to add
            // BRASATRO_Batch_1xml.PST, and the next one BRASATRO_Batch_2xml.PST.
            Assert.True(logic.CreateXML(dir, pst));
            Assert.True(logic.CreateXML(dir, pst));

            // Ordinal ordering makes the comparison fixed: the bare name is a prefix, '.' sorts
            // before '_', and upper-case "PST" sorts before the lower-case extensions.
            Assert.Equal(new[] { "BRASATRO_Batch", "BRASATRO_Batch.PST", "BRASATRO_Batch.cloud", "BRASATRO_Batch.cmonkey", "BRASATRO_Batch.eml", "BRASATRO_Batch.mbox",
                "BRASATRO_Batch.thunderbird", "BRASATRO_Batch_1xml.PST", "BRASATRO_Batch_2xml.PST" },
                Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            var cloud = ServiceTests.Entries(Path.Combine(dir, "BRASATRO_Batch.cloud")).Single();
            Assert.Equal(new[] { "User_Details", "u", "993" }, new[] { cloud.Name, cloud.GetAttribute("UserName"), cloud.GetAttribute("PortNumber") });
            Assert.Equal("File_Details", ServiceTests.Entries(Path.Combine(dir, "BRASATRO_Batch.thunderbird")).Single().Name);
        }

        [Fact]
        public void CreateXmlWritesNothingForNoEntriesOrAMissingFolder()
        {
            string dir = ServiceTests.NewFolder();
            var logic = new BusinessLogic();
            var pst = new Dictionary<string, ArrayList> { ["PST"] = new ArrayList { new CaseDetails { FileName = "f", ReaderName = "PST" } } };

            // An empty dictionary is expected to return false, and a folder that does not exist is
            // neither created nor written to.
            Assert.False(logic.CreateXML(dir, new Dictionary<string, ArrayList>()));
            Assert.False(logic.CreateXML(Path.Combine(dir, "missing"), pst));
            Assert.Empty(Directory.GetFileSystemEntries(dir));
        }

        [Fact]
        public void ReadXmlGroupsByReaderSkipsEntriesWithoutOneAndZeroesBadCloudNumbers()
        {
            string dir = ServiceTests.NewFolder();
            string input = Path.Combine(dir, "in.xml");
            // One entry lacks ReaderName, and the IMAP entry carries non-numeric PortNumber and
            // ThrottlongBPS values.
            File.WriteAllText(input, "<BRASATRO><CaseFiles>" +
                "<File_Details FileName=\"a.pst\" ReaderName=\"PST\"/>" +
                "<File_Details FileName=\"lost.pst\"/>" +
                "<File_Details FileName=\"b.pst\" ReaderName=\"PST\"/>" +
                "<File_Details UserName=\"u\" PortNumber=\"imaps\" ThrottlongBPS=\"fast\" ReaderName=\"IMAP\"/>" +
                "</CaseFiles></BRASATRO>");

            new CaseFilesDetails(new BusinessLogic()).ReadXML(input);

            // Only the two output files remain, which means ReadXML also removes in.xml once it
            // has been split.
            Assert.Equal(new[] { "BRASATRO_Batch.PST", "BRASATRO_Batch.cloud" },
                Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            // lost.pst, which has no reader, is dropped, and the remaining PST entries keep their
            // input order.
            Assert.Equal(new[] { "a.pst", "b.pst" }, ServiceTests.Entries(Path.Combine(dir, "BRASATRO_Batch.PST")).Select(e => e.GetAttribute("FileName")));
            var cloud = ServiceTests.Entries(Path.Combine(dir, "BRASATRO_Batch.cloud")).Single();
            // Non-numeric cloud numbers are written as "0".
            Assert.Equal(new[] { "0", "0" }, new[] { cloud.GetAttribute("PortNumber"), cloud.GetAttribute("ThrottlongBPS") });
        }

        [Fact]
        public void ReadXmlDeletesABatchWithoutEntriesAndWritesNothing()
        {
            string dir = ServiceTests.NewFolder();
            File.WriteAllText(Path.Combine(dir, "in.xml"), "<BRASATRO><CaseFiles/></BRASATRO>");

            new CaseFilesDetails(new BusinessLogic()).ReadXML(Path.Combine(dir, "in.xml"));

            // The input is removed and nothing is written in its place, so the folder ends up
            // empty.
            Assert.Empty(Directory.GetFileSystemEntries(dir));
        }

        [Fact]
        public void ReaderListIsEmptyWithoutACategoryNameAndStopsAtARepeatedReader()
        {
            // The reader list is read from its fixed place next to the program; the tests run one at a time.
            string path = MessageClass.Reader.XML_File_PATH;
            // The shipped text is saved here so that the finally block can put it back even when
            // an assertion fails.
            string shipped = File.ReadAllText(path);
            try
            {
                File.WriteAllText(path, "<Readers><Category><Reader Name=\"PST\" Extensions=\"\"/></Category></Readers>");
                // A Category without a Name attribute yields no readers at all.
                Assert.Empty(new BusinessLogic().GetAllReaderList());

                File.WriteAllText(path, "<Readers><Category Name=\"Email\"><Reader Name=\"PST\" Extensions=\"\"/>" +
                    "<Reader Name=\"EML\" Extensions=\"*.eml\"/><Reader Name=\"PST\"/><Reader Name=\"MBOX\"/></Category></Readers>");
                // The second PST stops the reading, so MBOX after it is never listed, and the keys
                // come back in file order.
                Assert.Equal(new[] { "PST", "EML" }, new BusinessLogic().GetAllReaderList().Keys);
            }
            finally
            {
                File.WriteAllText(path, shipped);
            }
        }
    }
}
