/*
 * Registers itself as a service and manages one cursor object at a time. Assigning a new cursor
 * hides the old one, and a cursor appears only when it is moved to a target position.
 */
using UnityEngine;

public class CursorManager : MonoBehaviour, IService
{
    public GameObject activeCursor;

    public void Awake()
    {
        ServiceLocator.instance.Add(this);
    }

    public void SetActiveCursor(GameObject cursor)
    {
        if (activeCursor)
        {
            activeCursor.SetActive(false);
        }

        activeCursor = cursor;

        // The new cursor also starts hidden. A null cursor is allowed, and every method then does
        // nothing.
        if (activeCursor)
        {
            activeCursor.SetActive(false);
        }
    }

    public void ShowAndMoveCursor(Vector3 targetPos)
    {
        if (activeCursor)
        {
            activeCursor.transform.position = targetPos;
            activeCursor.SetActive(true);
        }
    }

    public void HideCursor()
    {
        if (activeCursor)
        {
            activeCursor.SetActive(false);
        }
    }
}
