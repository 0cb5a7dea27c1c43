/*
 * Sets up periodic refresh of the application tile image from a remote URL, using the phone's
 * ShellTileSchedule. The setup runs on a thread-pool thread inside a catch-all, so a Recurrence
 * that does not parse or an ApplicationTileUrl that is not a valid URI leaves no schedule and
 * reports nothing.
 */
using System;
using System.Windows;
using System.Threading;
using Microsoft.Phone.Shell;

namespace DalsaBex.ApplicationServices
{
    public class RefreshApplicationIconService : IApplicationService
    {
        public string Recurrence { get; set; }
        public string ApplicationTileUrl { get; set; }

        public void StartService(ApplicationServiceContext context)
        {
            ThreadPool.QueueUserWorkItem(async =>
                                             {
                                                 try
                                                 {
                                                     ShellTileSchedule schedule = new ShellTileSchedule();

                                                     // Nothing is changed if the newly created schedule
                                                     // already reports interval recurrence.
                                                     if (schedule.Recurrence == UpdateRecurrence.Interval)
                                                         return;

                                                     // A null or empty Recurrence leaves the tile
                                                     // unscheduled; otherwise it must name an
                                                     // UpdateInterval value.
                                                     if (!String.IsNullOrEmpty(Recurrence))
                                                     {
                                                         schedule.Recurrence = UpdateRecurrence.Interval;
                                                         // The first update is set for one minute after the
                                                         // current time, with later updates following the
                                                         // parsed interval.
                                                         schedule.StartTime = DateTime.Now.AddMinutes(1);
                                                         schedule.Interval = Recurrence.EnumParse<UpdateInterval>(true);
                                                         // A null ApplicationTileUrl makes the Uri
                                                         // constructor throw here, which the empty catch
                                                         // absorbs before Start is reached.
                                                         schedule.RemoteImageUri = new Uri(ApplicationTileUrl);
                                                         schedule.Start();
                                                     }
                                                 }
                                                 catch { }
                                             });
        }

        /// <summary>
        /// Stopping does not touch the tile schedule, so a schedule that was started stays in
        /// place.
        /// </summary>
        public void StopService()
        {
        }
    }
}
