/*
 * Arithmetic operation kinds for JalriRix: the sum or difference of values.
 */
namespace VelveZo.JalriRix
{
    public enum ArithmeticType { Sum, Difference }
}
