/*
 * Asset pairing a clip with its one-shot volume; PlaySound hands both to the AudioManager
 * registered in GlobalServices.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "SoundClip", menuName = "Sound Clip")]
public class SoundClip : ScriptableObject
{
	public AudioClip audio;
	public float volume = 0.5f;

	public void PlaySound()
	{
		GlobalServices.instance.Get<AudioManager>().PlaySound(this);
	}
}
