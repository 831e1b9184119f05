/*
 * Shows a number in the attached TextMeshPro label using singular or plural format text, and
 * optionally sets a matching singular or plural description.
 */
using TMPro;
using UnityEngine;

public class CounterText : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI counterDesc;
    [SerializeField] private string singularText;
    [SerializeField] private string pluralText;
    [SerializeField] private string pluralDesc;
    [SerializeField] private string singularDesc;
    [SerializeField] private int valueModifier;

    public void SetValue(int value)
    {
        // The modifier is applied before the singular check, so a modifier of -1 turns a raw value
        // of 2 into 1, which uses the singular strings.
        value += valueModifier;
        // The chosen format string receives the adjusted value as {0}.
        GetComponent<TextMeshProUGUI>().text = string.Format(value == 1 ? singularText : pluralText, value.ToString());

        if (counterDesc)
        {
            counterDesc.text = value == 1 ? singularDesc : pluralDesc;
        }
    }
}
