/*
 * Base config record type that converts to true exactly when the reference is non-null.
 */
using UnityEngine;

public class Configure
{
    public static implicit operator bool(Configure exists)
    {
        return !object.ReferenceEquals(exists, null);
    }
}
