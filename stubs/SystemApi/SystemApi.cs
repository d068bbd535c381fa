// Stand-in for the system API (NationalInstruments.SystemApi): the hardware items of this machine
// as property bags keyed by attribute tags. The host part or a test adds the items.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.SystemApi
{
    public struct AttributeTag
    {
        public static readonly AttributeTag ModelName = new AttributeTag(0x00010000);
        public static readonly AttributeTag DriverUserAlias0 = new AttributeTag(0x00020000);
        public static readonly AttributeTag DriverProgName0 = new AttributeTag(0x00030000);
        public static readonly AttributeTag DriverItemName0 = new AttributeTag(0x00040000);
        public static readonly AttributeTag ConnectsToLinkName = new AttributeTag(0x00050000);

        public AttributeTag(int value)
        {
            Value = value;
        }

        public int Value { get; }

        public static explicit operator AttributeTag(int value) => new AttributeTag(value);
    }
}

namespace NationalInstruments.SystemApi.Hardware
{
    /// <summary>
    /// One hardware item's properties; a property the item lacks reads as null.
    /// </summary>
    public sealed class HardwareItem : Dictionary<AttributeTag, object>
    {
        public object GetProperty(AttributeTag tag) => TryGetValue(tag, out var value) ? value : null;

        public bool ContainsProperty(AttributeTag tag) => ContainsKey(tag);
    }

    public sealed class HardwareManager
    {
        private readonly List<HardwareItem> _items = new List<HardwareItem>();

        public static HardwareManager LocalInstance { get; } = new HardwareManager();

        public void AddItem(HardwareItem item)
        {
            lock (_items)
            {
                _items.Add(item);
            }
        }

        public void RemoveItem(HardwareItem item)
        {
            lock (_items)
            {
                _items.Remove(item);
            }
        }

        public IEnumerable<HardwareItem> GetAllItems(Func<HardwareItem, bool> filter)
        {
            lock (_items)
            {
                return _items.Where(filter).ToList();
            }
        }
    }
}
