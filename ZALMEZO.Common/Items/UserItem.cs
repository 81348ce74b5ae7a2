using System;

namespace ZALMEZO.Common.Items
{
    /// <summary>
    /// A device owner found by a search; two items are equal when they are the same directory
    /// object.
    /// </summary>
    public class UserItem
    {
        public Guid ObjectGUID { get; set; }
        public string UserName { get; set; }
        public string DisplayName { get; set; }
        public string Email { get; set; }
        public DateTime? WhenChanged { get; set; }

        public override bool Equals(object obj) => obj is UserItem other && other.ObjectGUID == ObjectGUID;

        public override int GetHashCode() => ObjectGUID.GetHashCode();
    }
}
