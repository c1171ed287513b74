/*
 * Runs an action once for each state on thread-pool tasks and blocks the caller until every task
 * has ended. Each task is started by RunParalledTask, which takes a new request id on the calling
 * thread. The task creates an empty request context under that id before running the action, so
 * the work in each task sees its own context. One overload also writes trace entries around the
 * start of each task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALRELIO.Runtime.Common.Context;
using VALRELIO.Runtime.Common.Logging;

namespace VALRELIO.Runtime.Common
{
    public static class ParallelUtils
    {
        private static readonly IGTPLog logger = VALRELIOLogManager.GetLogger(typeof(ParallelUtils));

        /// <summary>
        /// 并行执行动作(<see cref="Action"/>),并等待所有的操作结束会返回到调用线程
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="states"></param>
        /// <param name="action"></param>
        public static void ParallelAndWaitAll<T>(T[] states, Action<T> action)
        {
            // An empty array makes Task.WaitAll return at once; if an action throws, WaitAll still
            // waits for all tasks and then throws an AggregateException.
            var tasks = new Task[states.Length];
            for (var index = 0; index < states.Length; index++)
            {
                var state = states[index];
                tasks[index] = RunParalledTask<T>(state, action);
            }

            Task.WaitAll(tasks);
        }

        public static void ParallelAndWaitAll<T>(T[] states, Action<T> action, Func<T, string> logCallback)
        {
            var tasks = new Task[states.Length];
            for (var index = 0; index < states.Length; index++)
            {
                var state = states[index];

                // The begin and end entries bracket only the starting of the task, not its run,
                // because EndWriteTraceLog runs as soon as the task has been scheduled.
                var traceId= logger.BeginWriteTraceLog(Logging.LogLevel.Trace, m => m(logCallback(state)));
                try
                {
                    tasks[index] = RunParalledTask<T>(state, action);
                }
                finally
                {
                    logger.EndWriteTraceLog(traceId, LogLevel.Trace, "");
                }
            }

            Task.WaitAll(tasks);
        }


        /// <summary>
        ///  并行执行动作(<see cref="Action"/>),并等待所有的操作结束会返回到调用线程
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="states"></param>
        /// <param name="action"></param>
        public static void ParallelAndWaitAll<T>(IEnumerable<T> states, Action<T> action)
        {
            // 1000 is only the initial capacity; the list grows for longer sequences, and the
            // sequence is enumerated once.
            var taskList = new List<Task>(1000);
            foreach (var state in states)
            {
                var task = RunParalledTask<T>(state, action);

                taskList.Add(task);
            }
            Task.WaitAll(taskList.ToArray());
        }

        /// <summary>
        /// 运行一个并行的任务
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="state"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static Task RunParalledTask<T>(T state, Action<T> action)
        {
            // The id is negated, so a new id of 42 gives the task context id -42; it is taken here
            // on the calling thread and captured by the lambda.
            var requestId = -1 * DataContextManager.GetNewRequestId();
            logger.WriteTraceLog(Logging.LogLevel.Trace, m => m("启动异步任务，异步任务对应的请求Id为: {0}", requestId));
            var task = Task.Factory.StartNew(() =>
            {
                // The context is created inside the task so that it exists on the task's thread
                // before the action runs.
                DataContextManager.CreateNewEmptyRequestContext(requestId);

                action(state);
            });

            return task;
        }
    }
}
