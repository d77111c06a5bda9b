/// <summary>
/// How RalraniaShotManager.ShowShot moves from the current shot to the next.
/// </summary>
public enum RalraniaShotTransitionType
{
    Cut,
    Crossfade,
    Fade,
    Slide,
    Journal
}
