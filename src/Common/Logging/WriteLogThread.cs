/*
 * Writes log records on one background thread so that callers only enqueue. PushLog adds a record
 * to a concurrent queue and signals an AutoResetEvent, and the worker waits on that event and then
 * drains the queue. For each record it finds the configured log entry whose Name equals the
 * record's LogType and hands the record to the file writer of each of that entry's outputs. The
 * thread is started in the constructor and loops for the life of the process.
 */
using System.Linq;
using System.Threading;
using System.Collections.Concurrent;
using VALRELIO.Runtime.Common.Logging.Model;
using VALRELIO.Runtime.Config.Runtime;
using VALRELIO.Runtime.Common.Logging.Helper;
using VALRELIO.Runtime.Common.Logging.FileWriters;
namespace VALRELIO.Runtime.Common.Logging
{
    /// <summary>
    /// Each instance owns its own queue and thread, so the records pushed to one instance are
    /// written in queue order by that instance's worker.
    /// </summary>
    public class WriteLogThread
    {
        /// <summary>
        /// 记录的日志队列
        /// </summary>
        private ConcurrentQueue<BaseLogRecord> _recordQueue;

        /// <summary>
        /// 记录日志的线程
        /// </summary>
        private Thread _logWorkingThread;

        /// <summary>
        /// 控制锁
        /// </summary>
        private AutoResetEvent _are;

        /// <summary>
        /// The event must exist before Start, because the worker waits on it as soon as it runs.
        /// </summary>
        public WriteLogThread()
        {
            //初始化日志队列
            _recordQueue = new ConcurrentQueue<BaseLogRecord>();

            //生成日志记录线程
            _logWorkingThread = new Thread(DoWriteLogRecord);
            // As a background thread it does not keep the process alive, so records still queued
            // at exit are not written.
            _logWorkingThread.IsBackground = true;

            //初始化日志记录锁
            _are = new AutoResetEvent(false);

            //启动日志记录线程
            _logWorkingThread.Start();
        }

        /// <summary>
        /// 实现线程内日志记录
        /// </summary>
        private void DoWriteLogRecord()
        {
            // The loop never exits; the thread ends only with the process.
            while (true)
            {
                //每条日志进入队列后，会发送信号激活该线程，完成处理操作
                if (_are.WaitOne())
                {
                    //队列非空时
                    while (!_recordQueue.IsEmpty)
                    {
                        //获取队首记录，并移除队首记录
                        BaseLogRecord record;
                        // The event folds several Set calls into one wake-up, which is why the
                        // enclosing loop empties the whole queue on each signal instead of taking
                        // one record.
                        if (_recordQueue.TryDequeue(out record))
                        {
                            // A record that cannot be written, before the log configuration is
                            // loaded or when a writer throws, is dropped; the thread goes on.
                            try
                            {
                                //查找合适日志输出对象
                                var log = VALRELIOLogManager.LogConfig.LogRefs.FirstOrDefault(p => p.Name == record.LogType);
                                // Only the first matching log entry is used, and a record whose
                                // LogType matches none is dropped.
                                if (log != null && log.OutputRefs != null)
                                {
                                    //在每个日志输出对应的文件中记录日志
                                    foreach (var output in log.OutputRefs)
                                    {
                                        var fileWriter = VALRELIOConfigHelper.GetFileWriterObject(output.OutputName);
                                        // Outputs whose name resolves to no writer are skipped,
                                        // while the remaining outputs still receive the record.
                                        if (fileWriter != null)
                                        {
                                            fileWriter.WriteFile(record);
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Push内部日志实现
        /// </summary>
        /// <param name="record"></param>
        internal void PushLog(BaseLogRecord record)
        {
            //将日志添加到队列中
            _recordQueue.Enqueue(record);

            //信号变绿
            _are.Set();
        }

    }
}
