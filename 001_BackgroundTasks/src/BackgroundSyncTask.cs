/*
 * Runs a birthday calendar sync as a Windows background task. Run stores the task instance and
 * hands it to Initialize, which takes a deferral and copies optional subject and details text from
 * the trigger arguments into BirthdaySync. It then blocks until SyncManager.SyncAsync finishes and
 * completes the deferral. Cancellation completes the same deferral.
 */
using Facebook.Services;
using Facebook.SocialIntegration;
using Facebook.SocialIntegration.Sync;
using System;
using System.Threading.Tasks;
using Windows.ApplicationModel.Background;
using Windows.Phone.Networking.Voip;
using Windows.Storage;

namespace BackgroundTasks
{
    /// <summary>
    /// A session for performing background tasks for the Calendar background agent.
    /// </summary>
    public sealed class BackgroundSyncTask : IBackgroundTask, IDisposable
    {
        BackgroundTaskDeferral deferral;
        ApplicationTriggerDetails appTriggerDetails;
        IBackgroundTaskInstance taskInstance;

        public IBackgroundTaskInstance TaskInstance { get { return taskInstance; } }

        public BackgroundTaskDeferral Deferral { get { return deferral; } }

        public void Run(IBackgroundTaskInstance taskInstance)
        {
            Log.IsAgent = true;
            this.taskInstance = taskInstance;

            this.Initialize(taskInstance);
        }

        public void Dispose()
        {
            
        }

        private void Initialize(IBackgroundTaskInstance taskInstance)
        {
            // The deferral keeps the task running after Run returns, until Complete is called.
            this.deferral = taskInstance.GetDeferral();
            // The cast throws unless the task was started with ApplicationTriggerDetails.
            this.appTriggerDetails = (ApplicationTriggerDetails)taskInstance.TriggerDetails;

            taskInstance.Canceled += this.OnCanceled;

            var arguments = appTriggerDetails.Arguments;

            // A missing key leaves the current BirthdaySync value unchanged.
            if (arguments.ContainsKey("CalendarBirthdaySubject"))                        
                BirthdaySync.BirthdaySubject = arguments["CalendarBirthdaySubject"].ToString();

            if (arguments.ContainsKey("CalendarBirthdayDetails"))                                    
                BirthdaySync.BirthdayDetails = arguments["CalendarBirthdayDetails"].ToString();

            taskInstance.Progress = 0;

            // WaitAll blocks this thread, so the deferral is completed only after the sync ends.
            Task.WaitAll(SyncManager.SyncAsync(available: true, throwOnError: false));

            this.deferral.Complete();
        }

        void OnCanceled(IBackgroundTaskInstance sender, BackgroundTaskCancellationReason reason)
        {
            this.deferral.Complete();
        }
    }
}
