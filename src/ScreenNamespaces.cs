// Namespaces the screen files import with nothing used from them.
namespace VelveZo.Utility { }
namespace VelveZo.NightLexicon { }
namespace VelveZo.Common.Utility { }
namespace Ralrania.Core { }
