/*
 * Plays one of its clips through the AudioManager service, on demand or when the object is
 * enabled; with an empty list it plays nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundEffect : MonoBehaviour
{
    [SerializeField]
    bool playOnEnable = false;

    [Tooltip("If out of bounds, will play a random sound clip from the list. Otherwise will play the indicated clip index.")]
    public int clipIndex = -1;
    public List<SoundClip> clips;

    private void OnEnable()
    {
        if (playOnEnable)
            PlaySound();
    }

    public void PlaySound()
    {
        if (clips.Count > 0)
        {
            // Any index outside 0 to Count-1, including the default -1, picks a random clip; with
            // three clips, Random.Range(0, 3) yields 0, 1 or 2.
            if (clipIndex >= 0 && clipIndex < clips.Count)
                GlobalServices.instance.Get<AudioManager>().PlaySound(clips[clipIndex]);
            else
                GlobalServices.instance.Get<AudioManager>().PlaySound(clips[Random.Range(0, clips.Count)]);
        }
    }
}
