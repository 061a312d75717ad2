/*
 * Stand-in for the Windows toast API (not Windows code): the Windows.UI.Notifications types that the toast code
 * calls. GetTemplateContent knows the one template that code asks for, ToastText02: its XML as Windows documents it
 * (two text elements, empty).
 * A notifier's Show writes the toast to a log a user can read and then answers as the user would:
 * - SOLVIMEX_TOAST_LOG: the log (default: SolvimexToasts.log in the temporary folder); one line a toast:
 *   time, app id, answer and the toast's XML, separated by tabs.
 * - SOLVIMEX_TOAST_ANSWER: activated, failed or dismissed (the default, and for any other value: the toast timed
 *   out); Show raises that event on the calling thread before it returns.
 */
using System;
using System.IO;
using Windows.Data.Xml.Dom;
using Windows.Foundation;

namespace Windows.UI.Notifications
{
    public enum ToastTemplateType
    {
        ToastText02 = 5,
    }

    public static class ToastNotificationManager
    {
        public static XmlDocument GetTemplateContent(ToastTemplateType type)
        {
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(string.Format("<toast><visual><binding template=\"{0}\"><text id=\"1\"></text><text id=\"2\"></text></binding></visual></toast>", type));
            return xml;
        }

        public static ToastNotifier CreateToastNotifier(string applicationId)
        {
            return new ToastNotifier(applicationId);
        }
    }

    public sealed class ToastNotification
    {
        public ToastNotification(XmlDocument content)
        {
            Content = content;
        }

        public XmlDocument Content { get; private set; }

        public event TypedEventHandler<ToastNotification, object> Activated;
        public event TypedEventHandler<ToastNotification, ToastDismissedEventArgs> Dismissed;
        public event TypedEventHandler<ToastNotification, ToastFailedEventArgs> Failed;

        /// <summary>The user's answer: the event of that name.</summary>
        internal void Answer(string answer)
        {
            switch (answer)
            {
            case "activated":
                if (Activated != null) Activated(this, EventArgs.Empty);
                break;
            case "failed":
                if (Failed != null) Failed(this, new ToastFailedEventArgs());
                break;
            default:
                if (Dismissed != null) Dismissed(this, new ToastDismissedEventArgs());
                break;
            }
        }
    }

    public sealed class ToastNotifier
    {
        private readonly string _applicationId;

        internal ToastNotifier(string applicationId)
        {
            _applicationId = applicationId;
        }

        public void Show(ToastNotification notification)
        {
            string answer = (Environment.GetEnvironmentVariable("SOLVIMEX_TOAST_ANSWER") ?? string.Empty).ToLowerInvariant();
            if ((answer != "activated") && (answer != "failed"))
            {
                answer = "dismissed";
            }
            string log = Environment.GetEnvironmentVariable("SOLVIMEX_TOAST_LOG");
            if (string.IsNullOrEmpty(log))
            {
                log = Path.Combine(Path.GetTempPath(), "SolvimexToasts.log");
            }
            File.AppendAllText(log, string.Format("{0:s}\t{1}\t{2}\t{3}{4}",
                DateTime.Now, _applicationId, answer, notification.Content.GetXml(), Environment.NewLine));
            notification.Answer(answer);
        }
    }

    public sealed class ToastDismissedEventArgs
    {
    }

    public sealed class ToastFailedEventArgs
    {
    }
}
