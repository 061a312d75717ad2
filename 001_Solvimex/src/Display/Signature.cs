/*
 * Holds fixed strings: key paths under a shared DisplayConfig root, one value name, and short item
 * names used for saving display settings; the class has no behavior of its own.
 */
namespace Solvimex.Display
{
    internal class Signature
    {
        //use for syscfg
        public const string DisplayConfigRootKey = @"Software\SOLVIMEX\DisplayConfig";
        /// <summary>
        /// Each path below extends the root path above it with one more segment.
        /// </summary>
        public const string DisplayConfigCacheRootKey = @"Software\SOLVIMEX\DisplayConfig\Cache";
        public const string DisplayConfigItemKey = @"Software\SOLVIMEX\DisplayConfig\Items";
        public const string DisplayConfigAutoSaveRootKey = @"Software\SOLVIMEX\DisplayConfig\AutoSave";
        public const string DisplayConfigZoomRootKey = @"Software\SOLVIMEX\DisplayConfig\Zoom";
        public const string DisplayConfigWorkaroundKey = @"Software\Solvimex\DisplayConfig\WA";

        /// <summary>
        /// This is a value name, not a key path.
        /// </summary>
        public const string DisplayConfigOrderValue = "Order";

        // save item
        public const string DisplayConfigDeviceInternalKey = "internal";
        /// <summary>
        /// These are bare names rather than paths, so they must be combined with a key before use.
        /// </summary>
        public const string DisplayConfigDeviceExtendKey = "extend";
        public const string DisplayConfigDeviceSwitchKey = "switch";
        public const string DisplayConfigDeviceCloneKey = "clone";
        public const string DisplayConfigDeviceExternalKey = "external";
        public const string DisplayConfigDeviceConfKey = "conf";
        public const string DisplayConfigDeviceSaveKey = "save";

    }
}
