/*
 * Serves as the iiko front plugin's entry point: it starts the plugin when the host constructs it
 * and tears it down on Dispose. The constructor sets up Serilog with a Sentry sink and an iiko
 * sink, initializes the view session, then starts ObneDex.Plugin, which pushes its subscriptions
 * onto a shared stack. Dispose undoes this in reverse order: it stops the plugin, pops and
 * disposes each subscription, shuts down the view session, and flushes the logger last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Awesome.Iiko.ViewSession;
using Plugin.Extension;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Serilog;
using Serilog.Events;

namespace Plugin
{
    [PluginLicenseModuleId(21016318)]
    public sealed class EntryPoint : IFrontPlugin, IDisposable
    {
        /// <summary>
        /// Filled by ObneDex.Plugin.Run; as a stack, Dispose releases subscriptions in reverse
        /// order of registration.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        public EntryPoint()
        {
            subscriptions = new Stack<IDisposable>();
            // Any startup failure is logged to the host log and swallowed, so construction never
            // throws, but the steps after the failing one are skipped.
            try
            {
                // The logger is configured before the other steps so their Serilog calls reach the
                // sinks.
                InitializeComponents();
                ViewSession.Initialize();
                ObneDex.Plugin.Run(subscriptions);
                // Logged at Warning so it meets Sentry's MinimumEventLevel and is sent as an
                // event, not only as a breadcrumb.
                Log.Warning("Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}",
                    "iiko-obnedex",
                    "0.3.4",
                    "dev");
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
        }

        #region Components

        private void InitializeComponents()
        {
            InitializeLogger();
            ObneDex.PluginContext.Initialize();
        }

        private static void InitializeLogger()
        {
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", "iiko-obnedex")
                .Enrich.WithProperty("SourceName", "plugin")
                .Enrich.WithProperty("ReleaseVersion", "0.3.4")
                .Enrich.WithProperty("ReleaseType", "dev")
                .WriteTo.Sentry(item => {
                    item.Dsn = Environment.GetEnvironmentVariable("SENTRY_DSN") ?? "<sentry-dsn>";
                    item.SendDefaultPii = true;
                    item.StackTraceMode = Sentry.StackTraceMode.Enhanced;
                    item.MaxBreadcrumbs = 300;
                    item.Environment = "dev";
                    item.Release = "0.3.4";
                    // Minimum level of events ({lowest: trace, highest: critical}) that will be recorded as breadcrumbs
                    item.MinimumBreadcrumbLevel = LogEventLevel.Information;
                    // Minimum level needed to send events {lowest: trace, highest: critical}
                    item.MinimumEventLevel = LogEventLevel.Warning;
                    item.DefaultTags.Add("ProjectName", "iiko-obnedex");
                    item.DefaultTags.Add("SourceName", "plugin");
                    item.DefaultTags.Add("ReleaseVersion", "0.3.4");
                    item.DefaultTags.Add("ReleaseType", "dev");
                    // This queries the host while the configuration is built; if it throws,
                    // CreateLogger is never reached and Log.Logger stays unassigned.
                    AddIikoTags(item);
                })
                .WriteTo.IikoSink()
                .CreateLogger();
        }

        /// <summary>
        /// Attaches the host terminal's id and name and the restaurant's name and department code
        /// as default tags on each Sentry event.
        /// </summary>
        private static void AddIikoTags(Sentry.Serilog.SentrySerilogOptions item)
        {
            var terminal = PluginContext.Operations.GetHostTerminal();
            item.DefaultTags.Add("TerminalId", terminal.Id.ToString());
            item.DefaultTags.Add("TerminalName", terminal.Name);
            var restaurant = PluginContext.Operations.GetHostRestaurant();
            item.DefaultTags.Add("RestaurantName", restaurant.Name);
            item.DefaultTags.Add("DepartmentCode", restaurant.DepartmentCode);
        }

        #endregion

        #region Dispose

        public void Dispose()
        {
            try
            {
                // InvalidComObjectException is ignored silently, while other errors are logged;
                // either way teardown continues.
                ObneDex.Plugin.Stop();
            }
            catch (InvalidComObjectException)
            {
                //Nop
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            while (subscriptions.Any())
            {
                try
                {
                    // Each subscription is disposed in its own try, so one failure doesn't stop
                    // the rest.
                    subscriptions.Pop().Dispose();
                }
                catch (InvalidComObjectException)
                {
                    //Nop
                }
                catch (Exception e)
                {
                    PluginContext.Log.Error(e.Message, e);
                }
            }

            try
            {
                ViewSession.Shutdown();
            }                
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // The flush comes after all teardown steps, so errors logged during teardown are still
            // delivered.
            Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }

        #endregion
    }
}
