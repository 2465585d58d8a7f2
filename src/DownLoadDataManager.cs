/*
 * Keeps lists of DeviceDBUnit records in memory, keyed by device id, so they can be stored, looked
 * up and dropped. Saving uses Add, so the caller must check with isCheckData or remove an entry
 * before saving under the same id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AwsDynamoDBQueryApp
{
    public class DownLoadDataManager
    {
        Dictionary<string, List<DeviceDBUnit>> _downloadDeviceData = new Dictionary<string, List<DeviceDBUnit>>();
        public DownLoadDataManager()
        {
        }
        ~DownLoadDataManager()
        {
        }
        public void Init()
        {
            _downloadDeviceData.Clear();
        }
        public bool isCheckData(string deviceId)
        {
            return _downloadDeviceData.ContainsKey(deviceId);
        }
        public void DeleteData(string deviceId)
        {
            _downloadDeviceData.Remove(deviceId);
        }
        public void SaveData(string deviceid, List<DeviceDBUnit> data)
        {
            // Add throws ArgumentException if deviceid is already present. The list is kept by
            // reference.
            _downloadDeviceData.Add(deviceid, data);
        }
        public List<DeviceDBUnit> LoadData(string deviceId)
        {
            // Returns null when deviceId has no entry.
            _downloadDeviceData.TryGetValue(deviceId, out List<DeviceDBUnit> result);
            return result;
        }
        public void CloneData(string deviceId, List<DeviceDBUnit> data)
        {
            // A non-empty list is stored as a new list of DeviceDBUnit objects built from each
            // item. An empty list is stored as the same instance.
            if (data.Count > 0)
            {
                List<DeviceDBUnit> saveList = new List<DeviceDBUnit>(data.Count);
                data.ForEach(item => { saveList.Add(new DeviceDBUnit(item)); });
                _downloadDeviceData.Add(deviceId, saveList);
            }
            else
            {
                _downloadDeviceData.Add(deviceId, data);

            }
        }
        public void deleteKeyValue(string deviceId)
        {
            _downloadDeviceData.Remove(deviceId);
        }
    }
}
