namespace VelveZo.Core.Utilities.Common
{
}
