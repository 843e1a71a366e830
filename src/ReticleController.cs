/*
 * Base class for reticles: Initialize caches the main and sprite transforms, the CircleCollider2D
 * on main and main's starting position, and must run before these properties are read. Subclasses
 * assign Rigidbody2D.
 */
using UnityEngine;

[RequireComponent(typeof(CircleCollider2D))]
public class ReticleController : MonoBehaviour
{
    [SerializeField] protected GameObject main;
    [SerializeField] protected GameObject sprite;

    public Transform TransformMain { get; private set; }
    public Transform TransformSprite { get; private set; }
    public CircleCollider2D CircleCollider2D { get; private set; }

    public Rigidbody2D Rigidbody2D { get; protected set; }

    /// <summary>
    /// Stored as a Vector2, so the z of main's position is dropped.
    /// </summary>
    public Vector2 PositionStart { get; private set; }

    // Public methods
    public void Initialize()
    {
        TransformMain = main.transform;
        TransformSprite = sprite.transform;
        CircleCollider2D = main.GetComponent<CircleCollider2D>();

        PositionStart = TransformMain.position;
    }
}
