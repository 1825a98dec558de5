/*
 * Serializable string-to-AudioSource dictionary type, so Unity can store the mapping in inspector
 * fields.
 */
using UnityEngine;

[System.Serializable]
public class SerializableAudioDictionary : SerializableDictionary<string, AudioSource>
{

}
