/*
 * Turns one stored measurement item into a display row. The row holds a running number, the device
 * name, the SeqSort key, that key's time in both UTC and local form, and seven readings kept as
 * text. The four-argument constructor sets No and Id, then calls Create. Create derives both times
 * from the epoch-millisecond key and reads each reading by name from the payload map. The copy
 * constructor copies every field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Amazon.DynamoDBv2.Model;

namespace AwsDynamoDBQueryApp
{
    public class DeviceDBUnit
    {
        private const string TimeFormat = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// The epoch base is marked Utc, so times added to it are UTC times that ToLocalTime then
        /// shifts into the machine's zone.
        /// </summary>
        private static readonly DateTime utc19700101 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public int No { get; set; }
        public string CreateTime { get; set; }
        public string DeviceTime { get; set; }
        public string Id { get; set; }
        public long SeqSort { get; set; }
        public string Pm100 { get; set; }
        public string Pm25 { get; set; }
        public string Pm10 { get; set; }
        public string Co2 { get; set; }
        public string Voc { get; set; }
        public string Temp { get; set; }
        public string Humi { get; set; }

        public DeviceDBUnit()
        {
        }

        public DeviceDBUnit(DeviceDBUnit other)
        {
            No = other.No;
            CreateTime = other.CreateTime;
            DeviceTime = other.DeviceTime;
            Id = other.Id;
            SeqSort = other.SeqSort;
            Pm100 = other.Pm100;
            Pm25 = other.Pm25;
            Pm10 = other.Pm10;
            Co2 = other.Co2;
            Voc = other.Voc;
            Temp = other.Temp;
            Humi = other.Humi;
        }

        public DeviceDBUnit(int no, AttributeValue payload, long seqSort, string deviceName)
        {
            No = no;
            Id = deviceName;
            Create(payload, seqSort);
        }

        // payload is the item's "Payload" map; seqSort is the SeqSort key, epoch milliseconds in UTC.
        public void Create(AttributeValue payload, long seqSort)
        {
            // Example: a seqSort of 90000 lands 00:01:30 past the epoch in UTC, and DeviceTime
            // shows that nine hours later on a machine at UTC+9.
            DateTime utc = utc19700101.AddMilliseconds(seqSort);
            SeqSort = seqSort;
            // InvariantCulture keeps the pattern's separators and digits fixed whatever the
            // machine's culture is.
            CreateTime = utc.ToString(TimeFormat, CultureInfo.InvariantCulture);
            DeviceTime = utc.ToLocalTime().ToString(TimeFormat, CultureInfo.InvariantCulture);

            Pm100 = GetText(payload.M, "pm100");
            Pm25 = GetText(payload.M, "pm25");
            Pm10 = GetText(payload.M, "pm10");
            Co2 = GetText(payload.M, "co2");
            Voc = GetText(payload.M, "voc");
            Temp = GetText(payload.M, "temp");
            Humi = GetText(payload.M, "humi");
        }

        // A value is a number (N) or a string (S); either is kept as its text.
        private static string GetText(Dictionary<string, AttributeValue> map, string key)
        {
            AttributeValue value;
            // A missing key gives null. If both N and S were set, N would win.
            return map.TryGetValue(key, out value) ? value.N ?? value.S : null;
        }
    }
}
