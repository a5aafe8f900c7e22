/*
 * Tests of StorageEvent: severities and en-US messages built from sample drives and volumes, XML
 * round trips of a single event and of a list, equality and hashing that still agree after a round
 * trip, and exceptions for an out-of-range severity or for drive data that fits no message form.
 */
using System.Xml;
using System.Xml.Serialization;
using SSI_Managed;
using Xunit;

namespace IAStorCommon.Tests;

public class StorageEventTests
{
    [Fact]
    public void EventsOfDrivesAndVolumesHaveMessagesAndRoundTripThroughXml()
    {
        var storage = new TestStorage();
        Drive drive = storage.Drive("SA0002");
        StorageEvent failed = StorageEvent.CreateDriveFailedEvent(drive);

        Assert.Equal(EventSeverity.Error, failed.Severity);
        // SA0002 in the sample file is a SATA disk on controller 0, port 1, and the message is
        // built from those fields.
        Assert.Equal("Disk failed: SATA disk at Controller 0, Port 1.", failed.GetMessage(TestStorage.Culture));
        Assert.Equal("Disk removed: SATA disk, used as array member.", StorageEvent.CreateRemovedDriveEvent(drive).GetMessage(TestStorage.Culture));
        Assert.Equal("Volume Parity is degraded.", StorageEvent.CreateVolumeDegradedEvent(storage.Volume("Parity")).GetMessage(TestStorage.Culture));
        Assert.Equal("The trial period has started: 30 days remain.", StorageEvent.GetTrialStartedMessage(30, TestStorage.Culture));
        Assert.Equal("The trial period has expired.", StorageEvent.GetTrialExpiredMessage(TestStorage.Culture));

        var serializer = new XmlSerializer(typeof(StorageEvent));
        var xml = new StringWriter();
        serializer.Serialize(xml, failed);
        var read = (StorageEvent)serializer.Deserialize(new StringReader(xml.ToString()));

        Assert.Equal(failed, read);
        // The set holds one item only if equal events also have equal hash codes.
        Assert.Single(new HashSet<StorageEvent> { failed, read });
        Assert.False(read.IsEmpty);
        // A default-constructed event counts as empty; the polling tests use that to filter events
        // out.
        Assert.True(new StorageEvent().IsEmpty);

        var listSerializer = new XmlSerializer(typeof(List<StorageEvent>));
        // The list also contains an event with no data, so the list serializer must handle both
        // forms.
        List<StorageEvent> events = [new StorageEvent(EventSeverity.Information, EventType.StartedEventManager, default), failed];
        xml = new StringWriter();
        listSerializer.Serialize(xml, events);
        Assert.Equal(events, (List<StorageEvent>)listSerializer.Deserialize(new StringReader(xml.ToString())));
    }

    [Fact]
    public void ReadXmlRefusesASeverityOutOfRange()
    {
        // Severity 9 lies outside the defined severities, and ReadXml must reject it.
        var reader = XmlReader.Create(new StringReader("<StorageEvent><Severity>9</Severity><Type>1031</Type></StorageEvent>"));

        Assert.Throws<ArgumentException>(() => new StorageEvent().ReadXml(reader));
    }

    [Fact]
    public void GetMessageRefusesDriveDataThatFitsNeitherBranch()
    {
        // The two data strings "3" and "2" match neither of the drive forms GetMessage formats, so
        // it throws instead of writing a message.
        var storageEvent = new StorageEvent(EventSeverity.Error, EventType.DriveFailed, default, "3", "2");

        Assert.Throws<ArgumentOutOfRangeException>(() => storageEvent.GetMessage(TestStorage.Culture));
    }
}
