using System;
using System.Drawing;
using System.Windows.Forms;

namespace MyOE.Utils
{
    public delegate void ProgressNotificationEvent(IProgressNotification notification);

    /// <summary>
    /// Called when a link of an HTML text (an error report, a balloon) is clicked.
    /// </summary>
    public delegate void LinkClickedHandler(Control owner, string url, Rectangle bounds);

    /// <summary>
    /// A task that reports its progress (a progress line, a compose window sending its message).
    /// </summary>
    public interface IProgressNotification : IProgressProvider
    {
        long Minimum { get; set; }
        long Maximum { get; set; }
        long CurrentValue { get; set; }
        string StatusText { get; set; }
        string TaskName { get; set; }
        bool ReportChildProgressValue { get; set; }
        bool ShowSubTask { get; set; }

        string ReportError(string htmlerror, LinkClickedHandler handler);
        void TaskTerminated();
        IProgressNotification CreateSubTask(string taskname);
        bool ContainsTask(string name);

        event EventHandler AllTaskFinished;
        event ProgressNotificationEvent MinimumChange;
        event ProgressNotificationEvent MaximumChange;
        event ProgressNotificationEvent CurrentValueChange;
    }

    public interface IProgressProvider
    {
        void Remove();
        bool ContinueTask();
    }

    /// <summary>
    /// A task that holds sub tasks and hears when they end or change.
    /// </summary>
    public interface IParentProgressNotification : IProgressNotification, IProgressProvider
    {
        void ChildTaskTerminated();
        void ChildTaskListChanged();
    }
}
