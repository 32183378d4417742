/*
 * Marks a store item as serializable and adds no members to StoreBase.
 */
using System;

[Serializable]
public class Avatar : StoreBase
{
}
