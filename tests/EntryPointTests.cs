using System;
using System.Collections.Concurrent;
using System.IO;
using Plugin;
using Resto.Front.Api;
using Stubs;
using Xunit;

public class EntryPointTests
{
    private readonly StringWriter console = new StringWriter();

    public EntryPointTests() => Console.SetOut(console);

    [Fact]
    public void StartSendsTheHostTagsToSentryAndStopEndsTheLog()
    {
        var envelopes = new ConcurrentQueue<string>();
        // The DSN points the SDK at the server started on the next line, on port 8123.
        Environment.SetEnvironmentVariable("SENTRY_DSN", "http://key@127.0.0.1:8123/1");
        using (new SentryServer(8123, envelopes.Enqueue))
        {
            PluginContext.Operations = new OperationService("Till 1", "Cafe", "D-07");
            new EntryPoint().Dispose();
        }
        var sent = string.Concat(envelopes);
        Assert.Contains("\"TerminalName\":\"Till 1\",\"RestaurantName\":\"Cafe\",\"DepartmentCode\":\"D-07\"", sent);
        Assert.Contains("ObneDex started on terminal", sent);
        Assert.Contains("WARN Start project:", console.ToString());
        Assert.DoesNotContain("ERROR", console.ToString());
        Assert.EndsWith("INFO Plugin stopped." + Environment.NewLine, console.ToString());
    }

    [Fact]
    public void AHostWithoutARestaurantStopsTheStart()
    {
        // With only one name, the stub's GetHostRestaurant indexes past the array, and the test
        // expects that failure to show as ERROR with no start line.
        PluginContext.Operations = new OperationService("Till 1");
        new EntryPoint();
        Assert.Contains("ERROR", console.ToString());
        Assert.DoesNotContain("Start project", console.ToString());
    }
}
