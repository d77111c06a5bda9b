/*
 * Callback shape that receives one string and returns nothing.
 */
namespace VelveZo.JalriRix
{
    public delegate void StringDelegate(string s);
}
