// Stand-in for the outside file-protection library, which can't be had here. It decrypts nothing:
// it returns the file's text as it is stored, or an empty string when the file is missing. The
// reader list shipped with the project (XML/Reader.xml) is plain XML.
using System.IO;

namespace CDT.MailExaminerCommon
{
    public class FileProtection
    {
        public string DecryptXMLFile(string p_filePath)
        {
            return File.Exists(p_filePath) ? File.ReadAllText(p_filePath) : string.Empty;
        }
    }
}
