/// <summary>
/// Destroying this blast only calls Despawn and spawns nothing in its place.
/// </summary>
public class BlastControllerDefault : BlastController
{
    public BlastControllerDefault()
    {

    }

    protected override void Destroy()
    {
        Despawn();
    }
}
