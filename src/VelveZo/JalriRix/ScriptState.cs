/*
 * The lifecycle states that a JalriRix script can be in.
 */
namespace VelveZo.JalriRix
{
    public enum ScriptState { Idle, Running, Paused, Cancelling }
}
