using UnityEngine;

public class AudioDictionary : MonoBehaviour
{
	[SerializeField]
	private SerializableAudioDictionary m_Dictionary;

	/// <summary>
	/// Looks up the AudioSource stored under the key in the Inspector-assigned dictionary.
	/// </summary>
	public AudioSource GetAudio(string key)
	{
		return m_Dictionary[key];
	}
}
