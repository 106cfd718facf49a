/*
 * Coalesces settings change notifications so that bursts of changes lead to as few update passes
 * as possible on a single background worker. SendSettingsUpdated records setting changes in the
 * history, flags an update and starts the worker only if none is running. The worker raises
 * ViewerSettingsUpdated on the GUI context and waits for it, raises DetectionNeeded on its own
 * thread, and then queues SettingsUpdated on the GUI context. History events from Events and calls
 * to Reset also go through SendSettingsUpdated.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using static Scan.DataTypes.Enums.UpdateType;
using System.Threading;
using Scan.DataTypes.CustomEventArgs;
using Scan.DataTypes.Enums;
using static TELSALIA.Logic.OS.Utilities.Runtime;

namespace Scan.State
{
    public class Update
    {
        private readonly Events events;
        private readonly History history;
        private readonly Dispatcher? dispatcher;
        private readonly SynchronizationContext guiContext;

        /// <summary>
        /// updateLock guards inUpdate, which is true while a worker runs, and queueUpdate, which is
        /// true when another pass is wanted.
        /// </summary>
        private readonly object updateLock = new();
        private bool inUpdate;
        private bool queueUpdate;

        public Update(Events events, History history, Dispatcher? dispatcher, SynchronizationContext guiContext)
        {
            this.events = events;
            this.history = history;
            this.dispatcher = dispatcher;
            this.guiContext = guiContext;

            this.events.HistoryEvent += this.OnHistoryEvent;
        }

        public void SendSettingsUpdated(UpdateType updateType, string id = "")
        {
            if (updateType == Setting)
            {
                history.Add(id);
            }
            lock (updateLock)
            {
                queueUpdate = true;
                // Example: three calls made while a pass runs only set queueUpdate again, which
                // gives one more pass, not three.
                if (inUpdate)
                {
                    return;
                }
                inUpdate = true;
            }
            Task.Run(UpdateWorker);
        }

        public async Task WaitForUpdateWorkerDone()
        {
            while (true)
            {
                lock (updateLock)
                {
                    if (!inUpdate)
                    {
                        return;
                    }
                }
                // Polls every 100 ms until the worker has cleared inUpdate.
                await Task.Delay(TimeSpan.FromSeconds(.1)).ConfigureAwait(true);
            }
        }

        private void UpdateWorker()
        {
            while (true)
            {
                lock (updateLock)
                {
                    if (!queueUpdate)
                    {
                        // inUpdate is cleared inside the same lock that found no queued request,
                        // so a concurrent SendSettingsUpdated either gets picked up by this worker
                        // or starts a new one.
                        inUpdate = false;
                        break;
                    }
                    else
                    {
                        queueUpdate = false;
                    }
                }

                guiContext.Send(_ =>
                {
                    // Dispatcher processing is disabled while the handlers run, and Send blocks
                    // the worker until the viewer handlers finish.
                    using var disableProcessing = dispatcher?.DisableProcessing();
                    ViewerSettingsUpdated?.Invoke(this, EventArgs.Empty);
                }, null);

                DetectionNeeded?.Invoke(this, EventArgs.Empty);

                guiContext.Post(_ =>
                {
                    using var disableProcessing = dispatcher?.DisableProcessing();
                    SettingsUpdated?.Invoke(this, EventArgs.Empty);
                }, null);
            }
        }

        public void Reset()
        {
            history.Clear();
            SendSettingsUpdated(DataTypes.Enums.UpdateType.History, "");
        }

        public event EventHandler? DetectionNeeded;

        public event EventHandler? SettingsUpdated;

        public event EventHandler? ViewerSettingsUpdated;

        private void OnHistoryEvent(object? sender, HistoryEventArgs e)
        {
            history.HandleHistoryEvent(e);
            SendSettingsUpdated(DataTypes.Enums.UpdateType.History, "");
        }
    }
}
