using System.Collections.Generic;

namespace AwsDynamoDBQueryApp
{
    // The login service's answer; the member names are its JSON keys.
    public class LoginData
    {
        // 0 when signed in.
        public int error { get; set; }
        public List<DeviceLocation> home { get; set; }
    }
}
