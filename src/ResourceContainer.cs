/*
 * Stores resource stacks in a fixed list of slots, where null or a stack with amount 0 or less
 * means empty. Adding tops up matching stacks before taking empty slots and reports what did not
 * fit; removing empties the slots it drains to zero, and AutoArrange compacts stacks to the front.
 * Stack limits come from ResourceLoader.GetMaxStackSize, except in Add and CanAddItem, which take
 * them as arguments. Mutating methods raise onContainerChanged. Save writes the slot count and
 * then, per slot, a flag, key and amount, which the reading constructor expects in that order.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

// A slot inventory (ships, storages, tiles): storageCapacity slots, each empty (null) or one stack of a resource.
public class ResourceContainer
{
    /// <summary>
    /// One stack. Methods change its amount in place, so a reference from GetItemAt or getRawItems
    /// sees later changes until AutoArrange replaces the stacks with new objects.
    /// </summary>
    public class StoredItem
    {
        public string key;
        public int amount;

        public StoredItem(string _key, int _amount)
        {
            key = _key;
            amount = _amount;
        }
    }

    // result of Add: how much did not fit, and the first slot that received items (-1 if none)
    public class AddRecord
    {
        public int notAdded;
        public int firstIndex = -1;
    }

    /// <summary>
    /// Matches currentItems.Count after construction and after Expand.
    /// </summary>
    public int storageCapacity;
    public List<StoredItem> currentItems;
    public UnityEvent onContainerChanged = new UnityEvent();

    #region Constructors
    /// <summary>
    /// The slots are pre-filled with null so that every index below the capacity can be read and
    /// assigned; a capacity of 0 gives a container with no slots.
    /// </summary>
    public ResourceContainer(int _storageCapacity)
    {
        storageCapacity = _storageCapacity;
        currentItems = new List<StoredItem>(_storageCapacity);
        for (int i = 0; i < _storageCapacity; i++)
        {
            currentItems.Add(null);
        }
    }

    /// <summary>
    /// Reads the slot count first, which this() uses to build the empty slots. Then, for each slot,
    /// it reads a presence flag and, if the flag is set, the key and amount, in the order Save
    /// writes them.
    /// </summary>
    public ResourceContainer(BinaryReader reader, int saveVer) : this(reader.ReadInt32())
    {
        for (int i = 0; i < storageCapacity; i++)
        {
            if (reader.ReadBoolean())
            {
                currentItems[i] = new StoredItem(reader.ReadString(), reader.ReadInt32());
            }
        }
    }
    #endregion

    public void Save(BinaryWriter writer)
    {
        writer.Write(storageCapacity);
        foreach (StoredItem item in currentItems)
        {
            writer.Write(item != null);
            if (item != null)
            {
                writer.Write(item.key);
                writer.Write(item.amount);
            }
        }
    }

    /// <summary>
    /// This is the live list, so changes made through it raise no onContainerChanged.
    /// </summary>
    public List<StoredItem> getRawItems()
    {
        return currentItems;
    }

    // the stack in the slot, or null when the slot is empty or doesn't exist
    public StoredItem GetItemAt(int index)
    {
        // Negative or too large indexes give null instead of throwing, and a zero-amount stack
        // reads as empty.
        if (index < 0 || index >= currentItems.Count || currentItems[index] == null || currentItems[index].amount <= 0)
        {
            return null;
        }
        return currentItems[index];
    }

    #region Adding
    // fills the stacks of the same key first, then empty slots; what doesn't fit is reported back
    public AddRecord Add(string key, int amount, int maxStackSize)
    {
        AddRecord record = new AddRecord();
        // Pass 0 tops up stacks of this key and pass 1 fills empty slots. With maxStackSize 10,
        // slots [wood 7, empty, wood 9] and 8 wood: slot 0 takes 3, slot 2 takes 1, then slot 1
        // takes the other 4. firstIndex is then 0 and notAdded 0.
        for (int pass = 0; pass < 2; pass++)
        {
            for (int i = 0; i < currentItems.Count && amount > 0; i++)
            {
                StoredItem item = GetItemAt(i);
                if (pass == 0 ? (item == null || item.key != key) : item != null)
                {
                    continue;
                }
                // A stack already at or above maxStackSize gives 0 or less here and is skipped.
                int added = Mathf.Min(maxStackSize - (item != null ? item.amount : 0), amount);
                if (added <= 0)
                {
                    continue;
                }
                if (item == null)
                {
                    // A slot that held a zero-amount stack reads as empty, so it gets a new stack
                    // of this key.
                    item = currentItems[i] = new StoredItem(key, 0);
                }
                item.amount += added;
                amount -= added;
                if (record.firstIndex == -1)
                {
                    record.firstIndex = i;
                }
            }
        }
        record.notAdded = amount;
        // Raised even when nothing was added.
        onContainerChanged.Invoke();
        return record;
    }

    /// <summary>
    /// Counts space without changing anything: each empty slot offers a full stack, and each stack
    /// of the key offers its headroom. With maxStackSize 10, [wood 7, empty] and 12 wood: 12 - 3 -
    /// 10 = -1, so it fits.
    /// </summary>
    public bool CanAddItem(string key, int amount, int maxStackSize)
    {
        foreach (StoredItem item in currentItems)
        {
            if (item == null || item.amount <= 0)
            {
                amount -= maxStackSize;
            }
            else if (item.key == key)
            {
                amount -= Mathf.Max(0, maxStackSize - item.amount);
            }
        }
        return amount <= 0;
    }

    // true when every item of the other container would fit in here
    public bool CanMoveAllItemsFrom(ResourceContainer other)
    {
        // The check adds everything to a copy with the same slot count, so neither this container
        // nor the other one changes or raises its event.
        ResourceContainer copy = new ResourceContainer(storageCapacity);
        CopyItemsTo(copy);
        foreach (StoredItem item in other.currentItems)
        {
            if (item != null && item.amount > 0 && copy.Add(item.key, item.amount, ResourceLoader.GetMaxStackSize(item.key)).notAdded > 0)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Goes through target.Add, so stacks merge into the target's existing ones instead of keeping
    /// their slots.
    /// </summary>
    public void CopyItemsTo(ResourceContainer target)
    {
        foreach (StoredItem item in currentItems)
        {
            if (item != null && item.amount > 0)
            {
                target.Add(item.key, item.amount, ResourceLoader.GetMaxStackSize(item.key));
            }
        }
    }

    // moves all stacks into the target; what doesn't fit stays here
    public void MoveItems(ResourceContainer target)
    {
        for (int i = 0; i < currentItems.Count; i++)
        {
            StoredItem item = GetItemAt(i);
            if (item != null)
            {
                // The slot keeps whatever the target could not take, e.g. 6 left when only 4 of 10
                // fit.
                item.amount = target.Add(item.key, item.amount, ResourceLoader.GetMaxStackSize(item.key)).notAdded;
                if (item.amount <= 0) currentItems[i] = null;
            }
        }
        onContainerChanged.Invoke();
    }

    // moves only the stacks that fit whole into the target, the others stay here
    public void MoveItemsIfPossible(ResourceContainer target)
    {
        for (int i = 0; i < currentItems.Count; i++)
        {
            StoredItem item = GetItemAt(i);
            // Each check sees the target as already filled by the stacks moved before it.
            if (item != null && target.CanAddItem(item.key, item.amount, ResourceLoader.GetMaxStackSize(item.key)))
            {
                target.Add(item.key, item.amount, ResourceLoader.GetMaxStackSize(item.key));
                currentItems[i] = null;
            }
        }
        onContainerChanged.Invoke();
    }

    // grows the container to the given number of slots
    public void Expand(int newCapacity)
    {
        // Never shrinks: a smaller newCapacity leaves the slots as they are.
        while (currentItems.Count < newCapacity)
        {
            currentItems.Add(null);
        }
        storageCapacity = currentItems.Count;
        onContainerChanged.Invoke();
    }
    #endregion

    #region Removing
    // takes up to amount from the slot, returns what was taken (null for an empty slot)
    public StoredItem RemoveAt(int index, int amount)
    {
        StoredItem item = GetItemAt(index);
        if (item == null)
        {
            return null;
        }
        // Asking for more than the stack holds takes the whole stack: asking for 8 from a stack of
        // 5 returns 5 and empties the slot.
        int removed = Mathf.Min(amount, item.amount);
        item.amount -= removed;
        if (item.amount <= 0) currentItems[index] = null;
        onContainerChanged.Invoke();
        return new StoredItem(item.key, removed);
    }

    // takes up to amount of the key, last stacks first; returns how much was taken
    public int RemoveItem(string key, int amount, bool arrange = false)
    {
        int removed = 0;
        // Walks back from the last slot, so front stacks stay. [ore 4, ore 6] minus 7 takes 6,
        // then 1, leaving [ore 3, empty]. If the key runs short, the returned count is below
        // amount.
        for (int i = currentItems.Count - 1; i >= 0 && removed < amount; i--)
        {
            StoredItem item = GetItemAt(i);
            if (item != null && item.key == key)
            {
                int taken = Mathf.Min(amount - removed, item.amount);
                item.amount -= taken;
                removed += taken;
                if (item.amount <= 0) currentItems[i] = null;
            }
        }
        if (arrange)
        {
            AutoArrange();
        }
        onContainerChanged.Invoke();
        return removed;
    }

    // takes one piece of the first stack
    public StoredItem RemoveNextItemFromStack(bool arrange)
    {
        for (int i = 0; i < currentItems.Count; i++)
        {
            if (GetItemAt(i) != null)
            {
                // RemoveAt already raises onContainerChanged, and arranging raises it again.
                StoredItem taken = RemoveAt(i, 1);
                if (arrange)
                {
                    AutoArrange();
                }
                return taken;
            }
        }
        return null;
    }
    #endregion

    #region Queries
    public int CountAmount(string key)
    {
        int total = 0;
        foreach (StoredItem item in currentItems)
        {
            if (item != null && item.key == key)
            {
                total += item.amount;
            }
        }
        return total;
    }

    public bool hasAmount(string key, int amount)
    {
        return CountAmount(key) >= amount;
    }

    public bool hasItem(string key)
    {
        return CountAmount(key) > 0;
    }

    // total number of pieces in all slots
    public int ItemAmount()
    {
        int total = 0;
        foreach (StoredItem item in currentItems)
        {
            if (item != null)
            {
                total += item.amount;
            }
        }
        return total;
    }

    public int CountFreeSlots()
    {
        int free = 0;
        for (int i = 0; i < currentItems.Count; i++)
        {
            // Zero-amount stacks count as free, matching how Add and CanAddItem treat them.
            if (GetItemAt(i) == null)
            {
                free++;
            }
        }
        return free;
    }

    public bool IsEmpty()
    {
        return ItemAmount() <= 0;
    }

    // index of a random filled slot, -1 when empty
    public int GetRandomItemIndex()
    {
        List<int> filled = new List<int>();
        for (int i = 0; i < currentItems.Count; i++)
        {
            if (GetItemAt(i) != null)
            {
                filled.Add(i);
            }
        }
        // The int Random.Range excludes filled.Count, so every filled slot is equally likely.
        return filled.Count > 0 ? filled[Random.Range(0, filled.Count)] : -1;
    }

    // same pieces of the same resources in both
    public static bool AreEqual(ResourceContainer a, ResourceContainer b)
    {
        // Both directions are checked, so a key found only in b also fails. Only the totals per
        // key count, not the slot layout or how stacks are split.
        foreach (StoredItem item in a.currentItems)
        {
            if (item != null && a.CountAmount(item.key) != b.CountAmount(item.key)) return false;
        }
        foreach (StoredItem item in b.currentItems)
        {
            if (item != null && a.CountAmount(item.key) != b.CountAmount(item.key)) return false;
        }
        return true;
    }
    #endregion

    // merges partial stacks of the same resource and moves the stacks to the front
    public void AutoArrange()
    {
        List<StoredItem> arranged = new List<StoredItem>();
        foreach (StoredItem item in currentItems)
        {
            if (item == null || item.amount <= 0)
            {
                continue;
            }
            int maxStackSize = ResourceLoader.GetMaxStackSize(item.key);
            int amount = item.amount;
            // Each stack first tops up earlier arranged stacks of its key, and the rest becomes a
            // new stack. With max 10, [wood 4, stone 2, wood 8] becomes [wood 10, stone 2, wood
            // 2].
            foreach (StoredItem stack in arranged)
            {
                if (stack.key == item.key && stack.amount < maxStackSize)
                {
                    int moved = Mathf.Min(maxStackSize - stack.amount, amount);
                    stack.amount += moved;
                    amount -= moved;
                }
            }
            if (amount > 0)
            {
                arranged.Add(new StoredItem(item.key, amount));
            }
        }
        // Each source stack adds at most one arranged stack, so arranged never outnumbers the
        // slots; the remaining slots are cleared to null.
        for (int i = 0; i < currentItems.Count; i++)
        {
            currentItems[i] = i < arranged.Count ? arranged[i] : null;
        }
        onContainerChanged.Invoke();
    }
}
