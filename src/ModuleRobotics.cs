/// <summary>
/// Robotics workstation (the recycler); counts as automation for the tension level while powered.
/// </summary>
public class ModuleRobotics : Module
{
    public override void OnStoreItem(GrabObject input, int playerPhotonViewId)
    {
        base.OnStoreItem(input, playerPhotonViewId);
        // The pieces take the stored item's texture on their next Update.
        GetComponentInChildren<RecyclerTextureGrabParticle>().activated = true;
    }
}
