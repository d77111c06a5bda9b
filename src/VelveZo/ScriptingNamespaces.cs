// Namespaces the scripting files import with nothing used from them.
namespace VelveZo.JSONUtility { }
namespace VelveZo.Animation { }
namespace VelveZo.NightConsole { }
namespace VelveZo.NightUI { }
namespace VelveZo.Dialogue { }
namespace VelveZo.Audio { }
namespace VelveZo.Core.UI { }
