/*
 * Each test runs the program's Main inside this test process with a fresh message log, then
 * reduces the log's broadcast lines to message name and wParam pairs. Each quit command must exit
 * with 0 and broadcast exactly one message. A missing shortcut, no command or an unknown command
 * must exit non-zero and broadcast nothing.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Solvimex.Tests
{
    /// <summary>
    /// AldeVan's commands through its Main (AldeVan.exe with the command as argument); the broadcasts are read from
    /// the message log of the user32 stand-in (stubs/winapi, SOLVIMEX_MESSAGE_LOG).
    /// </summary>
    public class AldeVanTests
    {
        /// <summary>Runs AldeVan.exe on a fresh message log; log: its lines "register ..." and "post ...".</summary>
        static int Run(string[] args, out string[] log)
        {
            // A new GUID-named file per run keeps one run's lines from mixing with another's. The
            // variable is set before the program starts.
            string file = Path.Combine(Path.GetTempPath(), "solvimex-messages-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("SOLVIMEX_MESSAGE_LOG", file);
            // ExecuteAssembly runs the program's entry point in the current AppDomain and returns
            // its exit code.
            int code = AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AldeVan.exe"), args);
            // No file gives an empty log rather than an error, and lines starting with # are left
            // out.
            log = File.Exists(file) ? File.ReadAllLines(file).Where(l => !l.StartsWith("#")).ToArray() : new string[0];
            return code;
        }

        /// <summary>The broadcasts: "message name wParam=..." per post.</summary>
        static string[] Posts(string[] log)
        {
            // For example, a line "post HWND_BROADCAST TDU_MESSAGE … wParam=0x2" splits on spaces
            // into fields where [2] is the message name and [4] the wParam field. That gives
            // "TDU_MESSAGE wParam=0x2"; field 3 is skipped.
            return log.Where(l => l.StartsWith("post HWND_BROADCAST ")).Select(l => l.Split(' ')).Select(f => f[2] + " " + f[4]).ToArray();
        }

        [Fact]
        public void QuitTDU_BroadcastsTduMessageWithTwo()
        {
            Assert.Equal(0, Run(new[] { "QuitTDU" }, out string[] log));
            Assert.Equal(new[] { "TDU_MESSAGE wParam=0x2" }, Posts(log));
        }

        [Fact]
        public void QuitTDUSrv_BroadcastsTduMessageWithTheServerExitMessage()
        {
            Assert.Equal(0, Run(new[] { "QuitTDUSrv" }, out string[] log));
            // Single also requires exactly one log line ending in TDU_SRV_EXIT. Its second field
            // is the value the broadcast must carry as wParam.
            string exit = log.Single(l => l.EndsWith(" TDU_SRV_EXIT")).Split(' ')[1];
            Assert.Equal(new[] { "TDU_MESSAGE wParam=" + exit }, Posts(log));
        }

        [Fact]
        public void QuitTaskSwitcher_BroadcastsItsMessageWithThree()
        {
            Assert.Equal(0, Run(new[] { "QuitTaskSwitcher" }, out string[] log));
            Assert.Equal(new[] { "BraleNia_Message wParam=0x3" }, Posts(log));
        }

        [Fact]
        public void RegisterAppUserMode_WithoutTheShortcut_Fails()
        {
            Assert.Equal(1, Run(new[] { "RegisterAppUserMode" }, out string[] log));
            Assert.Empty(Posts(log));
        }

        [Fact]
        public void NoOrUnknownCommand_FailsWithoutBroadcast()
        {
            Assert.NotEqual(0, Run(new string[0], out string[] log));
            // log is reused here, so the Empty check below covers only the unknown-command run.
            Assert.NotEqual(0, Run(new[] { "QuitAll" }, out log));
            Assert.Empty(log);
        }
    }
}
