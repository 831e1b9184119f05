/*
 * Passes the sibling Slider's current value to OnSliderPointerUp on pointer release, so listeners
 * get only the final dragged value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Slider))]
public class SliderPointerUp : MonoBehaviour, IPointerUpHandler
{
    public UnityEvent<float> OnSliderPointerUp;

    public void OnPointerUp(PointerEventData eventData)
    {
        OnSliderPointerUp?.Invoke(GetComponent<Slider>().value);
    }
}
