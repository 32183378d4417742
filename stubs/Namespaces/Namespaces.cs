// Outside libraries' namespaces that the game names only in a using, with nothing used from them (Utage,
// Lean Touch, Speed Lines, UIEffect, UIAdaptive, Mapbox examples and location, the vector-tile reader).
// A namespace needs one type to be seen from another assembly, so each holds an internal marker.
namespace UtageExtensions { internal class NamespaceMarker { } }
namespace Lean.Common { internal class NamespaceMarker { } }
namespace CryingSnow.SpeedLines { internal class NamespaceMarker { } }
namespace Coffee.UIExtensions { internal class NamespaceMarker { } }
namespace DIG.UI.UIAdaptive { internal class NamespaceMarker { } }
namespace DIG.UI.UIAdaptiveTween { internal class NamespaceMarker { } }
namespace Mapbox.Examples.Voxels { internal class NamespaceMarker { } }
namespace Mapbox.Unity.Location { internal class NamespaceMarker { } }
namespace Mapbox.VectorTile.ExtensionMethods { internal class NamespaceMarker { } }
namespace Unity.VectorTile { internal class NamespaceMarker { } }
