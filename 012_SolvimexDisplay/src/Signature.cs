/*
 * Holds constant registry key paths and subkey or value names for the display configuration. The
 * Cache, Items, AutoSave, Zoom and WA keys all sit under one DisplayConfig path.
 */
namespace Solvimex.Display
{
    /// <summary>
    /// List of signature.
    /// </summary>
    public class Signature
    {
        public const string DisplayConfigRootKey        = "Software\\SOLVIMEX\\DisplayConfig";
        public const string DisplayConfigCacheRootKey   = "Software\\SOLVIMEX\\DisplayConfig\\Cache";
        public const string DisplayConfigItemKey        = "Software\\SOLVIMEX\\DisplayConfig\\Items";
        public const string DisplayConfigAutoSaveRootKey = "Software\\SOLVIMEX\\DisplayConfig\\AutoSave";
        public const string DisplayConfigZoomRootKey    = "Software\\SOLVIMEX\\DisplayConfig\\Zoom";
        /// <summary>
        /// Differs in letter case from the other paths, but registry key names are
        /// case-insensitive, so it still resolves under the same DisplayConfig key.
        /// </summary>
        public const string DisplayConfigWorkaroundKey =  "Software\\Solvimex\\DisplayConfig\\WA";
        /// <summary>
        /// A value name rather than a key path; the names below are single path segments with no
        /// parent.
        /// </summary>
        public const string DisplayConfigOrderValue     = "Order";
        public const string DisplayConfigDeviceInternalKey = "internal";
        public const string DisplayConfigDeviceExtendKey   = "extend";
        public const string DisplayConfigDeviceSwitchKey   = "switch";
        public const string DisplayConfigDeviceCloneKey    = "clone";
        public const string DisplayConfigDeviceExternalKey = "external";
        public const string DisplayConfigDeviceConfKey     = "conf";
        public const string DisplayConfigDeviceSaveKey     = "save";
    }
}
