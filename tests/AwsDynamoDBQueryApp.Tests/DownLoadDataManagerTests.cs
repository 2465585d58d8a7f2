/*
 * Exercises DownLoadDataManager as a store of downloaded rows keyed by MAC address: storing
 * copies, checking, loading, dropping one device and clearing all. The second test shows that an
 * empty download still marks the device as downloaded.
 */
using System.Collections.Generic;
using AwsDynamoDBQueryApp;
using Xunit;

public class DownLoadDataManagerTests
{
    private static DeviceDBUnit Row()
    {
        return new DeviceDBUnit(1, DeviceDBUnitTests.Payload(), DeviceDBUnitTests.SeqSort, "Home-Living-Sensor");
    }

    [Fact]
    public void DownloadedRows_AreKeptAsIndependentCopiesUntilDropped()
    {
        var manager = new DownLoadDataManager();
        var row = Row();
        var downloaded = new List<DeviceDBUnit> { row };

        manager.CloneData("AA:BB:CC:00:00:01", downloaded);
        manager.CloneData("AA:BB:CC:00:00:02", new List<DeviceDBUnit> { Row() });
        // Changing the caller's row and clearing its list after storing proves that the manager
        // kept its own copies.
        row.No = 99;
        downloaded.Clear();

        Assert.True(manager.isCheckData("AA:BB:CC:00:00:01"));
        var stored = Assert.Single(manager.LoadData("AA:BB:CC:00:00:01"));
        Assert.NotSame(row, stored);
        Assert.Equivalent(Row(), stored, strict: true);

        manager.DeleteData("AA:BB:CC:00:00:01");
        Assert.False(manager.isCheckData("AA:BB:CC:00:00:01"));
        // After DeleteData, LoadData returns null, not an empty list, while the other device's
        // rows stay.
        Assert.Null(manager.LoadData("AA:BB:CC:00:00:01"));
        Assert.True(manager.isCheckData("AA:BB:CC:00:00:02"));

        manager.Init();
        Assert.False(manager.isCheckData("AA:BB:CC:00:00:02"));
    }

    [Fact]
    public void DownloadWithNoRows_MarksTheDeviceAsDownloadedAndEmpty()
    {
        var manager = new DownLoadDataManager();

        manager.CloneData("AA:BB:CC:00:00:01", new List<DeviceDBUnit>());

        Assert.True(manager.isCheckData("AA:BB:CC:00:00:01"));
        Assert.Empty(manager.LoadData("AA:BB:CC:00:00:01"));
    }
}
