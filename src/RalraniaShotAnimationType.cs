/// <summary>
/// Trigger set on a shot's Animator when it is shown. Default sets no trigger and plays the
/// entry state.
/// </summary>
public enum RalraniaShotAnimationType
{
    Default
}
