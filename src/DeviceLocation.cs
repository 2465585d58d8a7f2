/*
 * One home or location from the sign-in answer: its type code, its name and the devices in it.
 */
using System.Collections.Generic;

namespace AwsDynamoDBQueryApp
{
    public class DeviceLocation
    {
        // 0 home, 1 office, 2 other.
        public int hometype { get; set; }
        public string homename { get; set; }
        public List<Device> device { get; set; }
    }
}
