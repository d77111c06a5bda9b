/*
 * Comparison kinds; NightDraftIfElse uses them to test a number against compareValue.
 */
namespace VelveZo.JalriRix
{
    public enum ComparisonType { Equal, Greater, GreaterEqual, Less, LessEqual }
}
