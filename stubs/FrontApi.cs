// Stand-in for the host's plugin API: the members that the plugin calls, with the host's log on the console.
using System;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable { }

    public static class PluginContext
    {
        public static HostLog Log { get; } = new HostLog();
        public static OperationService Operations { get; set; }
    }

    public sealed class HostLog
    {
        public void Info(string message) => Console.WriteLine("INFO " + message);
        public void Warn(string message) => Console.WriteLine("WARN " + message);
        public void Error(string message, Exception exception) => Console.WriteLine("ERROR " + (exception?.ToString() ?? message));
    }

    public sealed class OperationService
    {
        private readonly Guid terminalId = Guid.NewGuid();
        private readonly string[] host;

        // The host's terminal name, restaurant name and department code.
        public OperationService(params string[] host) => this.host = host;

        public (Guid Id, string Name) GetHostTerminal() => (terminalId, host[0]);
        public (string Name, string DepartmentCode) GetHostRestaurant() => (host[1], host[2]);
    }
}

namespace Resto.Front.Api.Attributes
{
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId) { }
    }
}
