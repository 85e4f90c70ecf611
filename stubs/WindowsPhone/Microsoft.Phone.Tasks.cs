// Stands in for Microsoft.Phone.Tasks (Microsoft.Phone.dll): the photo chooser, whose photo (or
// cancel) the host hands back for the user.
using System;
using System.IO;

namespace Microsoft.Phone.Tasks
{
    public class PhotoChooserTask
    {
        private static PhotoChooserTask shown;

        public bool ShowCamera { get; set; }

        public event EventHandler<PhotoResult> Completed;

        public void Show()
        {
            shown = this;
        }

        /// <summary>Host side: the user picks a photo, or cancels, in the chooser that Show opened.</summary>
        public static void Complete(PhotoResult result)
        {
            PhotoChooserTask task = shown;
            shown = null;
            task.Completed?.Invoke(task, result);
        }
    }

    public class PhotoResult : EventArgs
    {
        public PhotoResult(TaskResult taskResult, Stream chosenPhoto = null)
        {
            TaskResult = taskResult;
            ChosenPhoto = chosenPhoto;
        }

        public TaskResult TaskResult { get; }

        public Stream ChosenPhoto { get; }
    }

    public enum TaskResult
    {
        None,
        OK,
        Cancel
    }
}
