/*
 * The logical operation kinds that can be chosen in JalriRix.
 */
namespace VelveZo.JalriRix
{
    public enum BooleanOperationType { And, Or, Xor, Not }
}
