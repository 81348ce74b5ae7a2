using System;
using Newtonsoft.Json;
using ZALMEZO.Common.Enums;

namespace ZALMEZO.Common.Items
{
    /// <summary>
    /// One ActiveSync device of a user; two items are equal when they are the same directory
    /// object.
    /// </summary>
    public class DeviceItem
    {
        public Guid ObjectGUID { get; set; }
        public string Id { get; set; }
        public string Model { get; set; }
        public string Os { get; set; }
        public string FriendlyName { get; set; }
        public string DeviceType { get; set; }
        public DateTime? CreatedTime { get; set; }
        public DateTime? ModifiedTime { get; set; }
        public DateTime? FirstSyncTime { get; set; }
        public bool IsActive { get; set; }
        public bool ShowDeleteButton { get; set; }
        public string msExchUserDisplayName { get; set; }
        public DeviceAccessState DeviceAccessState { get; set; }
        public DeviceAccessStateReason DeviceAccessStateReason { get; set; }

        /// <summary>
        /// The owner's display name, the same value as msExchUserDisplayName.
        /// </summary>
        [JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public string ExchUserDisplayName { get => msExchUserDisplayName; set => msExchUserDisplayName = value; }

        public override bool Equals(object obj) => obj is DeviceItem other && other.ObjectGUID == ObjectGUID;

        public override int GetHashCode() => ObjectGUID.GetHashCode();
    }
}
