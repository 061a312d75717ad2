/*
 * Process-wide logger. Init chooses one destination (a file, the debug monitor or the event log);
 * a second Init is ignored until UnInit, so the /log and /debug options of the host, which call
 * UnInit first, keep their destination when the host initialises the logger again later. Write
 * formats like string.Format only when arguments are given, so a message that holds braces is
 * written as it is. Nothing is written before Init unless SetForceOutput(true) was called; forced
 * output then goes to the debug monitor. A failing destination never throws into the caller.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace Solvimex.Utility.Misc
{
    /// <summary>
    /// ログ出力ヘルパー
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// ログの出力先
        /// </summary>
        public enum LogDest
        {
            File,
            OutputDebugMonitor,
            EventLog,
        }

        private static readonly object _lock = new object();
        private static bool _isinit = false;
        private static LogDest _dest = LogDest.OutputDebugMonitor;
        private static string _filepath = string.Empty;
        private static string _source = string.Empty;
        private static bool _forceoutput = false;
        private static bool _withdatetime = false;

        /// <summary>
        /// 出力先を設定して初期化する。初期化済みの場合は何もしない。
        /// </summary>
        /// <param name="logFilePath">LogDest.File の出力ファイル</param>
        /// <param name="source">LogDest.EventLog のイベントソース (空ならプロセスの実行ファイル名)</param>
        /// <param name="dest">出力先</param>
        public static void Init(string logFilePath, string source, LogDest dest)
        {
            lock (_lock)
            {
                if (_isinit)
                {
                    return;
                }
                _dest = dest;
                _filepath = logFilePath ?? string.Empty;
                _source = string.IsNullOrEmpty(source) ? defaultSource() : source;
                _isinit = true;
            }
        }

        /// <summary>
        /// 初期化前の状態に戻す
        /// </summary>
        public static void UnInit()
        {
            lock (_lock)
            {
                _isinit = false;
                _dest = LogDest.OutputDebugMonitor;
                _filepath = string.Empty;
                _source = string.Empty;
                _forceoutput = false;
                _withdatetime = false;
            }
        }

        /// <summary>
        /// 初期化前でも出力するかどうか
        /// </summary>
        public static void SetForceOutput(bool force)
        {
            lock (_lock)
            {
                _forceoutput = force;
            }
        }

        /// <summary>
        /// 各行の先頭に日時を付けるかどうか
        /// </summary>
        public static void SetFocceWithDateTime(bool withDateTime)
        {
            lock (_lock)
            {
                _withdatetime = withDateTime;
            }
        }

        /// <summary>
        /// ログを1行出力する
        /// </summary>
        public static void Write(string format, params object[] args)
        {
            lock (_lock)
            {
                if (!_isinit && !_forceoutput)
                {
                    return;
                }
                string message = (args == null || args.Length == 0) ? format : string.Format(format, args);
                if (_withdatetime)
                {
                    message = string.Format("{0:yyyy/MM/dd HH:mm:ss.fff} {1}", DateTime.Now, message);
                }
                try
                {
                    switch (_isinit ? _dest : LogDest.OutputDebugMonitor)
                    {
                        case LogDest.File:
                            System.IO.File.AppendAllText(_filepath, message + Environment.NewLine);
                            break;
                        case LogDest.EventLog:
                            System.Diagnostics.EventLog.WriteEntry(_source, message, EventLogEntryType.Information);
                            break;
                        default:
                            // DefaultTraceListener hands the line to OutputDebugString (DebugView).
                            Trace.WriteLine(message);
                            break;
                    }
                }
                catch (Exception)
                {
                    // ログ出力の失敗は呼び出し元に伝えない
                }
            }
        }

        /// <summary>
        /// 例外の内容 (型、メッセージ、スタックトレース) を出力する
        /// </summary>
        public static void WriteException(Exception e)
        {
            Write(e.ToString());
        }

        private static string defaultSource()
        {
            Assembly entry = Assembly.GetEntryAssembly();
            return entry != null ? entry.GetName().Name : "Solvimex.Utility";
        }
    }
}
