/// <summary>
/// A reticle with no physics body: Awake sets Rigidbody2D to null.
/// </summary>
public class ReticleControllerLeader : ReticleController
{
    // Reticle (leader)
    private void Awake()
    {
        Rigidbody2D = null;
    }
}
