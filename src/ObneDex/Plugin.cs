using System;
using System.Collections.Generic;
using Serilog;

namespace Plugin.ObneDex
{
    /// <summary>What the module holds of the host.</summary>
    internal static class PluginContext
    {
        public static string TerminalName { get; private set; }

        public static void Initialize() => TerminalName = Resto.Front.Api.PluginContext.Operations.GetHostTerminal().Name;
    }

    /// <summary>The ObneDex module, started and stopped by the entry point.</summary>
    internal static class Plugin
    {
        public static void Run(Stack<IDisposable> subscriptions) => Log.Information("ObneDex started on terminal {TerminalName}", PluginContext.TerminalName);

        public static void Stop() => Log.Information("ObneDex stopped on terminal {TerminalName}", PluginContext.TerminalName);
    }
}
