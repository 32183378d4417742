/*
 * Static helpers with no shared state: horizontal distance, copying lists field by field through
 * reflection, time, money and byte text, weighted and unique random picks, sphere physics queries,
 * launch velocities, cycling speed conversions, dropdown filling, sorting-order bumps, texture
 * loading and text trimming. The outside dependencies are Unity physics and random, UniRx for file
 * reads and Purchaser.Instance for localized prices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public static class MyUtils
{
    /// <summary>
    /// start is flattened to destination's height before measuring, so only the XZ distance counts;
    /// (0,5,0) to (3,0,4) gives 5.
    /// </summary>
    public static float DistanceSameY(Vector3 start, Vector3 destination)
    {
        Vector3 start2 = start;
        start2.y = destination.y;
        return Vector3.Distance(start2, destination);
    }

    public static float Distance(Vector3 start, Vector3 destination)
    {
        return Vector3.Distance(start, destination);
    }

    /// <summary>
    /// Returns B with its y replaced by A's y; Vector3 is a struct passed by value, so the caller's
    /// B is not changed.
    /// </summary>
    public static Vector3 FormatVector3SameY(Vector3 A, Vector3 B)
    {
        B.y = A.y;
        return B;
    }

    /// <summary>
    /// The array is copied into a list first, and the list overload then builds the new instances.
    /// </summary>
    public static List<T> CopyList<T>(T[] origin) where T : class, new()
    {
        var list = new List<T>();
        list.AddRange(origin);
        return CopyList(list);
    }

    /// <summary>
    /// Each element becomes a fresh T with its public fields copied over; fields that hold
    /// references end up shared with the original, and properties are not copied.
    /// </summary>
    public static List<T> CopyList<T>(List<T> origin) where T : class, new()
    {
        var list = new List<T>();
        foreach (var rFrom in origin)
        {
            T r = new T();
            r = CopyAllTo(rFrom, r);
            list.Add(r);
        }

        return list;
    }

    /// <summary>
    /// Fields come from typeof(T), the static type, so fields declared only on a subclass of T are
    /// skipped.
    /// </summary>
    public static T CopyAllTo<T>(T source, T target)
    {
        Type type = typeof(T);
        foreach (FieldInfo sourceField in type.GetFields())
        {
            FieldInfo targetField = type.GetField(sourceField.Name);
            targetField.SetValue(target, sourceField.GetValue(source));
        }

        return target;
    }

    /// <summary>
    /// Gives the seconds left until midnight of now's day: 23:00:00 gives 3600, and 00:00:00 gives
    /// the full 86400.
    /// </summary>
    public static int GetTimeToEndDay(DateTime now)
    {
        return 24 * 3600 - (now.Hour * 3600 + now.Minute * 60 + now.Second);
    }

    /// <summary>
    /// With isShowFull, the result is zero-padded hh:mm:ss built from the TimeSpan parts, so 3725
    /// gives "01:02:05". Otherwise it uses the compact form below.
    /// </summary>
    public static string ConvertSecoundToTime(int seconds, bool isShowFull)
    {
        string timeText = "";
        if (isShowFull)
        {
            if (seconds == 0)
            {
                return "00:00:00";
            }

            TimeSpan t = TimeSpan.FromSeconds((double) seconds);
            timeText = string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
        }
        else
        {
            timeText = ConvertSecoundToTime(seconds);
        }

        return timeText;
    }

    /// <summary>
    /// Starts at the largest unit the value reaches and drops only trailing zero parts. 90061 gives
    /// "1d 1h 1m 1s", 86400 gives "1d" and 3660 gives "1h 1m". Inner zeros are still printed, so
    /// 86401 gives "1d 0h 0m 1s".
    /// </summary>
    public static string ConvertSecoundToTime(this int seconds)
    {
        TimeSpan t = TimeSpan.FromSeconds((double)seconds);
        string timeText = "";
        int minutes = 60;
        int hour = minutes * 60;
        int day = hour * 24;
        if (seconds >= day)
        {
            if (t.Seconds == 0 && t.Minutes == 0 && t.Hours == 0)
            {
                timeText = string.Format("{0}d", t.Days);
            }
            else if (t.Seconds == 0 && t.Minutes == 0)
            {
                timeText = string.Format("{0}d {1}h", t.Days, t.Hours);
            }
            else if (t.Seconds == 0)
            {
                timeText = string.Format("{0}d {1}h {2}m", t.Days, t.Hours, t.Minutes);
            }
            else
            {
                timeText = string.Format("{0}d {1}h {2}m {3}s", t.Days, t.Hours, t.Minutes, t.Seconds);
            }
        }
        else if (seconds >= hour)
        {
            if (t.Seconds == 0 && t.Minutes == 0)
            {
                timeText = string.Format("{0}h", t.Hours);
            }
            else if (t.Seconds == 0)
            {
                timeText = string.Format("{0}h {1}m", t.Hours, t.Minutes);
            }
            else
            {
                timeText = string.Format("{0}h {1}m {2}s", t.Hours, t.Minutes, t.Seconds);
            }
        }
        else if (seconds >= minutes)
        {
            if (t.Seconds == 0)
            {
                timeText = string.Format("{0}m", t.Minutes);
            }
            else
            {
                timeText = string.Format("{0}m {1}s", t.Minutes, t.Seconds);
            }
        }
        else
        {
            timeText = string.Format("{0}s", t.Seconds);
        }

        return timeText;
    }

    /// <summary>
    /// Gives signed mm:ss with "+" or "-" and a bare "00:00" for zero. -75 gives "-01:15", and 3700
    /// gives "+01:40" because only Minutes and Seconds are formatted.
    /// </summary>
    public static string ConvertToTime(int seconds)
    {
        if (seconds == 0) return "00:00";
        var time = seconds > 0 ? "+" : "-";
        seconds = Math.Abs(seconds);
        TimeSpan t = TimeSpan.FromSeconds((double)seconds);
        string timeText = string.Format("{0}{1:D2}:{2:D2}", time, t.Minutes, t.Seconds);
        return timeText;
    }

    /// <summary>
    /// A sphere cast of zero length at pos; it returns the GameObject of each collider the sphere
    /// overlaps on the layer in mask 1 &lt;&lt; 11.
    /// </summary>
    public static List<GameObject> GetPlayerInYourArea(Vector3 pos, float radiusCast = 4f, bool foundEnemy = false)
    {
        LayerMask layer_mask = 1 << 11;
        RaycastHit[] hitColliders = Physics.SphereCastAll(pos, radiusCast, Vector3.up, 0, layer_mask);
        List<GameObject> units = new List<GameObject>();
        foreach (var hitCollider in hitColliders)
        {
            var item = hitCollider.collider.gameObject;
            units.Add(item);
        }
        return units;
    }
    
    /// <summary>
    /// Runs the same zero-length sphere query on the given mask and keeps only hits whose collider,
    /// or one of its parents, carries a T component.
    /// </summary>
    public static List<RaycastHit> GetRaycastHitInYourArea<T>(Vector3 pos, LayerMask layerCastAll, float radiusCast = 4f) where T : class, new()
    {
        RaycastHit[] hitColliders = Physics.SphereCastAll(pos, radiusCast, Vector3.up, 0, layerCastAll);
        List<RaycastHit> units = new List<RaycastHit>();
        foreach (var hitCollider in hitColliders)
        {
            if (hitCollider.collider.GetComponentInParent<T>() != null)
            {
                units.Add(hitCollider);
            }
        }
        return units;
    }

    /// <summary>
    /// The "0,0" format adds group separators and always shows at least two digits, so under an
    /// English culture 1234567 gives "1,234,567" and 5 gives "05".
    /// </summary>
    public static string FormatMoney(int money)
    {
        return money.ToString("0,0");
    }

    /// <summary>
    /// Builds running totals that start at 0 and returns the index whose band holds ran. Weights
    /// {50,30,20} give the bands [0,50), [50,80) and [80,100), so ran 65 returns 1. If no ran is
    /// passed, it rolls 0 to 99. A roll at or above the total, or a negative ran, returns -1.
    /// </summary>
    public static int RandomByListPercent(int[] list, int ran = -1)
    {
        int[] listIntRandom = new int[list.Length + 1];
        var sum = 0;
        for (int i = 0; i < list.Length; i++)
        {
            sum += list[i];
            listIntRandom[i + 1] = sum;
        }

        if (ran == -1)
        {
            ran = UnityEngine.Random.Range(0, 100);
        }

        for (int i = 0; i < listIntRandom.Length - 1; i++)
        {
            if (listIntRandom[i] <= ran && ran < listIntRandom[i + 1])
            {
                return i;
            }
        }

        return -1;
    }

    public static void RayCast(Vector3 start, Vector3 end, bool isEnemy, Action<Vector3> onHit)
    {
        LayerMask layerMask = 1 << 11;
        Ray ray = new Ray(start + (end - start).normalized,
            (start - end).normalized);
        RaycastHit rh;
        Physics.Raycast(ray, out rh, 2f, layerMask);
        
    }

    /// <summary>
    /// Finds the launch velocity that reaches end after time seconds under Physics.gravity. The
    /// horizontal parts are offset divided by time. The vertical part solves dy = vy·t + ½·g·t² for
    /// vy, so time must not be zero.
    /// </summary>
    public static void GetVelocityByTime(Vector3 start, Vector3 end, float time, out Vector3 velocity)
    {
        velocity.x = (end.x - start.x) / time;
        velocity.z = (end.z - start.z) / time;
        velocity.y = (end.y - start.y - 0.5f * Physics.gravity.y * time * time) / time;
    }

    /// <summary>
    /// Gets the flight time f4 from the launch angle anpha in degrees, using the x offset f2 as the
    /// horizontal run, then applies the fixed-time formulas. The square root gives NaN when
    /// f2·tan(anpha) is below the height gain f3.
    /// </summary>
    public static void GetVelocityByAnpha(Vector3 start, Vector3 end, float anpha, out Vector3 velocity)
    {
        float f1 = end.z - start.z;
        float f2 = end.x - start.x;
        float f3 = end.y - start.y;
        float f4 = Mathf.Sqrt(2 * (f2 * Mathf.Tan(Mathf.Deg2Rad * anpha) - f3) / -Physics.gravity.y);
        velocity.x = f2 / f4;
        velocity.z = f1 / f4;
        velocity.y = (f3 - 0.5f * Physics.gravity.y * f4 * f4) / f4;
    }

    /// <summary>
    /// vy = sqrt(2·g·h) is chosen so the apex sits maxY above the higher of start and end. The
    /// horizontal parts divide by the total flight time: the rise time vy/g plus the fall time from
    /// the apex down to end.
    /// </summary>
    public static void GetVelocityByMaxPositionReach(Vector3 start, Vector3 end, float maxY, out Vector3 velocity)
    {
        float gravity = -Physics.gravity.y;
        float min = start.y >= end.y ? end.y : start.y;
        float f1 = start.y - min;
        float deltaY = start.y >= end.y ? f1 + maxY : end.y - min + maxY;
        float deltaX = end.x - start.x;
        velocity.y = Mathf.Sqrt((deltaY - f1) * 2 * gravity);
        velocity.x = deltaX / (velocity.y / gravity + Mathf.Sqrt(2 * (start.y >= end.y ? deltaY : maxY) / gravity));
        velocity.z = (end.z - start.z) / (velocity.y / gravity + Mathf.Sqrt(2 * (start.y >= end.y ? deltaY : maxY) / gravity));
    }

    /// <summary>
    /// This is the integer overload of Random.Range, where to is exclusive, so (1, 4) returns 1, 2
    /// or 3.
    /// </summary>
    public static int RandomInt(int from, int to)
    {
        return UnityEngine.Random.Range(from, to);
    }

    public static void SaveEditor(UnityEngine.Object obj)
    {
    }

    /// <summary>
    /// Draws lengthList distinct values from [minNumber, maxNumber) by removing each pick from the
    /// pool. lengthList must not exceed maxNumber − minNumber, or indexing the emptied pool fails.
    /// </summary>
    public static List<int> GetListIndexNotSameType(int lengthList, int minNumber = 0, int maxNumber = 52)
    {
        List<int> oldList = new List<int>();
        for (int i = minNumber; i < maxNumber; i++)
        {
            oldList.Add(i);
        }

        List<int> newList = new List<int>();
        for (int i = 0; i < lengthList; i++)
        {
            var index = UnityEngine.Random.Range(0, oldList.Count);
            newList.Add(oldList[index]);
            oldList.RemoveAt(index);
        }

        return newList;
    }

    /// <summary>
    /// Rotates v counter-clockwise by delta radians with the 2D rotation matrix; (1,0) rotated by
    /// π/2 gives about (0,1).
    /// </summary>
    public static Vector2 rotate(Vector2 v, float delta)
    {
        return new Vector2(
            v.x * Mathf.Cos(delta) - v.y * Mathf.Sin(delta),
            v.x * Mathf.Sin(delta) + v.y * Mathf.Cos(delta)
        );
    }

    /// <summary>
    /// Returns a random order of 0..maxLength-1 using the same draw-and-remove pool. A maxLength of
    /// 0 or 1 returns null, not a list.
    /// </summary>
    public static List<int> RandomIndexInList(int maxLength)
    {
        if (maxLength <= 1)
        {
            return null;
        }

        List<int> oldList = new List<int>();
        for (int i = 0; i < maxLength; i++)
        {
            oldList.Add(i);
        }

        List<int> newList = new List<int>();
        for (int i = 0; i < maxLength; i++)
        {
            var index = UnityEngine.Random.Range(0, oldList.Count);
            newList.Add(oldList[index]);
            oldList.RemoveAt(index);
        }

        return newList;
    }

    /// <summary>
    /// Upper-cases the first character and lower-cases the rest, so "hELLO" gives "Hello".
    /// </summary>
    public static string StringToTitle(string str)
    {
        if (str.Length == 0)
        {
            return str;
        }

        if (str.Length == 1)
        {
            return str.ToUpper();
        }

        return char.ToUpper(str[0]) + str.Substring(1).ToLower();
    }

    /// <summary>
    /// Adds orderAdd to every particle renderer and canvas under obj, inactive ones included. The
    /// change is relative, so two calls with the default add 200.
    /// </summary>
    public static void SetOrderHighest(GameObject obj, int orderAdd = 100)
    {
        var particles = obj.GetComponentsInChildren<ParticleSystemRenderer>(true);
        foreach (var item in particles)
        {
            item.sortingOrder += orderAdd;
        }

        var canvas = obj.GetComponentsInChildren<Canvas>(true);
        foreach (var item in canvas)
        {
            item.sortingOrder += orderAdd;
        }
    }

    /// <summary>
    /// Picks each of the size characters on its own from A–Z and 0–9, so a character can repeat,
    /// and two IDs can match.
    /// </summary>
    public static string RandomID(int size)
    {
        return new String(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", size)
            .Select(s => s[UnityEngine.Random.Range(0, s.Length)]).ToArray());
    }

    /// <summary>
    /// 11, 12, 13 and any number ending in them (111, 212) take "th". Otherwise a last digit of 1,
    /// 2 or 3 gives st, nd or rd. Zero and negatives come back with no suffix, and by default the
    /// suffix is wrapped in rich-text size and color tags.
    /// </summary>
    public static string NumberToRankOrdinal(int num, bool isChangeSizeAndColor = true, int size = 55,
        string color = "#4B2836")
    {
        if (num <= 0)
        {
            return num.ToString();
        }

        string suffix = "th";
        var j = num % 100;
        if (j < 11 || j > 13)
        {
            switch (num % 10)
            {
                case 1:
                    suffix = "st";
                    break;
                case 2:
                    suffix = "nd";
                    break;
                case 3:
                    suffix = "rd";
                    break;
            }
        }

        var suffixNew = isChangeSizeAndColor
            ? $"<size={size}><Color={color}>{suffix}</color></size>"
            : suffix;

        return num.ToString() + suffixNew;
    }

    /// <summary>
    /// Starts from priceDefault formatted as currency in the current culture. The store's localized
    /// string replaces it when a productId is given and Purchaser.Instance returns non-empty text;
    /// the base Purchaser returns "".
    /// </summary>
    public static string GetPricePurchase(string productId, float priceDefault)
    {
        float price = priceDefault;
        string priceString = price.ToString("C");
        if (productId != "")
        {
            string pricePurChase = Purchaser.Instance.GetPriceLocalized(productId);
            if (pricePurChase != "")
            {
                priceString = pricePurChase;
            }
        }

        return priceString;
    }

    /// <summary>
    /// Convert the cadence ( vòng quay 1 phút ) to speed ( km/h )
    /// </summary>
    public static float ConvertCadenceToSpeed(float cadence)
    {
        float diameterInMeters = 2.3f; // diameter of the wheel 2.3 meters
        int rearSprocketChainrings = 2000; // the total number of revolutions per minute for the sprocket
        // Computes cadence × 2.3 × 2000 × 60 / 1,000,000, so a cadence of 60 gives 16.56.
        return cadence * diameterInMeters * rearSprocketChainrings * 0.000001f * 60f;
    }

    public static float ConvertWheelRevolutionToSpeed(float wheelRevolution)
    {
        float diameterInMeters = 1f; // diameter of the wheel 1 meters
        int rearSprocketChainrings = 2000; // the total number of revolutions per minute for the sprocket
        // Uses the same formula with a factor of 1 in place of 2.3, so 60 gives 7.2.
        return wheelRevolution * diameterInMeters * rearSprocketChainrings * 0.000001f * 60f;
    }

    public static float ConvertWheelRevolutionToCadence(float wheelRevolution)
    {
        // 1 vòng xe chạy = 2.3 m
        // cadence = rev per minute
        float diameterInMeters = 2.3f; // diameter of the wheel 2.3 meters
        
        // 23 revolutions give 10.
        return wheelRevolution / diameterInMeters;
    }

    
    /// <summary>
    /// Replaces all options with a blank first entry followed by min..max-1. With isReverse each i
    /// becomes min + max − i, so min 1 and max 4 list 4, 3, 2 instead of 1, 2, 3.
    /// </summary>
    public static void AddDataDropdown(Dropdown dr, int min, int max, bool isReverse = false)
    {
        dr.options = new List<Dropdown.OptionData>();
        dr.options.Add(new Dropdown.OptionData(""));
        for (int i = min; i < max; i++)
        {
            dr.options.Add(new Dropdown.OptionData(((isReverse ? min + max - i : i)).ToString()));

        }
        dr.RefreshShownValue();

    }
    /// <summary>
    /// The unit index is the floor of log base 1024, and the value is rounded to decimals places
    /// through an N-format round trip. Negative decimals count as 0, and 1536 gives "1.5 KB".
    /// </summary>
    public static String FormatBytes(double bytes, int decimals = 2)
    {
        if (bytes == 0) return "0 Bytes";

        int k = 1024;
        int dm = decimals < 0 ? 0 : decimals;
        String[] sizes = { "Bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

        int i = (int)Mathf.Floor(Mathf.Log((float)bytes) / Mathf.Log(k));
        double value = bytes / Mathf.Pow(k, i);
        value = Double.Parse(value.ToString("N" + dm.ToString()));

        return value.ToString() + ' ' + sizes[i];
    }

    /// <summary>
    /// A 1×1 texture is created first and filled by LoadImage only when File.Exists finds the path.
    /// A missing file still returns that texture, named after the path's file name.
    /// </summary>
    public static async UniTask<Texture2D> GetTextureFromLocalFile(string path, IProgress<float> progress = null)
    {
        var tex = new Texture2D(1, 1);
        if (System.IO.File.Exists(path))
        {
            var bytes = await UniRx.ObservableUnityWebRequest.GetBytesAsObservable(path, null, progress);
            tex.LoadImage(bytes);
        }

        var filename = System.IO.Path.GetFileName(path);

        if (!string.IsNullOrEmpty(filename))
        {
            tex.name = filename;
        }

        return tex;
    }

    /// <summary>
    /// Cuts text longer than maxLength characters; with addDots the cut text ends in "...".
    /// </summary>
    public static string TruncateText(string text, int maxLength, bool addDots)
    {
        // Null comes back as "", and text no longer than maxLength is returned unchanged. The dots
        // go after the cut, so the result can be maxLength + 3 characters long.
        if (string.IsNullOrEmpty(text) || text.Length <= maxLength)
            return text ?? "";
        return text.Substring(0, maxLength) + (addDots ? "..." : "");
    }

    /// <summary>
    /// Metres to kilometres, capped at max metres so the figure fits its label.
    /// </summary>
    public static double GetValidDistance(double meters, double max)
    {
        // The value is clamped before converting, so 15000 m with a max of 10000 gives 10.
        return Math.Min(meters, max) / 1000d;
    }

    /// <summary>
    /// A course length in metres as km with two decimals; 12345 gives "12.35 km".
    /// </summary>
    public static string FormatCourseLength(this float meters)
    {
        return (meters / 1000f).ToString("N2") + " km";
    }
}
