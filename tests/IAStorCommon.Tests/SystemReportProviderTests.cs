/*
 * GatherSystemReport returns three builders: system, software and hardware information. With the
 * flag set, the report starts with a title and section headings. Without it, the first section
 * begins at the operating system line. The hardware section lists the sample file's controller,
 * drives and volumes in blocks separated by blank lines.
 */
using System.Text;
using Xunit;

namespace IAStorCommon.Tests;

public class SystemReportProviderTests
{
    [Fact]
    public async Task ReportHasSystemSoftwareAndHardwareSections()
    {
        var provider = new SystemReportProvider(new TestStorage().Management);
        StringBuilder[] report = await provider.GatherSystemReport(TestStorage.Culture, true);
        string system = report[0].ToString();
        string hardware = report[2].ToString();

        Assert.Equal(3, report.Length);
        Assert.StartsWith("System Report\n\nSystem Information", system);
        Assert.Contains("Computer name: " + Environment.MachineName, system);
        Assert.Contains("Processor: ", system);
        Assert.Contains("Firmware: ", system);
        Assert.StartsWith("Software Information", report[1].ToString());
        Assert.Contains("Controller: SATA RAID controller", report[1].ToString());
        Assert.StartsWith("Hardware Information", hardware);
        Assert.Contains("Location: SATA RAID controller 0, Port 1", hardware);
        Assert.Contains("Serial number: NV0005", hardware);
        Assert.StartsWith("User interface version: ", SystemReportProvider.GetUxVersion(TestStorage.Culture));
        Assert.StartsWith("Operating system: ", (await provider.GatherSystemReport(TestStorage.Culture))[0].ToString());

        // Blocks are split at blank lines, and a volume block is one whose first line starts with
        // "Volume: ".
        string[] volumes = hardware.Split(Environment.NewLine + Environment.NewLine).Where(block => block.StartsWith("Volume: ")).ToArray();
        // The expected volume order follows the report's own order, not alphabetical order.
        Assert.Equal(new[] { "Mirror", "Parity", "Data", "System" }, volumes.Select(block => block.Split(Environment.NewLine)[0]["Volume: ".Length..]));
        // RAID 5 volumes, and only those, must list a write hole policy and verification errors.
        Assert.All(volumes, block => Assert.Equal(block.Contains("RAID level: RAID 5"), block.Contains("RAID write hole policy: ")));
        Assert.All(volumes, block => Assert.Equal(block.Contains("RAID level: RAID 5"), block.Contains("Verification errors: ")));
    }
}
