/*
 * A hazard that can't be destroyed and doesn't react to contact: Destroy only logs a warning, and
 * both collision hooks do nothing.
 */
using UnityEngine;

public class HazardControllerImmovable : HazardController
{
    public override void Destroy()
    {
        Debug.LogWarning("Attempted to destroy immovable Hazard.");
    }

    protected override void OnCollisionEnter2DBonus(Collision2D collision2D)
    {
    }

    protected override void OnTriggerEnter2DBonus(Collider2D collider2D)
    {
    }
}
