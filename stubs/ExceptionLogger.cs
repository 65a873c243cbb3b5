// Stand-in for the outside logging library, which can't be had here. Each call appends one line
// (time, the logger's name, then the three arguments) to TellaNix.log in the program's folder
// (the assembly's own folder: under mono-service the AppDomain base directory is the working one).
using System;
using System.IO;

namespace Logger
{
    public class ExceptionLogger
    {
        private static readonly object s_objLock = new object();
        private readonly string m_strName;

        public ExceptionLogger(string p_name)
        {
            m_strName = p_name;
        }

        public void LogError(string p_className, string p_methodName, Exception p_exp)
        {
            LogError(p_className, p_methodName, p_exp.ToString());
        }

        public void LogError(string p_className, string p_methodName, string p_message)
        {
            string strLine = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + m_strName + "\t" + p_className + "\t" + p_methodName + "\t" + p_message + Environment.NewLine;
            // Worker threads log at the same time, so the file is written under one lock.
            lock (s_objLock)
            {
                File.AppendAllText(Path.Combine(Path.GetDirectoryName(typeof(ExceptionLogger).Assembly.Location), "TellaNix.log"), strLine);
            }
        }
    }
}
