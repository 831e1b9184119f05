/*
 * Equipment that acts at once: a click runs the base click handling, then Use.
 */
using UnityEngine;

public class Ability : Equipment
{
    public override void OnClick()
    {
        base.OnClick();
        Use();
    }
}
