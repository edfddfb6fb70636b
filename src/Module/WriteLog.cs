/*
 * Appends log entries as UTF-8 text under CMethod.GetDocumentPath(). The exception overloads of
 * Write also pass the exception to CrashReporter. WriteOneDay writes to a separate LogOther
 * folder, and DelLog removes old files from a folder. Every entry begins with the local time as
 * yyyy-MM-dd HH:mm:ss, two spaces and the title. File and folder errors during the write are
 * swallowed.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using LorroRix.Common;

namespace LorroRix.Module
{
    /// <summary>
    /// 该类用于将错误信息写入文本
    /// </summary>
    class WriteLog
    {
        /// <summary>
        /// 写入文本的方法
        /// </summary>
        /// <param name="txtFileName">文本名称</param>
        /// <param name="title">标题</param>
        /// <param name="ex">抛出的异常</param>
        public static void Write(string txtFileName, string title, Exception ex)
        {
            // The report runs before the try and outside it, so an exception from CrashReporter
            // reaches the caller and nothing is written.
            CrashReporter.Instance.Report(ex, title);
            try
            {
                //存储路径
                string saveLogPath = Path.Combine(CMethod.GetDocumentPath(), "Log");
                if (!Directory.Exists(saveLogPath))
                {
                    Directory.CreateDirectory(saveLogPath);
                }
                //文本的完整路径
                string path = Path.Combine(saveLogPath, txtFileName);
                //将错误写入文本
                File.AppendAllText(path, $@"{DateTime.Now:yyyy-MM-dd HH:mm:ss}  {title}{"\r\n"}{ex.Message}{"\r\n"}{ex.StackTrace}{"\r\n"}", Encoding.UTF8);
            }
            catch (Exception)
            {
            }
        }

        public static void Write(string title, string message)
        {
            try
            {
                // Entries go to one file per local day, named yyyyMMdd.txt, in the Log folder; the
                // exception overload above uses the caller's file name instead.
                string txtFileName = string.Format("{0}.txt", DateTime.Now.ToString("yyyyMMdd"));
                //存储路径
                string saveLogPath = Path.Combine(CMethod.GetDocumentPath(), "Log");
                if (!Directory.Exists(saveLogPath))
                {
                    Directory.CreateDirectory(saveLogPath);
                }
                //文本的完整路径
                string path = Path.Combine(saveLogPath, txtFileName);

                //将错误写入文本
                File.AppendAllText(path, $@"{DateTime.Now:yyyy-MM-dd HH:mm:ss}  {title}{"\r\n"}{message}{"\r\n"}", Encoding.UTF8);
            }
            catch (Exception)
            {
            }
        }

        public static void Write(string title, Exception ex)
        {
            // Reports once here, then writes through the string overload, which does not report
            // again. The message holds the exception text and the stack trace.
            CrashReporter.Instance.Report(ex, title);
            Write(title, $@"{ex.Message}{"\r\n"}{ex.StackTrace}");
        }

        public static void WriteOneDay(string title, string message, int flag = 0)
        {
            // Writes only when flag is exactly 4; the default 0 and any other value return at
            // once.
            if (flag != 4) return;
            try
            {
                string txtFileName = string.Format("{0}.txt", DateTime.Now.ToString("yyyyMMdd"));
                //存储路径
                string saveLogPath = Path.Combine(CMethod.GetDocumentPath(), "LogOther");
                if (!Directory.Exists(saveLogPath))
                {
                    Directory.CreateDirectory(saveLogPath);
                }
                //文本的完整路径
                string path = Path.Combine(saveLogPath, txtFileName);

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat($@"{DateTime.Now:yyyy-MM-dd HH:mm:ss}  {title}");
                // A blank or null message is left out, so the entry is just the timestamp and
                // title line.
                if (!string.IsNullOrWhiteSpace(message))
                {
                    sb.AppendFormat("\r\n{0}", message);
                }
                sb.AppendFormat($@"{"\r\n"}");

                //将错误写入文本
                File.AppendAllText(path, sb.ToString(), Encoding.UTF8);
            }
            catch (Exception)
            {
            }
        }

        public static void DelLog(string pathDir, int daysPre)
        {
            if (Directory.Exists(pathDir))
            {
                //文件夹存在
                //1.读取所有的子文件  得到每一个子文件对象
                string[] filePaths = Directory.GetFiles(pathDir);

                foreach (string path in filePaths)
                {
                    //得到该文件的最后修改时间
                    try
                    {
                        // A file that cannot be read or deleted is skipped, and the loop continues
                        // with the next one.
                        DateTime time = File.GetLastWriteTime(path);
                        // Example with daysPre 7: a file last written 8 days ago is deleted and
                        // one from 6 days ago is kept. With daysPre 0, every file last written
                        // before now is removed.
                        if (time < DateTime.Now.AddDays(-daysPre))
                        {
                            File.Delete(path);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
