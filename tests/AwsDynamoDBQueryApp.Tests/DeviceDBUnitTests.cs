/*
 * Checks a row built from a sample payload and a fixed SeqSort. The row must keep its number and
 * name, show the key as both UTC and local time, and carry each reading's text whether the payload
 * gives it as a number or a string.
 */
using System.Collections.Generic;
using Amazon.DynamoDBv2.Model;
using AwsDynamoDBQueryApp;
using Xunit;

public class DeviceDBUnitTests
{
    // 2024-03-31 15:30:05 UTC, which the tests' time zone (Asia/Seoul, tests.runsettings) shows as
    // 2024-04-01 00:30:05: the row's month is its local one.
    public const long SeqSort = 1711899005000;

    public static AttributeValue Payload()
    {
        // voc and temp are strings and the rest are numbers, so both sides of the N-or-S lookup
        // are exercised.
        return new AttributeValue
        {
            M = new Dictionary<string, AttributeValue>
            {
                { "pm100", new AttributeValue { N = "35" } },
                { "pm25", new AttributeValue { N = "21" } },
                { "pm10", new AttributeValue { N = "12" } },
                { "co2", new AttributeValue { N = "612" } },
                { "voc", new AttributeValue { S = "0.25" } },
                { "temp", new AttributeValue { S = "23.5" } },
                { "humi", new AttributeValue { N = "41" } }
            }
        };
    }

    [Fact]
    public void RowFromPayloadAndSeqSort_ShowsTheMeasurementAtItsLocalTime()
    {
        var row = new DeviceDBUnit(7, Payload(), SeqSort, "Home-Living-Sensor");

        Assert.Equal(7, row.No);
        Assert.Equal("Home-Living-Sensor", row.Id);
        // This holds only when the test runs in the zone the settings file names: the local time
        // is nine hours past the UTC time expected below.
        Assert.Equal("2024-04-01 00:30:05", row.DeviceTime);
        Assert.Equal("2024-03-31 15:30:05", row.CreateTime);
        Assert.Equal(SeqSort, row.SeqSort);
        Assert.Equal(new[] { "35", "21", "12", "612", "0.25", "23.5", "41" },
            new[] { row.Pm100, row.Pm25, row.Pm10, row.Co2, row.Voc, row.Temp, row.Humi });
    }
}
