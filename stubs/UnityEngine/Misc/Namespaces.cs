// Stand-in for Unity namespaces that src imports but uses nothing from (UnityEngine.Analytics, UnityEngine.Networking):
// a using directive needs the namespace to exist.
namespace UnityEngine.Analytics { internal static class AnalyticsNamespace { } }
namespace UnityEngine.Networking { internal static class NetworkingNamespace { } }
