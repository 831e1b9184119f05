/*
 * Plays music and one-shot sounds and keeps their volumes in step with settings saved in
 * PlayerPrefs. The settings are static, so other code can read the effective volumes: base volume
 * times global volume, or zero when audio is off. Each setter saves at once and updates the sound
 * source directly, while Update reapplies the music volume every frame except during a track fade.
 * Update also moves to the next playlist track when none is loaded or the current one is within
 * 2.5 seconds of its end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioManager : MonoBehaviour, IService
{
	private bool isSwitchingTrack;

	private AudioSource musicAudioSource;
	[SerializeField] private int cTrackIndex;
	[SerializeField] private AudioSource soundAudioSource;
	[SerializeField] private AudioClip titleMusic;
	[SerializeField] private List<AudioClip> musicTracks;

	public static bool isAudioOn { get; private set; }
	public static float globalVolume { get; private set; }
	public static float baseMusicVolume { get; private set; }
	public static float baseSoundVolume { get; private set; }

	public static float GetAdjustedMusicVolume()
	{
		if (!isAudioOn) { return 0; }
		return baseMusicVolume * globalVolume;
	}
	public static float GetAdjustedSoundVolume()
	{
		if (!isAudioOn) { return 0; }
		return baseSoundVolume * globalVolume;
	}
	public void Awake()
	{
		GlobalServices.instance.Add<AudioManager>(this);
	}

	private void Start()
	{
		musicAudioSource = GetComponent<AudioSource>();

		// When nothing is saved, audio is on with global 0.5, music 0.25 and sound 0.5, giving an
		// adjusted music volume of 0.125 and a sound volume of 0.25.
		isAudioOn = PlayerPrefs.GetInt("GlobalAudioOn", 1) != 0;
		globalVolume = PlayerPrefs.GetFloat("GlobalVolume", 0.5f);
		baseMusicVolume = PlayerPrefs.GetFloat("MusicVolume", 0.25f);
		baseSoundVolume = PlayerPrefs.GetFloat("SoundVolume", 0.5f);

		musicAudioSource.volume = GetAdjustedMusicVolume();
		soundAudioSource.volume = GetAdjustedSoundVolume();

		if (titleMusic)
		{
			StartCoroutine(SwitchTrack(titleMusic));
		}
	}

	public void PlaySound(SoundClip sound)
	{
		soundAudioSource.PlayOneShot(sound.audio, sound.volume);
	}
	public void SetGlobalAudioOn(bool setAudioIsOn)
	{
		isAudioOn = setAudioIsOn;
		soundAudioSource.volume = GetAdjustedSoundVolume();
		PlayerPrefs.SetInt("GlobalAudioOn", setAudioIsOn ? 1 : 0);
	}
	public void SetGlobalVolume(float newVolume)
	{
		globalVolume = newVolume;
		soundAudioSource.volume = GetAdjustedSoundVolume();
		PlayerPrefs.SetFloat("GlobalVolume", newVolume);
	}
	public void SetMusicVolume(float newVolume)
	{
		baseMusicVolume = newVolume;
		PlayerPrefs.SetFloat("MusicVolume", newVolume);
	}
	public void SetSoundVolume(float newVolume)
	{
		baseSoundVolume = newVolume;
		soundAudioSource.volume = GetAdjustedSoundVolume();
		PlayerPrefs.SetFloat("SoundVolume", newVolume);
	}

	public void NextTrack()
	{
		StopAllCoroutines();
		// The index is raised before the modulo, so the stored value keeps growing while the
		// playlist wraps: with 3 tracks and index 2, index becomes 3 and track 0 plays. Stopping
		// coroutines first ends any fade already running.
		StartCoroutine(SwitchTrack(musicTracks[++cTrackIndex % musicTracks.Count], true));
	}
	public void RandomTrack()
	{
		cTrackIndex = UnityEngine.Random.Range(0, musicTracks.Count);
		StopAllCoroutines();
		StartCoroutine(SwitchTrack(musicTracks[cTrackIndex], true));
	}
	private IEnumerator SwitchTrack(AudioClip newTrack, bool fadeOut = false)
	{
		isSwitchingTrack = true;
		if (fadeOut)
		{
			// The fade runs at 0.4 volume per second, so the default 0.125 reaches zero in about
			// 0.3 seconds. The fade-in below climbs at the same rate to the adjusted music volume,
			// and Update then reapplies that exact value.
			while (musicAudioSource.volume > 0)
			{
				musicAudioSource.volume -= Time.deltaTime * 0.4f;
				yield return null;
			}
		}
		musicAudioSource.clip = newTrack;
		musicAudioSource.Play();
		while (musicAudioSource.volume < GetAdjustedMusicVolume())
		{
			musicAudioSource.volume += Time.deltaTime * 0.4f;
			yield return null;
		}
		isSwitchingTrack = false;
	}

	private void Update()
	{
		// isSwitchingTrack stops this frame update from overwriting a fade in progress.
		if (!isSwitchingTrack)
		{
			musicAudioSource.volume = GetAdjustedMusicVolume();
			if ((!musicAudioSource.clip || musicAudioSource.time > musicAudioSource.clip.length - 2.5f) && musicTracks.Count > 0)
			{
				NextTrack();
			}
		}
	}
}
