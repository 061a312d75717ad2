/*
 * Parses command-line switches at startup and picks one of two modes: with a notification name it
 * shows a toast notification and exits when the toast unloads; otherwise it uses a named system
 * mutex to keep a single resident instance. Each switch sets a mode for the plain arguments that
 * follow it, so every value attaches to the most recent switch. A second instance forwards its
 * launch target and a duplicate notice to the running one through the remote-data client, then
 * shuts down. The first instance stores the culture and launch target in Application.Properties,
 * where the main view model reads them, and shows the main window.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Threading;
using JalraLix.Base;
using Solvimex.Utility.Misc;
using System.Globalization;
using JalraLix.Cultures;
using Solvimex.Utility.Configuration;
using Solvimex.Utility.Notification;
using JalraLix.Model;

namespace JalraLix
{
    public partial class App : Application
    {
        /// <summary>
        /// The switch the parser saw last; it decides how each following plain argument is
        /// consumed.
        /// </summary>
        private enum CommandOption
        {
            None = 0,
            Locale,
            Launch,
            Notification,
            NotificationOption,
            Log,
            Debug,
        }

        /// <summary>
        /// Held for the life of the first instance so that later launches find the name already
        /// taken.
        /// </summary>
        private Mutex _CurrentMutex;

        protected override void OnStartup(StartupEventArgs e)
        {
            // Registered before anything can load the proxy assembly, because the handler runs
            // only when normal resolution fails.
            System.AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(SolvimexDisplayResolveEventHandler);

            CommandOption option = CommandOption.None;
            string notificationName = string.Empty;
            string launchOption = string.Empty;
            List<string> optionList = new List<string>();

            CultureInfo culture = null;

            // The mode persists until another switch appears, e.g. "/notifyopt a b" adds both a
            // and b to the option list.
            foreach (string arg in e.Args)
            {
                // Switch names compare case-insensitively, and a matched switch skips the value
                // handling below through continue.
                switch (arg.ToLower())
                {
                    case "/locale":
                        option = CommandOption.Locale;
                        continue;

                    case "/launch":
                        option = CommandOption.Launch;
                        continue;

                    case "/log":
                        option = CommandOption.Log;
                        continue;

                    case "/debug":
                        option = CommandOption.Debug;
                        // Replaces any earlier log setup with debugger output; a later /log value
                        // reinitializes it again.
                        LogHelper.UnInit();
                        LogHelper.Init("", "", LogHelper.LogDest.OutputDebugMonitor);
                        LogHelper.SetForceOutput(true);
                        LogHelper.Write("Start Logging for debugger");
                        continue;

                    case "/notify":
                        option = CommandOption.Notification;
                        continue;

                    case "/notifyopt":
                        option = CommandOption.NotificationOption;
                        continue;

                    default:
                        break;
                }
 
                switch (option)
                {
                    case CommandOption.Locale:
                        try
                        {
                            // A failure in any of these three calls is swallowed; only a value
                            // stored under "culture" is applied later by the main view model to
                            // each page.
                            culture = System.Globalization.CultureInfo.CreateSpecificCulture(arg);
                            CultureResources.ChangeCulture(culture);
                            App.Current.Properties.Add("culture", culture);
                        }
                        catch (Exception)
                        { 
                        }
                        break;
                    case CommandOption.Launch:
                        launchOption = arg;
                        break;

                    case CommandOption.Notification:
                        notificationName = arg;
                        break;

                    case CommandOption.NotificationOption:
                        optionList.Add(arg);
                        break;

                    case CommandOption.Log:
                        LogHelper.UnInit();
                        // The value after /log becomes the log file target, reinitializing logging
                        // with forced, time-stamped output.
                        LogHelper.Init(arg, "", LogHelper.LogDest.File);
                        LogHelper.SetForceOutput(true);
                        LogHelper.SetFocceWithDateTime(true);
                        LogHelper.Write("Start Logging");
                        break;

                    default:
                        break;
                }
            }

            // A notification name takes priority: no mutex is created and no main window appears,
            // so a notification can run beside a resident instance.
            if (!string.IsNullOrEmpty(notificationName))
            {
                ShowNotificaton(notificationName, optionList.ToArray(), culture);
            }
            else
            {
                bool result = false;
                try
                {
                    // With initiallyOwned true, result is true only when this call created the
                    // mutex, marking the first instance; if the constructor throws, result stays
                    // false and the process acts as a duplicate.
                    _CurrentMutex = new Mutex(true, "SOLVIMEX_SmartView_Utility", out result);
                    LogHelper.Write("Create Mutex");
                }
                catch 
                {
                }

                // for duplicated resident
                if (!string.IsNullOrEmpty(launchOption))
                {
                    // The first instance keeps the target for the main view model's construction,
                    // which passes it to SelectItem; a duplicate hands it to the running instance
                    // instead.
                    if (result == true)
                    {
                        Current.Properties.Add("launch", launchOption);
                    } 
                    else
                    {
                        RemoteDataClient.Instance.SendMessage((int)RemoteDataClient.EventsId.Launch, launchOption);
                    }
                }

                if (result == true)
                {
                    // Reinitializes logging to the debug monitor after all arguments are parsed.
                    LogHelper.Init("", "", LogHelper.LogDest.OutputDebugMonitor);
                    
                    MainWindow win = new MainWindow();
                    win.Show();
                }

                if (result == false)
                {
                    if (_CurrentMutex != null)
                    {
                        LogHelper.Write("Dispose Mutex");
                        // Disposing releases only this handle; the running instance still owns the
                        // name.
                        _CurrentMutex.Dispose();
                    }
                    // Sent even when a launch message already went out above, so such a duplicate
                    // sends two messages.
                    RemoteDataClient.Instance.SendMessage((int)RemoteDataClient.EventsId.Duplicate, string.Empty);
                    Current.Shutdown();
                }
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            LogHelper.Write("OnExit");
            base.OnExit(e);
        }

        /// <summary>
        /// Matches by name prefix and picks the file by process bitness, e.g. a 64-bit process
        /// loads the x64 DLL from the executable's folder; returning null lets the runtime report
        /// the failure as usual.
        /// </summary>
        private static Assembly SolvimexDisplayResolveEventHandler(object sender, ResolveEventArgs args)
        {
            if (args.Name.StartsWith("Solvimex.Display.proxy", StringComparison.OrdinalIgnoreCase))
            {
                string folderPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string assemblyPath = System.IO.Path.Combine(folderPath, string.Format("Solvimex.Display.{0}.dll", Environment.Is64BitProcess ? "x64" : "x86"));
                try
                {
                    return Assembly.LoadFile(assemblyPath);
                }
                catch (Exception ex)
                {
                    // A load error is shown to the user, then the method falls through to return
                    // null.
                    System.Windows.Forms.MessageBox.Show(ex.ToString());
                }   
            }
            return null;
        }

        public static bool ShowPrevProcess()
        {
            Process hThisProcess = Process.GetCurrentProcess();
            // Finds another process with the same ordinal name but a different Id; the match only
            // decides the return value, and activation is posted through the window message
            // manager.
            Process hPrevProcess = Process.GetProcesses().Where(process => process.Id != hThisProcess.Id && process.ProcessName.Equals(hThisProcess.ProcessName, StringComparison.Ordinal)).FirstOrDefault();
            if (hPrevProcess != null)
            {
                WindowMessageManager.Instance.PostActiveWindow();
                return true;
            }
            return false;
        }

        private static void ShowNotificaton(string name, string[] args, System.Globalization.CultureInfo ci)
        {
            // Notification mode writes its log to the event log instead.
            LogHelper.Init("", "", LogHelper.LogDest.EventLog);
            JalraLix.Model.NotifactionItemManagerModel notifactionItem = new NotifactionItemManagerModel();
            INotificationModel model = notifactionItem.GetModel(name);
            if (model != null)
            {
                if (ci != null)
                {
                    model.ChangeCulture(ci);
                }
                // A false Initalize means there is nothing to show, so the app shuts down rather
                // than stay open with no window.
                if (model.Initalize(args))
                {
                    ToastNotificationProc toast = new ToastNotificationProc("Solvimex.Display.Utility", model);
                    // Shutting down on Unloaded ends the process once the toast goes away.
                    toast.Unloaded += new EventHandler(toast_Unloaded);
                    toast.ShowNotification();
                }
                else
                {
                    App.Current.Shutdown();
                }
            }
            else
            {
                App.Current.Shutdown();
            }
        }

        static void toast_Unloaded(object sender, EventArgs e)
        {
            App.Current.Shutdown();
        }
    }
}
