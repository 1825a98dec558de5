// Stand-in for the SerializableDictionary Unity helper: a Dictionary that the scene fills
// (Unity cannot serialize Dictionary itself; here the host fills it directly).
using System;
using System.Collections.Generic;

[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}
