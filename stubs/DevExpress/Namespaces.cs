// Stand-in for the DevExpress namespaces that the program's files import and use nothing from.
// A namespace is present in an assembly only through a type in it, so each holds one internal,
// empty class that nothing outside this assembly can see.

namespace DevExpress.Data { internal static class NamespaceMarker { } }
namespace DevExpress.Data.Utils { internal static class NamespaceMarker { } }
namespace DevExpress.Utils.Animation { internal static class NamespaceMarker { } }
namespace DevExpress.Utils.Drawing { internal static class NamespaceMarker { } }
namespace DevExpress.Utils.Drawing.Helpers { internal static class NamespaceMarker { } }
namespace DevExpress.Utils.Frames { internal static class NamespaceMarker { } }
namespace DevExpress.Utils.Menu { internal static class NamespaceMarker { } }
namespace DevExpress.Utils.Provider { internal static class NamespaceMarker { } }
namespace DevExpress.Utils.Registrator { internal static class NamespaceMarker { } }
namespace DevExpress.Utils.Serializing { internal static class NamespaceMarker { } }
namespace DevExpress.Utils.Win { internal static class NamespaceMarker { } }
namespace DevExpress.Utils.Win32 { internal static class NamespaceMarker { } }
namespace DevExpress.Utils.WXPaint { internal static class NamespaceMarker { } }
namespace DevExpress.XtraEditors.ColorPickEditControl { internal static class NamespaceMarker { } }
namespace DevExpress.XtraEditors.DXErrorProvider { internal static class NamespaceMarker { } }
namespace DevExpress.XtraEditors.DXErrorProviderExtensions { internal static class NamespaceMarker { } }
namespace DevExpress.XtraEditors.EditorPickerControl { internal static class NamespaceMarker { } }
namespace DevExpress.XtraEditors.Popup { internal static class NamespaceMarker { } }
namespace DevExpress.XtraLayout.Customization { internal static class NamespaceMarker { } }
namespace DevExpress.XtraLayout.Customization.Controls { internal static class NamespaceMarker { } }
namespace DevExpress.XtraLayout.Helpers { internal static class NamespaceMarker { } }
namespace DevExpress.XtraLayout.Resizing { internal static class NamespaceMarker { } }
