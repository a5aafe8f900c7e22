// Stand-in for the WMI host behind Microsoft.Management.Infrastructure, used where no WMI host can be
// reached (not on Windows). It answers the four classes that the system report asks for with this
// machine's own values; a value that can't be read is null, and any other class throws.
using System.Runtime.InteropServices;

namespace Microsoft.Management.Infrastructure;

public sealed class CimProperty(object value)
{
    public object Value { get; } = value;
}

public sealed class CimInstance(IReadOnlyDictionary<string, CimProperty> properties)
{
    public IReadOnlyDictionary<string, CimProperty> CimInstanceProperties { get; } = properties;
}

public sealed class CimSession : IDisposable
{
    private const string DmiFolder = "/sys/class/dmi/id";

    private CimSession()
    {
    }

    /// <summary>Opens a session on this machine; a computer name is not supported.</summary>
    public static CimSession Create(string computerName) => computerName is null
        ? new CimSession()
        : throw new NotSupportedException("Only the local machine can be queried.");

    /// <summary>Answers "SELECT * FROM class" for the classes the system report reads.</summary>
    public IEnumerable<CimInstance> QueryInstances(string namespaceName, string queryDialect, string queryExpression)
    {
        string wmiClass = queryExpression.Split(' ', StringSplitOptions.RemoveEmptyEntries).Last();
        Dictionary<string, object> values = wmiClass switch
        {
            "Win32_OperatingSystem" => new()
            {
                ["Caption"] = RuntimeInformation.OSDescription,
                ["Version"] = Environment.OSVersion.Version.ToString(),
                ["CSName"] = Environment.MachineName,
            },
            "Win32_ComputerSystem" => new()
            {
                ["Manufacturer"] = ReadLine(Path.Combine(DmiFolder, "sys_vendor")),
                ["Model"] = ReadLine(Path.Combine(DmiFolder, "product_name")),
            },
            "Win32_BIOS" => new()
            {
                ["Manufacturer"] = ReadLine(Path.Combine(DmiFolder, "bios_vendor")),
                ["SMBIOSBIOSVersion"] = ReadLine(Path.Combine(DmiFolder, "bios_version")),
            },
            "Win32_Processor" => new()
            {
                ["Manufacturer"] = ReadCpuInfo("vendor_id") ?? ReadCpuInfo("CPU implementer"),
                ["Caption"] = ReadCpuInfo("model name") ?? RuntimeInformation.ProcessArchitecture.ToString(),
                ["MaxClockSpeed"] = uint.TryParse(ReadLine("/sys/devices/system/cpu/cpu0/cpufreq/cpuinfo_max_freq"), out uint kiloHertz)
                    ? kiloHertz / 1000
                    : null,
            },
            _ => throw new NotSupportedException($"Invalid class \"{wmiClass}\" in {namespaceName}."),
        };

        return [new CimInstance(values.ToDictionary(pair => pair.Key, pair => new CimProperty(pair.Value)))];
    }

    public void Dispose()
    {
    }

    private static string ReadLine(string path)
    {
        try
        {
            string line = File.ReadLines(path).FirstOrDefault()?.Trim();
            return string.IsNullOrEmpty(line) ? null : line;
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            return null;
        }
    }

    /// <summary>The value of the first "name : value" line of /proc/cpuinfo with that name.</summary>
    private static string ReadCpuInfo(string name)
    {
        try
        {
            return File.ReadLines("/proc/cpuinfo")
                .Select(line => line.Split(':', 2))
                .FirstOrDefault(parts => parts.Length == 2 && parts[0].Trim() == name)?[1].Trim();
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            return null;
        }
    }
}
