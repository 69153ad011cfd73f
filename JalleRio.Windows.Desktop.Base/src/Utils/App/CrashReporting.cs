using System;
using System.Collections.Generic;
using System.Linq;
using JalleRio.Windows.Core.Interfaces.Platform;
using Mindscape.Raygun4Net;

namespace JalleRio.Windows.Desktop.Utils.App
{
    /// <summary>
    /// Sends crashes to the crash-report service through the program's client, tagged with the
    /// program's tags. Reporting never throws.
    /// </summary>
    public abstract class CrashReporting : ICrashReporting
    {
        public abstract RaygunClient CrashClient { get; }

        public abstract IEnumerable<string> BaseTags { get; }

        public virtual void ReportCrash(Exception exception)
        {
            if (exception == null)
            {
                return;
            }

            try
            {
                CrashClient.Send(exception, BaseTags.ToList());
            }
            catch (Exception)
            {
                // A failing report must not hide the crash being reported.
            }
        }
    }
}
