// Stand-in for Unity's Assert (UnityEngine.Assertions): only the switch src sets; src makes no assertions.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static bool raiseExceptions { get; set; }
    }
}
