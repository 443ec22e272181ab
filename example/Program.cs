using System;
using Resto.Front.Api;
using Stubs;

/// <summary>Does the host's part: starts the plugin and stops it on Enter.</summary>
internal static class Program
{
    private static void Main(string[] args)
    {
        using (new SentryServer(8000, Console.WriteLine))
        {
            PluginContext.Operations = new OperationService(args);
            using (new Plugin.EntryPoint())
                Console.ReadLine();
        }
    }
}
