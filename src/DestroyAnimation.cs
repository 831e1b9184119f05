/*
 * Destroys its own GameObject when DestroyThis is called, for example by an animation event.
 */
using UnityEngine;

public class DestroyAnimation : MonoBehaviour
{
    public void DestroyThis()
    {
        Destroy(gameObject);
    }
}
