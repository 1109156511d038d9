/*
 * A serializable item slot holding only whether it is enabled.
 */
using System;

[Serializable]
public class ItemData
{
    public bool enabled;
}
