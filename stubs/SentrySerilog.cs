// Stand-in for Sentry.Serilog: a Serilog sink that sends events and breadcrumbs through the Sentry SDK.
using System;
using Sentry;
using Sentry.Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Sentry.Serilog
{
    public class SentrySerilogOptions : SentryOptions
    {
        /// <summary>
        /// Both minimums default to Verbose in this stub, so when left unset every event is both
        /// captured and added as a breadcrumb; Sentry.Serilog defaults them to Information for
        /// breadcrumbs and Error for events.
        /// </summary>
        public LogEventLevel MinimumBreadcrumbLevel { get; set; }
        public LogEventLevel MinimumEventLevel { get; set; }
    }
}

namespace Serilog
{
    public static class SentrySinkExtensions
    {
        public static LoggerConfiguration Sentry(this LoggerSinkConfiguration writeTo, Action<SentrySerilogOptions> configure)
        {
            var options = new SentrySerilogOptions();
            configure(options);
            return writeTo.Sink(new SentrySink(options, SentrySdk.Init(options)));
        }

        private sealed class SentrySink : ILogEventSink, IDisposable
        {
            private readonly SentrySerilogOptions options;
            private readonly IDisposable sdk;

            public SentrySink(SentrySerilogOptions options, IDisposable sdk)
            {
                this.options = options;
                this.sdk = sdk;
            }

            public void Emit(LogEvent logEvent)
            {
                // Serilog's levels run from Verbose to Fatal, Sentry's from Debug to Fatal.
                var level = (int)logEvent.Level;
                var message = logEvent.RenderMessage();
                if (logEvent.Level >= options.MinimumEventLevel)
                    SentrySdk.CaptureEvent(new SentryEvent(logEvent.Exception) { Message = message, Level = (SentryLevel)Math.Max(0, level - 1) });
                if (logEvent.Level >= options.MinimumBreadcrumbLevel)
                    SentrySdk.AddBreadcrumb(message, level: (BreadcrumbLevel)Math.Max(-1, level - 2));
            }

            public void Dispose() => sdk.Dispose();
        }
    }
}
