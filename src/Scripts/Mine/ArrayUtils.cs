using System.Collections.Generic;

public class ArrayUtils
{
    /// <summary>
    /// One array holding the items of all the given arrays, in their order
    /// </summary>
    public static T[] Concat<T>(params T[][] pArrays)
    {
        List<T> lResult = new List<T>();
        foreach (T[] lArray in pArrays)
        {
            lResult.AddRange(lArray);
        }
        return lResult.ToArray();
    }
}
