/*
 * A reticle with a Rigidbody2D on its main object that plays a hit sound when it collides with a
 * default hazard, at most once per hazard within TimeBetweenSameObstacleHitSounds seconds.
 * hazardsHit holds the hazards that recently played the sound, and each entry is removed by its
 * own coroutine once that delay ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class ReticleControllerFollower : ReticleController
{
    private List<GameObject> hazardsHit;

    public float TimeBetweenSameObstacleHitSounds;

    // Reticle (follower)
    private void Awake()
    {
        // Rigidbody2D is read from main, while RequireComponent applies only to this GameObject.
        Rigidbody2D = main.GetComponent<Rigidbody2D>();
        hazardsHit = new List<GameObject>();
    }


    // Functions

    private void OnCollisionEnter2D(Collision2D collision2D)
    {
        if (collision2D.gameObject.CompareTag("Hazard"))
        {
            // Matches exact runtime types, so a subclass of HazardControllerDefault falls into
            // default and plays no sound.
            switch (collision2D.gameObject.GetComponent<HazardController>().GetType())
            {
                case Type hazardType when hazardType == typeof(HazardControllerDefault):
                    var addSound = true;
                    foreach (var item in hazardsHit)
                    {
                        if (item.Equals(collision2D.gameObject))
                        {
                            addSound = false;
                            break;
                        }
                    }

                    if (addSound == true)
                    {
                        AudioManager.PlaySound("sfx_ret_col_hit", this.gameObject);
                        hazardsHit.Add(collision2D.gameObject);
                        StartCoroutine(counting(collision2D.gameObject));
                    }

                    // RenderAudio runs even when the sound was suppressed.
                    AudioManager.RenderAudio();
                    break;

                default:
                    break;
            }
        }
    }

    private IEnumerator counting(GameObject audioObject)
    {
        // WaitForSeconds uses scaled time, so the cooldown pauses while Time.timeScale is zero.
        yield return new WaitForSeconds(TimeBetweenSameObstacleHitSounds);
        hazardsHit.Remove(audioObject);
    }
}
