/*
 * Trigger zone for the payload's fear reaction. The check compares the exact runtime type, so
 * hazards of any HazardControllerDefault subclass are ignored.
 */
using UnityEngine;

public class FearController : MonoBehaviour
{
    public FearController()
    {

    }

    private void OnTriggerEnter2D(Collider2D collider2D)
    {
        if (collider2D.CompareTag("Hazard"))
        {
            // Only make the character afraid if the hazard is a default one

            if (collider2D.gameObject.GetComponent<HazardController>().GetType() == typeof(HazardControllerDefault))
            {
                if (Singleton<PayloadController>.Instance.IsVulnerable)
                {
                    Singleton<PayloadController>.Instance.TriggerFear();
                }

                // The scared sound plays for every such hazard, even when the payload is not
                // vulnerable and shows no fear.
                AudioManager.PlaySound("sfx_alp_rea_scared", false);
                AudioManager.RenderAudio();
            }
        }
    }
}
