/*
 * A plain record of one device's room, home, name, MAC address and registration date, all kept as
 * strings, together with the WPF tree item and check box that display it.
 */
using System.Windows.Controls;

namespace AwsDynamoDBQueryApp
{
    public class Device
    {
        public string roomidx { get; set; }
        public string roomname { get; set; }
        public string homename { get; set; }
        public string devicename { get; set; }
        public string macaddress { get; set; }
        // UTC date-time string of the device's registration.
        public string createdate { get; set; }
        public TreeViewItem parentTreeViewItem { get; set; }
        public CheckBox parentCheckBox { get; set; }

        public Device()
        {
        }

        /// <summary>
        /// The copy is made member by member. The two controls are references, so the copy and the
        /// original point at the same tree item and check box.
        /// </summary>
        public Device(Device other)
        {
            roomidx = other.roomidx;
            roomname = other.roomname;
            homename = other.homename;
            devicename = other.devicename;
            macaddress = other.macaddress;
            createdate = other.createdate;
            parentTreeViewItem = other.parentTreeViewItem;
            parentCheckBox = other.parentCheckBox;
        }
    }
}
