using UnityEngine;

/// <summary>
/// Plays the bomb's explosion effect where a bomb went off.
/// </summary>
public class BombEffectManager : Singleton<BombEffectManager>
{
    [SerializeField]
    private ParticleSystem explosion;

    protected BombEffectManager() { }

    public void Explode(Vector3 position)
    {
        explosion.transform.position = position;
        explosion.Play();
    }
}
