using System;
using System.Collections.Generic;
using UnityEngine;

public class Vector3Comparer : IEqualityComparer<Vector3int>
{
    #region IEqualityComparer<Vector3int> Members

    /// <summary>
    /// Determines whether the specified objects are equal.
    /// </summary>
    /// <param name="v1">The first object of type Vector3int to compare.</param>
    /// <param name="v2">The second object of type Vector3int to compare.</param>
    /// <returns>
    /// true if the specified objects are equal; otherwise, false.
    /// </returns>
    public bool Equals(Vector3int v1, Vector3int v2)
    {
        int xv1 = Mathf.RoundToInt(v1.x);
        int xv2 = Mathf.RoundToInt(v2.x);
        int yv1 = Mathf.RoundToInt(v1.y);
        int yv2 = Mathf.RoundToInt(v2.y);
        int zv1 = Mathf.RoundToInt(v1.z);
        int zv2 = Mathf.RoundToInt(v2.z);
        return xv1 == xv2 && yv1 == yv2 && zv1 == zv2;
    }

    /// <summary>
    /// Returns a hash code for the specified object.
    /// </summary>
    /// <param name="vect">The Object for which a hash code is to be returned.</param>
    /// <returns>A hash code for the specified object.</returns>
    /// <exception cref="T:System.ArgumentNullException">The type of <paramref name="vect"/> is a reference type and <paramref name="vect"/> is null.</exception>
    public int GetHashCode(Vector3int vect)
    {
        string key = Mathf.RoundToInt(vect.x) + "-" + Mathf.RoundToInt(vect.y) + "-" + Mathf.RoundToInt(vect.z);
        return key.GetHashCode();
    }

    #endregion
}
