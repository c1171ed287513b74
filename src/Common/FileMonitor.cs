/*
 * Polls a set of files on a timer and reports changes and deletions through two events. Registered
 * files are kept as a map from full path to last write time. Each tick compares the time on disk
 * with the stored one, refreshes changed entries, removes missing ones, and raises FileChanged
 * before FileDeleted. A ReaderWriterLockSlim coordinates the timer scan with AddFileToMonitor,
 * RemoveMonitorFile and ClearMonitorFiles, which may run on other threads. The constructor only
 * configures the timer, so Start must be called before any polling happens.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading;
using System.Timers;


namespace VALRELIO.Runtime.Common
{
    /// <summary>
    /// 文件监听事件参数类
    /// </summary>
    public class FileListenerEventArgs : EventArgs
    {
        /// <summary>
        /// The array passed by the monitor is exposed as is, without a copy.
        /// </summary>
        private string[] _filePathes = null;

        /// <summary>
        /// 获取全路径文件名称
        /// </summary>
        public string[] FilePathes
        {
            get { return this._filePathes; }
        }

        /// <summary>
        /// 文件监听器事件参数构造方法
        /// </summary>
        /// <param name="filePathes">修改文件的集合</param>
        internal FileListenerEventArgs(string[] filePathes)
        {
            this._filePathes = filePathes;
        }
    }
    /// <summary>
    /// 文件监听者
    /// </summary>
    public class FileMonitor
    {
        /// <summary>
        /// Elapsed is raised on thread-pool threads, so a tick can run at the same time as calls
        /// that change the file map.
        /// </summary>
        private System.Timers.Timer _timer;


        /// <summary>
        /// Keys are FileInfo.FullName values; each value is the last write time recorded at
        /// registration or at the last tick that saw a change.
        /// </summary>
        private Dictionary<string, DateTime> files;

        /// <summary>
        /// 文件发生变化事件
        /// </summary>
        public event FileListenerChangeHandler FileChanged;

        /// <summary>
        /// 文件被删除事件
        /// </summary>
        public event FileListenerChangeHandler FileDeleted;

        /// <summary>
        /// 用于线程间通信以及与_timer的结合操作。
        /// </summary>
        ReaderWriterLockSlim _lock;

        /// <summary>
        /// 监听者构造函数
        /// </summary>
        /// <param name="period">执行间隔时间(毫秒)</param>
        public FileMonitor(long period)
        {
            // The period is in milliseconds and must be positive.
            if (period <= 0)
            {
                throw new ArgumentOutOfRangeException("period");
            }
            // Created stopped; AutoReset defaults to true, so once started it fires repeatedly
            // until Stop is called.
            _timer = new System.Timers.Timer();
            _timer.Interval = period;
            _timer.Elapsed += new ElapsedEventHandler(OnElapsed);

            _lock = new ReaderWriterLockSlim();
            this.files = new Dictionary<string, DateTime>();
        }

        private void OnElapsed(object sender, ElapsedEventArgs e)
        {
            List<string> modifiedFileCollections = new List<string>();
            List<string> deletedFileCollections = new List<string>();

            if (_lock.IsWriteLockHeld && _lock.IsReadLockHeld)
                return;

            // Only one thread at a time can hold the upgradeable lock, so an overlapping tick
            // waits up to one second and then skips its run. While the lock is held, writers
            // cannot change the map during the scan.
            bool upgradable = _lock.TryEnterUpgradeableReadLock(TimeSpan.FromSeconds(1));
            if (!upgradable)
            {
                return;
            }
            try
            {
                foreach (string fileName in files.Keys)
                {
                    FileInfo currentFileInfo = new FileInfo(fileName);
                    if (!currentFileInfo.Exists)
                        deletedFileCollections.Add(fileName);

                    // Exact comparison with the stored time, so any change to the write time
                    // counts as a modification.
                    DateTime tempCurrentUpdateDateTime = currentFileInfo.LastWriteTime;

                    if (tempCurrentUpdateDateTime != files[fileName])
                        modifiedFileCollections.Add(fileName);
                }//end foreach

                if (modifiedFileCollections.Count > 0)
                {
                    string[] modifiedFiles = modifiedFileCollections.ToArray();
                    Array.ForEach<string>(modifiedFiles, (modifiedFile) =>
                    {
                        // Stored times are refreshed before the event fires, so the same change is
                        // not reported again on the next tick.
                        files[modifiedFile] = File.GetLastWriteTime(modifiedFile);
                    });
                    // Handlers run on the timer thread while the upgradeable lock is still held.
                    OnFileChanged(modifiedFiles);
                }

                if (deletedFileCollections.Count > 0)
                {
                    // Upgrading to a write lock is allowed here because this thread holds the
                    // upgradeable lock; removal needs exclusive access.
                    _lock.EnterWriteLock();
                    try
                    {
                        foreach (var deletedFile in deletedFileCollections)
                        {
                            this.files.Remove(deletedFile);
                        }
                    }
                    finally
                    {
                        _lock.ExitWriteLock();
                    }
                    // Raised after the write lock is released but before the upgradeable lock is
                    // exited.
                    this.OnFileDeleted(deletedFileCollections.ToArray());
                }
            }
            finally
            {
                // Released in finally, so a throwing handler does not leave the lock held.
                _lock.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// 文件被删除事件触发方法
        /// </summary>
        /// <param name="deletedFiles">被删除的文件集合</param>
        private void OnFileDeleted(string[] deletedFiles)
        {
            // With no subscribers, no event args are created.
            if (this.FileDeleted != null)
            {
                FileListenerEventArgs e = new FileListenerEventArgs(deletedFiles);
                this.FileDeleted(this, e);
            }
        }

        /// <summary>
        /// 文件变化事件触发方法
        /// </summary>
        /// <param name="modifiedFiles">发生变化的文件集合</param>
        private void OnFileChanged(string[] modifiedFiles)
        {
            if (this.FileChanged != null)
            {
                FileListenerEventArgs e = new FileListenerEventArgs(modifiedFiles);
                this.FileChanged(this, e);
            }
        }


        /// <summary>
        /// 文件监听者停止监听
        /// </summary>
        public void Stop()
        {
            this._timer.Stop();
        }

        /// <summary>
        /// 文件正在监听
        /// </summary>
        public void Start()
        {
            this._timer.Start();
        }

        /// <summary>
        /// 文件监听者是否正在监听
        /// </summary>
        public bool IsStarted
        {
            // Mirrors Timer.Enabled, which Start sets and Stop clears.
            get { return this._timer.Enabled; }
        }

        /// <summary>
        /// 添加一个监听文件
        /// </summary>
        /// <param name="filePath">文件全路径名称</param>
        public void AddFileToMonitor(string filePath)
        {
            // A path that does not exist at call time is ignored silently and is never monitored.
            FileInfo file = new FileInfo(filePath);
            if (!file.Exists)
            {
                return;
            }
            // The write time is read before taking the lock, so file I/O does not block the timer
            // scan.
            DateTime lastModifiedDateTime = file.LastWriteTime;
            _lock.EnterWriteLock();
            try
            {
                // FullName normalizes relative paths, so a later Remove with the same path finds
                // the entry. A duplicate keeps its original timestamp.
                string fileKey = file.FullName;
                if (!this.files.ContainsKey(fileKey))
                    this.files.Add(fileKey, lastModifiedDateTime);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// 添加新的监听文件集合
        /// </summary>
        /// <param name="filePaths">文件全路径集合</param>
        public void AddFilesToMonitor(ICollection<string> filePaths)
        {
            // Each path is added under its own lock acquisition, and a null collection throws
            // before any path is added.
            foreach (var filePath in filePaths)
                this.AddFileToMonitor(filePath);

        }

        /// <summary>
        /// 移除监听文件
        /// </summary>
        /// <param name="filePath">文件全路径名称</param>
        public void RemoveMonitorFile(string filePath)
        {
            // The path goes through the same FullName normalization used by AddFileToMonitor.
            _lock.EnterWriteLock();
            try
            {
                FileInfo file = new FileInfo(filePath);
                // Removed whether or not the file still exists, so no later event reports it.
                this.files.Remove(file.FullName);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// 清除正在监听的文件
        /// </summary>
        public void ClearMonitorFiles()
        {
            // Only empties the map; the timer keeps running and later ticks find nothing to check.
            _lock.EnterWriteLock();
            try
            {
                this.files.Clear();
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }
    }
}
