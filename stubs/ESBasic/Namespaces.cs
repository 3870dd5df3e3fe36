// A replacement for the outside utility library ESBasic, which can't be had: written from its callers in this tree.
// Namespaces of the library that files of this tree import without calling anything in them.
namespace ESBasic.Arithmetic { internal static class NamespaceMarker { } }
namespace ESBasic.Audio { internal static class NamespaceMarker { } }
namespace ESBasic.Converter { internal static class NamespaceMarker { } }
namespace ESBasic.Emit.Runtimes { internal static class NamespaceMarker { } }
namespace ESBasic.Logger { internal static class NamespaceMarker { } }
namespace ESBasic.Logs { internal static class NamespaceMarker { } }
namespace ESBasic.Network { internal static class NamespaceMarker { } }
namespace ESBasic.Network.Tcp { internal static class NamespaceMarker { } }
namespace ESBasic.Network.Udp { internal static class NamespaceMarker { } }
namespace ESBasic.ObjectManagement.Pools { internal static class NamespaceMarker { } }
namespace ESBasic.Plugins { internal static class NamespaceMarker { } }
namespace ESBasic.Pools { internal static class NamespaceMarker { } }
namespace ESBasic.Pools.Generic { internal static class NamespaceMarker { } }
namespace ESBasic.Security.Cipher { internal static class NamespaceMarker { } }
namespace ESBasic.Security.Cipher.AES { internal static class NamespaceMarker { } }
namespace ESBasic.Threading.Actions { internal static class NamespaceMarker { } }
namespace ESBasic.Threading.Timers { internal static class NamespaceMarker { } }
