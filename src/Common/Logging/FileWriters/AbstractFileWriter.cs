/*
 * Defines an abstract ILogWriter base whose constructor ignores its properties, and FileWriter,
 * which appends each log record as a line to a text file. FileWriter builds the target path from
 * the record's creation time: a year and month folder, plus a day folder in hour mode, under
 * either the configured path or VALRELIOLogManager.BaseLogPath. The file name is the configured
 * name followed by the day or the hour. A file that does not exist yet gets the record's header
 * line before the first entry.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Specialized;
using VALRELIO.Runtime.Common.Logging.Model;
using System.IO;


namespace VALRELIO.Runtime.Common.Logging.FileWriters
{
    /// <summary>
    /// 写文件配置
    /// </summary>
    public abstract class AbstractFileWriter : ILogWriter
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="properties"></param>
        protected AbstractFileWriter(NameValueCollection properties)
        {
        }

        #region ILogWriter 成员

        /// <summary>
        /// 写到文件
        /// </summary>
        public abstract void WriteFile(BaseLogRecord log);

        #endregion
    }

    /// <summary>
    /// 文件写入
    /// </summary>
    public class FileWriter : AbstractFileWriter
    {
        /// <summary>
        /// Default base file name, used when no non-empty name is given.
        /// </summary>
        private string _fileName = "log";
        /// <summary>
        /// May stay null or empty, in which case GetPath falls back to the log manager's base path
        /// on every call.
        /// </summary>
        private string _path;
        /// <summary>
        /// Only "day" and "hour" are matched by the switches below, and the comparison is
        /// case-sensitive.
        /// </summary>
        private string _pattern = "day";//day，hour

        /// <summary>
        /// Set from each record at the start of WriteFile; the path-building methods read the
        /// record's time from this field rather than from a parameter.
        /// </summary>
        private DateTime _writeDateTime;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="properties"></param>
        public FileWriter(NameValueCollection properties)
            : base(properties)
        {
            // NameValueCollection lookups are case-insensitive by default; a missing or empty
            // value keeps the field's default.
            if (properties != null)
            {
                if (!string.IsNullOrEmpty(properties["filepath"]))
                {
                    _path = properties["filepath"];
                }
                if (!string.IsNullOrEmpty(properties["fileName"]))
                {
                    _fileName = properties["fileName"];
                }
                if (!string.IsNullOrEmpty(properties["pattern"]))
                {
                    _pattern = properties["pattern"];
                }
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="path"></param>
        /// <param name="fileName"></param>
        /// <param name="pattern">day，hour</param>
        public FileWriter(string path,string fileName,string pattern)
            : base(null)
        {
            // Assigned even when null or empty, so the fallback is decided later in GetPath.
            _path = path;
            if (!string.IsNullOrEmpty(fileName))
            {
                _fileName = fileName;
            }
            if (!string.IsNullOrEmpty(pattern))
            {
                _pattern = pattern;
            }
        }

        /// <summary>
        /// 获取路径
        /// </summary>
        /// <returns></returns>
        private string GetPath()
        {
            string tempPath="";
            if (string.IsNullOrEmpty(_path))
            {
                tempPath = VALRELIOLogManager.BaseLogPath;
            }
            else
            {
                tempPath = _path;
            }

            return tempPath;
        }

        /// <summary>
        /// 获取当前文件路径
        /// </summary>
        /// <returns></returns>
        private string GetCurrentFileName()
        {
            string tempPath = GetPath();

            // Folders are created before the path is returned, so the FileStream below opens into
            // an existing directory.
            CreateDirectory();

            string folderPath="";
            switch (_pattern)
            { 
                // Example: in day mode a record is written to <base>/<year>/<month>/log_<day>.log;
                // in hour mode to <base>/<year>/<month>/<day>/log_<hour>.log. Numbers are not
                // zero-padded, so month 3 gives the folder 3, not 03.
                case "day":
                    folderPath = Path.Combine(tempPath, _writeDateTime.Year.ToString(), _writeDateTime.Month.ToString());
                    break;

                case "hour":
                    folderPath = Path.Combine(tempPath, _writeDateTime.Year.ToString(), _writeDateTime.Month.ToString(), _writeDateTime.Day.ToString());
                    break;

            }
            string fullPath = Path.Combine(folderPath, GetFileName());

            
            return fullPath; 
        }

        /// <summary>
        /// 创建目录
        /// </summary>
        /// <exception cref="System.IO.IOException">请求的文件中存在的子目录与文件同名。</exception>
        private void CreateDirectory()
        {
            string tempPath = GetPath();
            string yearPath;
            
            yearPath = Path.Combine(tempPath, _writeDateTime.Year.ToString());
            // Each level is created only if missing, mirroring the layout that GetCurrentFileName
            // combines.
            if (!Directory.Exists(yearPath))
            {
                Directory.CreateDirectory(yearPath);
            }
            string monthPath=Path.Combine(yearPath, _writeDateTime.Month.ToString());
            if (!Directory.Exists(monthPath))
            {
                Directory.CreateDirectory(monthPath);
            }

            // The extra day folder exists only in hour mode, matching the extra path segment used
            // for that pattern.
            if (_pattern == "hour")
            {
                string dayPath=Path.Combine(monthPath, _writeDateTime.Day.ToString());
                if (!Directory.Exists(dayPath))
                {
                    Directory.CreateDirectory(dayPath);
                }
            }
        }

        /// <summary>
        /// 获取文件名
        /// </summary>
        /// <returns></returns>
        private string GetFileName()
        {
            string tempFileName="";

            switch (_pattern)
            {
                case "day":
                    // Day mode gives one file per day inside the month folder; hour mode below
                    // gives one file per hour inside the day folder.
                    tempFileName = _fileName + "_" + _writeDateTime.Day.ToString()+".log";
                    break;

                case "hour":
                    tempFileName = _fileName + "_" + _writeDateTime.Hour.ToString()+".log";
                    break;

            }

            return  tempFileName;
        }

        /// <summary>
        /// 写文件
        /// </summary>
        public override void WriteFile(BaseLogRecord log)
        {
            // Any exception from building the path, creating folders or writing is caught and
            // dropped, so WriteFile never throws to its caller and the record is lost.
            try
            {
                // Filed by the record's own creation time, not the current clock.
                _writeDateTime = log.CreateTime;
                string fullPath = GetCurrentFileName();

                // A new file gets the header first.
                var isNewFile = false;
                // Existence must be checked before opening, because FileMode.Append creates a
                // missing file.
                if (!File.Exists(fullPath))
                {
                    isNewFile = true;
                }

                var msg = log.GetContent();
                // FileShare.ReadWrite lets other readers and writers keep the file open at the
                // same time.
                using (FileStream fs = new FileStream(fullPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    // Encoding.UTF8 writes a byte-order mark only when the stream starts at
                    // position zero, so only new or empty files get one.
                    using (StreamWriter sw = new StreamWriter(fs, Encoding.UTF8))
                    {
                        if (isNewFile)
                        {
                            sw.WriteLine(log.GetHeader());
                        }
                        sw.WriteLine(msg);
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }

    }

}
