/*
 * Keeps a ScriptableObject list of records sorted by one field, whose name is stored in
 * primaryKeyName. It looks records up by that field's value with a binary search done through
 * reflection. GetRecord returns one match or null, and GetRecords widens a match to the whole run
 * of equal keys. AssetBundleConfig is this table over records that hold a path, a folder path and
 * a size.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class AssetBundleConfigRecord
{
    public string path;
    public string folderPath;
    public long size;
}

public class AssetBundleConfig : BNDataTable<AssetBundleConfigRecord> { }

public class BNDataTable<TRecord> : ScriptableObject where TRecord : class
{
    /// <summary>
    /// Must name a public field of TRecord whose values implement IComparable, and records must be
    /// sorted ascending on that field or the search misses entries.
    /// </summary>
    [SerializeField] private string primaryKeyName;

    [SerializeField] public List<TRecord> records = new List<TRecord>();

    /// <summary>
    /// Cached on the first BinarySearch call. GetRecords reads it only after BinarySearch has set
    /// it.
    /// </summary>
    private FieldInfo primaryKeyInfo;

    private int BinarySearch(int index, int length, object value)
    {
        if (null == records)
            throw new ArgumentNullException("array");
        if (index < 0)
            throw new ArgumentOutOfRangeException("index", "index is less than the lower bound of array.");
        if (length < 0)
            throw new ArgumentOutOfRangeException("length", "Value has to be >= 0.");
        if (index > records.Count - length)
            throw new ArgumentException("index and length do not specify a valid range in array.");
        if (primaryKeyInfo == null) primaryKeyInfo = typeof(TRecord).GetField(primaryKeyName);
        // Searches the inclusive range lo..hi, and mid = lo + (hi - lo) / 2 avoids overflowing lo
        // + hi. A key type that differs from value's type, such as int against long, or a name
        // matching no field, makes the comparison throw, and the error surfaces as
        // InvalidOperationException.
        var lo = index;
        var hi = index + length - 1;
        var compareResult = 0;
        try
        {
            while (lo <= hi)
            {
                var mid = lo + (hi - lo) / 2;
                compareResult = ((IComparable)primaryKeyInfo.GetValue(records[mid])).CompareTo(value);
                if (compareResult == 0)
                    return mid;
                if (compareResult > 0)
                    hi = mid - 1;
                else
                    lo = mid + 1;
            }
        }
        catch (Exception e)
        {
            throw new InvalidOperationException("Comparing threw an exception.", e);
        }

        // When nothing matches, returns the bitwise complement of the insertion point, which is
        // always negative. An empty table returns ~0 = -1, and a search that ends with lo at 2
        // returns -3.
        return ~lo;
    }

    public TRecord GetRecord(object value)
    {
        var ret = BinarySearch(0, records.Count, value);
        if (ret < 0) return null;
        return records[ret];
    }

    /// <summary>
    ///  二分查找 因为主键重复，所以还要查找它重复的上一个及下一个，返回这个list
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public List<TRecord> GetRecords(object value)
    {
        // Earlier duplicates are added walking backwards, so the list is not in table order. For
        // keys [5,5,5,5,7] and value 5, the search hits index 2, and the list holds indexes 1, 0,
        // 2, 3. No match returns null, not an empty list.
        var index = BinarySearch(0, records.Count, value);
        if (index < 0) return null;

        var recordList = new List<TRecord>();
        var testIndex = index - 1;
        while (testIndex >= 0 && ((IComparable)primaryKeyInfo.GetValue(records[testIndex])).CompareTo(value) == 0)
        {
            recordList.Add(records[testIndex]);
            testIndex--;
        }

        recordList.Add(records[index]);
        testIndex = index + 1;
        while (testIndex < records.Count && ((IComparable)primaryKeyInfo.GetValue(records[testIndex])).CompareTo(value) == 0)
        {
            recordList.Add(records[testIndex]);
            testIndex++;
        }

        return recordList;
    }
}
