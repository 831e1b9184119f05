/*
 * Plays a random child's Animation whenever a countdown, starting at one second, runs out, then
 * adds a random delay between the min and max. The loop fires several times on a long frame.
 */
using UnityEngine;

public class TitleScreenGridAnimator : MonoBehaviour
{
    [SerializeField] private float minRevealDelay = 0.1f;
    [SerializeField] private float maxRevealDelay = 0.5f;
    private float revealDelay = 1f;

    private void Update()
    {
        revealDelay -= Time.deltaTime;
        while (revealDelay <= 0f)
        {
            transform.GetChild(UnityEngine.Random.Range(0, transform.childCount)).GetComponent<Animation>().Play(PlayMode.StopAll);
            revealDelay += UnityEngine.Random.Range(minRevealDelay, maxRevealDelay);
        }
    }
}
