/*
 * Stores display configurations, called items, and per-monitor path settings in the current user's
 * registry behind IDisplayStorage. SetRoot fixes two subtrees, Items and Monitors, under a
 * caller-given root beneath HKEY_CURRENT_USER, and it must run first. Each item is a subkey of
 * Items that holds its flags as DWORDs and its display paths as numbered Path0, Path1 and so on
 * subkeys. ReadPathInfo and WritePathInfo turn one path into a key with Source, Target and
 * TargetDevice subkeys and back again, and both the item code and the monitor code use them.
 * Monitor records are keyed by adapter path and by a name built from the target ID and the
 * monitor's friendly name. Most public members catch exceptions and report failure as false or
 * null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Threading;
using Microsoft.Win32;
using Solvimex.Display;
using Solvimex.Display.DataType;

namespace Solvimex.Display.Storage.RegistryKeyDB
{
    /// <summary>
    /// Keeps only the two key paths as state, so every call opens and closes its own RegistryKey
    /// handles and nothing stays open between calls.
    /// </summary>
    class StorageRegistryKey : IDisplayStorage
    {
        /// <summary>
        /// Path of the Items subtree relative to HKEY_CURRENT_USER, set by SetRoot; the item
        /// subkeys and the Generated and order-list values live here.
        /// </summary>
        string rootKeyName;
        /// <summary>
        /// Path of the Monitors subtree relative to HKEY_CURRENT_USER, set by SetRoot; it holds one
        /// subkey per adapter, each with one subkey per monitor record.
        /// </summary>
        string rootMonitorKeyName;

        /// <summary>
        /// Fills pathinfo from key and its Source, Target and TargetDevice subkeys, and returns
        /// false if key or any of the three subkeys is missing or a value has an unexpected type.
        /// Most numeric values fall back to pathinfo's current field, so the caller's object acts
        /// as the default set. AdapterDevicePath and OutputConnectorDisplayName fall back to empty
        /// strings instead. Fields already assigned stay assigned when a later step fails.
        /// </summary>
        bool ReadPathInfo(RegistryKey key, ref DisplayPathInfo pathinfo)
        {
            RegistryKey skey = null;
            bool ret = false;
            try{
                if( key == null ){
                    throw new Exception("Cannot Open Registry");
                }
                pathinfo.AdapterDevicePath		= (string)key.GetValue("AdapterDevicePath", "");
                // The (int) cast unboxes the stored DWORD; a value of another kind, such as a
                // string, throws InvalidCastException, which the catch turns into false.
                pathinfo.OutputConnector		= (OutputTechnology)(int)key.GetValue("OutputConnector", (int)pathinfo.OutputConnector);
                // The fallback is OutputConnector as just read, so when no alias is stored the
                // alias equals the connector.
                pathinfo.OutputConnectorAlias	= (OutputTechnology)(int)key.GetValue("OutputConnectorAlias", (int)pathinfo.OutputConnector);
                pathinfo.OutputConnectorDisplayName = (string)key.GetValue("OutputConnectorDisplayName", "");
                pathinfo.IsUseOutputConnectorAlias = ((int)key.GetValue("IsUseOutputConnectorAlias", 0) != 0) ? true : false;
                pathinfo.Rotation				= (Rotation)(int)key.GetValue("Rotation", (int)pathinfo.Rotation);
                pathinfo.Scaling				= (ScalingType)(int)key.GetValue("Scaling", (int)pathinfo.Scaling);
                pathinfo.ScanLineOrdering		= (ScanlineOrdering)(int)key.GetValue("ScanLineOrdering", (int)pathinfo.ScanLineOrdering);
                // Unsigned fields are stored as DWORDs through an int cast and restored with
                // (uint)(int); in the default unchecked context a numerator of 0xFFFFFFFF is
                // written as -1 and read back as 0xFFFFFFFF.
                pathinfo.RefreshRate = new Rational(
                    (uint)(int)key.GetValue("RefreshRateN", (int)(pathinfo.RefreshRate.Numerator)),
                    (uint)(int)key.GetValue("RefreshRateD", (int)(pathinfo.RefreshRate.Denominator)) );
                pathinfo.SourceID				= (uint)(int)key.GetValue("SourceID", (int)pathinfo.SourceID);
                pathinfo.TargetID				= (uint)(int)key.GetValue("TargetID", (int)pathinfo.TargetID);
                // Opened read-only. The one skey variable serves all three subkeys, and each
                // subkey is closed before the next opens, so the finally block only has the last
                // one to close.
                skey = key.OpenSubKey("Source", false);
                if( skey == null ){
                    throw new Exception("Cannot Open Registry");
                }
                pathinfo.SourceMode = new SourceModeInfo(
                    (uint)(int)skey.GetValue("Width",			(int)pathinfo.SourceMode.Width),
                    (uint)(int)skey.GetValue("Height",			(int)pathinfo.SourceMode.Height),
                    (ColorFormat)skey.GetValue("PixelFormat",	(int)pathinfo.SourceMode.PixelFormat),
                    new PointL(
                        (int)skey.GetValue("PosX",				pathinfo.SourceMode.Position.X),
                        (int)skey.GetValue("PosY",				pathinfo.SourceMode.Position.Y)),
                    new PointL(
                        (int)skey.GetValue("GridX",				pathinfo.SourceMode.Grid.X),
                        (int)skey.GetValue("GridY",				pathinfo.SourceMode.Grid.Y))
                    );
                skey.Close();
                skey = key.OpenSubKey("Target", false);
                if( skey == null ){
                    throw new Exception("Cannot Open Registry");
                }
                // PixelRate is unboxed as Int64 to match the QWORD that WritePathInfo stores; any
                // other kind makes the cast fail and the method return false.
                pathinfo.TargetMode = new TargetModeInfo(
                    (Int64)skey.GetValue("PixelRate",			pathinfo.TargetMode.PixelRate),
                    new Rational(
                        (uint)(int)skey.GetValue("hSyncFreqN",  (int)pathinfo.TargetMode.hSyncFreq.Numerator),
                        (uint)(int)skey.GetValue("hSyncFreqD",  (int)pathinfo.TargetMode.hSyncFreq.Denominator)),
                    new Rational(
                        (uint)(int)skey.GetValue("vSyncFreqN",	(int)pathinfo.TargetMode.vSyncFreq.Numerator),
                        (uint)(int)skey.GetValue("vSyncFreqD",	(int)pathinfo.TargetMode.vSyncFreq.Denominator)),
                    new Region2D(
                        (uint)(int)skey.GetValue("ActiveSizeX",	(int)pathinfo.TargetMode.ActiveSize.X),
                        (uint)(int)skey.GetValue("ActiveSizeY",	(int)pathinfo.TargetMode.ActiveSize.Y)),
                    new Region2D(
                        (uint)(int)skey.GetValue("TotalSizeX",	(int)pathinfo.TargetMode.TotalSize.X),
                        (uint)(int)skey.GetValue("TotalSizeY",	(int)pathinfo.TargetMode.TotalSize.Y)),
                    (uint)(int)skey.GetValue("VideoStandard",	(int)pathinfo.TargetMode.VideoStandard),
                    (ScanlineOrdering)(int)skey.GetValue("ScanLineOrdering",	(int)pathinfo.TargetMode.ScanLineOrdering)
                    );
                skey.Close();
                skey = key.OpenSubKey("TargetDevice", false);
                if( skey == null ){
                    throw new Exception("Cannot Open Registry");
                }
                // No fallback is given for the two strings, so a missing value yields null, which
                // generateKeyForPathInfo later treats as having no monitor name.
                pathinfo.TargetDevice = new TargetDeviceName(
                    (OutputTechnology)((int)skey.GetValue("OutputType",			(int)pathinfo.TargetDevice.OutputType)),
                    (uint)(int)skey.GetValue("EdidManufactureId",				(int)pathinfo.TargetDevice.EdidManufactureId),
                    (uint)(int)skey.GetValue("EdidProductCodeId",				(int)pathinfo.TargetDevice.EdidProductCodeId),
                    (string)				 skey.GetValue("MonitorFriendlyDeviceName"),
                    (string)				 skey.GetValue("MonitorDevicePath")
                    );
                skey.Close();
                ret = true;
            }
            catch( Exception ex ){
                ret = false;
            }
            finally{
                if( skey != null ){
                    skey.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// Writes pathinfo into key with the value names and subkeys that ReadPathInfo expects,
        /// creating subkeys as needed, and returns true only if every write succeeded. Exceptions
        /// are swallowed, so a failure partway leaves the values already written in place. Null
        /// strings and a null SourceMode are skipped rather than written, so existing values of
        /// those names stay as they were. Where no Source subkey exists yet, a later ReadPathInfo
        /// on this key returns false.
        /// </summary>
        bool WritePathInfo(RegistryKey key, DisplayPathInfo pathinfo)
        {
            RegistryKey skey;
            bool ret = false;
            try{
                if( key == null ){
                    throw new Exception("Cannot Open Registry");
                }
                if( pathinfo.AdapterDevicePath != null){
                    key.SetValue("AdapterDevicePath",				pathinfo.AdapterDevicePath,					RegistryValueKind.String);
                }
                key.SetValue("OutputConnector",						(int)pathinfo.OutputConnector,				RegistryValueKind.DWord);
                key.SetValue("OutputConnectorAlias",				(int)pathinfo.OutputConnectorAlias,			RegistryValueKind.DWord);
                key.SetValue("IsUseOutputConnectorAlias",			(pathinfo.IsUseOutputConnectorAlias) ? 1 : 0,		RegistryValueKind.DWord);
                if( pathinfo.OutputConnectorDisplayName != null){
                    key.SetValue("OutputConnectorDisplayName",		pathinfo.OutputConnectorDisplayName,		RegistryValueKind.String);
                }
                key.SetValue("Rotation",							(int)pathinfo.Rotation,						RegistryValueKind.DWord);
                key.SetValue("Scaling",								(int)pathinfo.Scaling,						RegistryValueKind.DWord);
                key.SetValue("ScanLineOrdering",					(int)pathinfo.ScanLineOrdering,				RegistryValueKind.DWord);
                key.SetValue("RefreshRateN",						(int)pathinfo.RefreshRate.Numerator,		RegistryValueKind.DWord);
                key.SetValue("RefreshRateD",						(int)pathinfo.RefreshRate.Denominator,		RegistryValueKind.DWord);
                key.SetValue("SourceID",							(int)pathinfo.SourceID,						RegistryValueKind.DWord);
                key.SetValue("TargetID",							(int)pathinfo.TargetID,						RegistryValueKind.DWord);
                if( pathinfo.SourceMode != null){
                    // CreateSubKey opens the subkey if it already exists, so rewriting a record
                    // overwrites its values in place.
                    skey = key.CreateSubKey("Source");
                    if( skey == null ){
                        throw new Exception("Cannot Open Registry");
                    }
                    skey.SetValue("Width",							(int)pathinfo.SourceMode.Width,				RegistryValueKind.DWord);
                    skey.SetValue("Height",							(int)pathinfo.SourceMode.Height,			RegistryValueKind.DWord);
                    skey.SetValue("PixelFormat",					(int)pathinfo.SourceMode.PixelFormat,		RegistryValueKind.DWord);
                    skey.SetValue("PosX",							pathinfo.SourceMode.Position.X,				RegistryValueKind.DWord);
                    skey.SetValue("PosY",							pathinfo.SourceMode.Position.Y,				RegistryValueKind.DWord);
                    skey.SetValue("GridX",							pathinfo.SourceMode.Grid.X,					RegistryValueKind.DWord);
                    skey.SetValue("GridY",							pathinfo.SourceMode.Grid.Y,					RegistryValueKind.DWord);
                    skey.Close();
                }
                skey = key.CreateSubKey("Target");
                if( skey == null ){
                    throw new Exception("Cannot Open Registry");
                }
                // This is the only QWORD value; ReadPathInfo unboxes it as Int64, so the two kinds
                // must stay in step.
                skey.SetValue("PixelRate",							pathinfo.TargetMode.PixelRate,				RegistryValueKind.QWord);
                skey.SetValue("hSyncFreqD",							(int)pathinfo.TargetMode.hSyncFreq.Denominator,	RegistryValueKind.DWord);
                skey.SetValue("hSyncFreqN",							(int)pathinfo.TargetMode.hSyncFreq.Numerator,	RegistryValueKind.DWord);
                skey.SetValue("vSyncFreqD",							(int)pathinfo.TargetMode.vSyncFreq.Denominator,	RegistryValueKind.DWord);
                skey.SetValue("vSyncFreqN",							(int)pathinfo.TargetMode.vSyncFreq.Numerator,	RegistryValueKind.DWord);
                skey.SetValue("ActiveSizeX",						(int)pathinfo.TargetMode.ActiveSize.X,		RegistryValueKind.DWord);
                skey.SetValue("ActiveSizeY",						(int)pathinfo.TargetMode.ActiveSize.Y,		RegistryValueKind.DWord);
                skey.SetValue("TotalSizeX",							(int)pathinfo.TargetMode.TotalSize.X,		RegistryValueKind.DWord);
                skey.SetValue("TotalSizeY",							(int)pathinfo.TargetMode.TotalSize.Y,		RegistryValueKind.DWord);
                skey.SetValue("VideoStandard",						(int)pathinfo.TargetMode.VideoStandard,		RegistryValueKind.DWord);
                skey.SetValue("ScanLineOrdering",					(int)pathinfo.TargetMode.ScanLineOrdering,	RegistryValueKind.DWord);
                skey.Close();
                skey = key.CreateSubKey("TargetDevice");
                if( skey == null ){
                    throw new Exception("Cannot Open Registry");
                }
                skey.SetValue("OutputType",							(int)pathinfo.TargetDevice.OutputType,		RegistryValueKind.DWord);
                skey.SetValue("EdidManufactureId",					(int)pathinfo.TargetDevice.EdidManufactureId,RegistryValueKind.DWord);
                skey.SetValue("EdidProductCodeId",					(int)pathinfo.TargetDevice.EdidProductCodeId,RegistryValueKind.DWord);
                if( pathinfo.TargetDevice.MonitorFriendlyDeviceName != null){
                    skey.SetValue("MonitorFriendlyDeviceName",		pathinfo.TargetDevice.MonitorFriendlyDeviceName,	RegistryValueKind.String);
                }
                if( pathinfo.TargetDevice.MonitorDevicePath != null){
                    skey.SetValue("MonitorDevicePath",				pathinfo.TargetDevice.MonitorDevicePath,	RegistryValueKind.String);
                }
                skey.Close();
                ret = true;
            }
            catch( Exception ex ){
            }
            finally{
            }
            return ret;
        }


        /// <summary>
        /// Builds a monitor record name from the target ID as eight uppercase hex digits, a dash
        /// and the monitor friendly name; TargetID 0x1A2B with the name "Panel" gives
        /// "00001A2B-Panel". An empty result means no record can be named, which happens for a null
        /// path, a TargetID of 0 or an empty name, and all three monitor methods return early on
        /// it.
        /// </summary>
        String generateKeyForPathInfo(DisplayPathInfo path)
        {
            String	ret = String.Empty;

            if( path != null && path.TargetID != 0 && !String.IsNullOrEmpty(path.TargetDevice.MonitorFriendlyDeviceName) )
            {
                ret = String.Format(@"{0:X8}-{1}", path.TargetID, path.TargetDevice.MonitorFriendlyDeviceName);
            }
            return ret;
        }
        #region Implementation of IDisplayStorage
        /// <summary>
        /// Creates root, root\Items and root\Monitors under HKEY_CURRENT_USER if they are absent
        /// and remembers the last two paths. It must run before every other public member, since
        /// they all build key paths from those fields. Unlike most members it does not catch
        /// registry exceptions.
        /// </summary>
        public virtual void SetRoot(String root)
        {
            // This handle only makes sure the parent key exists and is closed at the end.
            RegistryKey		ck = Registry.CurrentUser.CreateSubKey(root);
            RegistryKey		key;
            RegistryKey		mkey;

            rootKeyName = String.Format(@"{0}\Items", root);
            rootMonitorKeyName = String.Format(@"{0}\Monitors", root);
            key = Registry.CurrentUser.CreateSubKey(rootKeyName);
            mkey = Registry.CurrentUser.CreateSubKey(rootMonitorKeyName);
            key.Close();
            mkey.Close();
            ck.Close();
        }

        /// <summary>
        /// Appends the name of every subkey of Items to items without clearing the list first, so
        /// the caller's existing entries stay. Values such as Generated and the order lists are not
        /// subkeys, so they are not listed. Returns false when the Items key cannot be opened.
        /// </summary>
        public virtual bool ListupItems(ref List<String> items)
        {
            bool		ret = false;
            RegistryKey	key;
            int			i;
            String[]	keynames;

            if( rootKeyName.Length > 0 )
            {
                key = Registry.CurrentUser.OpenSubKey(rootKeyName, false);
                if( key != null ){
                    keynames = key.GetSubKeyNames();
                    for( i=0; i < keynames.Length; i++){
                        items.Add(keynames[i]);
                    }
                    key.Close();
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Loads the item stored under Items\key into item, returning true once its values are read
        /// even if some paths were skipped. The flag values are read without defaults, so a missing
        /// one gives null; unboxing that null throws, and the method returns false with item partly
        /// filled.
        /// </summary>
        public virtual bool ReadItem(String key, ref DisplayItem item)
        {
            RegistryKey	rkey		= null;
            RegistryKey	skey		= null;
            RegistryKey	pkey		= null;
            bool		ret = false;
            DisplayPathInfo	p		= null;


            if( key != null && key.Length > 0 ){
                ret = false;
                try
                {
                    rkey = Registry.CurrentUser.OpenSubKey(rootKeyName, false);
                    skey = rkey.OpenSubKey(key, true);
                    if( rkey != null && skey != null ){
                        item.Key = key;
                        item.Name = (string)skey.GetValue("Name");
                        item.Generator = (string[])skey.GetValue("Generator");
                        item.TopologyId = (Topology)((int)skey.GetValue("TopologyId"));
                        item.IsSourceResolution = ((int)skey.GetValue("SourceResolution") != 0) ? true : false;
                        item.IsTargetMonitor = ((int)skey.GetValue("TargetMonitor") != 0) ? true : false;
                        item.IsLargeDesktop = ((int)skey.GetValue("LargeDesktop") != 0) ? true : false;
                        item.IsUseNativeMethod = ((int)skey.GetValue("UseNativeMethod") != 0) ? true : false;
                        item.IsShown = ((int)skey.GetValue("Shown") != 0) ? true : false;
                        item.IsSelectable = ((int)skey.GetValue("Selectable") != 0) ? true : false;
                        item.IsSelected = ((int)skey.GetValue("Selected") != 0) ? true : false;
                        item.IsSticky = ((int)skey.GetValue("Sticky") != 0) ? true : false;
                        item.IsFavorite = ((int)skey.GetValue("Favorite") != 0) ? true : false;
                        // Removes any paths already in item so that only the stored ones remain.
                        item.Clear();
                        // Paths are read from Path0 upward, and the loop stops at the first
                        // missing index or after 128; WriteItem writes them without gaps. A path
                        // whose ReadPathInfo fails is left out, but later indexes are still read,
                        // so the resulting list can be shorter than the stored one.
                        for( int i=0; i < 128; i++ ){
                            pkey = skey.OpenSubKey(String.Format("Path{0}", i), false);
                            if( pkey == null ){
                                break;
                            }
                            // A fresh object each time, so the defaults in ReadPathInfo come from
                            // a new DisplayPathInfo rather than from the previous path.
                            p = new DisplayPathInfo();
                            if( ReadPathInfo(pkey, ref p) ){
                                item.Add(p);
                            }
                            pkey.Close();
                        }
                        ret = true;
                    }
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    if( skey != null ){
                        skey.Close();
                    }
                    if( rkey != null ){
                        rkey.Close();
                    }
                }
                return ret;
            }
            return false;
        }

        /// <summary>
        /// Replaces the item stored under Items\key with item, writing its values first and then
        /// each path as Path0, Path1 and so on through WritePathInfo. Returns false on any failure.
        /// Because the old item was already deleted, a failure leaves either nothing or a partly
        /// written item under key.
        /// </summary>
        public virtual bool WriteItem(string key, DisplayItem item)
        {
            RegistryKey	rkey		= null;
            int			i			= 0;
            RegistryKey	skey		= null;
            RegistryKey	pkey		= null;
            bool		ret = false;

            if( key != null && key.Length > 0 ){
                ret = false;
                try
                {
                    // Deleting first removes Path subkeys beyond the new count; without this a
                    // shorter item would keep stale higher Path entries, and ReadItem would read
                    // them back. A missing item makes DeleteItem return false, which is ignored
                    // here.
                    DeleteItem(key);	// Delete item if it already exists.
                    rkey = Registry.CurrentUser.OpenSubKey(rootKeyName, true);
                    skey = rkey.CreateSubKey(key);
                    if( rkey != null && skey != null ){
                        skey.SetValue("Name",					item.Name,						RegistryValueKind.String);
                        if( item.Generator != null ){
                            // Stored as a multi-string, which ReadItem casts back to string[];
                            // when Generator is null nothing is written, and ReadItem yields null
                            // for it.
                            skey.SetValue("Generator",			item.Generator,					RegistryValueKind.MultiString);
                        }
                        skey.SetValue("TopologyId",				(int)item.TopologyId,			RegistryValueKind.DWord);
                        skey.SetValue("SourceResolution",		(item.IsSourceResolution) ? 1 : 0,	RegistryValueKind.DWord);
                        skey.SetValue("TargetMonitor",			(item.IsTargetMonitor) ? 1 : 0,	RegistryValueKind.DWord);
                        skey.SetValue("LargeDesktop",			(item.IsLargeDesktop) ? 1 : 0,	RegistryValueKind.DWord);
                        skey.SetValue("UseNativeMethod",		(item.IsUseNativeMethod) ? 1 : 0,RegistryValueKind.DWord);
                        skey.SetValue("Shown",					(item.IsShown) ? 1 : 0,			RegistryValueKind.DWord);
                        skey.SetValue("Selectable",				(item.IsSelectable) ? 1 : 0,	RegistryValueKind.DWord);
                        skey.SetValue("Selected",				(item.IsSelected) ? 1 : 0,		RegistryValueKind.DWord);
                        skey.SetValue("Sticky",					(item.IsSticky) ? 1 : 0,		RegistryValueKind.DWord);
                        skey.SetValue("Favorite",				(item.IsFavorite) ? 1 : 0,		RegistryValueKind.DWord);
                        for( i=0; i < item.Count; i++){
                            pkey = skey.CreateSubKey(String.Format("Path{0}", i));
                            if( pkey == null ){
                                throw new Exception(String.Format("Cannot Write Registry Key={0}", key));
                            }
                            // The path handle is closed before throwing so it is not left open.
                            if( !WritePathInfo(pkey, item[i]) ){
                                pkey.Close();
                                throw new Exception(String.Format("Cannot Write Registry Key={0}", key));
                            }
                            pkey.Close();
                        }
                        ret = true;
                    }else{
                        throw new Exception(String.Format("Cannot Open Registry Key={0}", key));
                    }
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    if( skey != null ){
                        skey.Close();
                    }
                    if( rkey != null ){
                        rkey.Close();
                    }
                }
                return ret;
            }
            return false;
        }

        /// <summary>
        /// Appends the multi-string value named key on the Items key to orders, and returns true
        /// only when that value exists as a multi-string. In every other case orders is left
        /// untouched and the result is false. WriteKeys is its counterpart.
        /// </summary>
        public virtual bool ReadKeys(string key, ref List<String> orders)
        {
            RegistryKey	rkey		= null;
            bool		ret = false;

            try
            {
                rkey = Registry.CurrentUser.OpenSubKey(rootKeyName, false);
                if( rkey != null && rkey.GetValueKind(key) == RegistryValueKind.MultiString ){ 
                    orders.AddRange((String[])rkey.GetValue(key));
                    rkey.Close();
                    ret = true;
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if( rkey != null ){
                    rkey.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// Stores orders as a multi-string value named key on the Items key, replacing any previous
        /// value; an empty list writes an empty multi-string. These values sit beside the item
        /// subkeys, and ClearItems leaves them in place.
        /// </summary>
        public virtual bool WriteKeys(string key, List<String> orders)
        {
            RegistryKey	rkey		= null;
            bool		ret = false;

            try
            {
                rkey = Registry.CurrentUser.OpenSubKey(rootKeyName, true);
                if( rkey != null ){ 
                    rkey.SetValue(key, orders.ToArray(), RegistryValueKind.MultiString);
                    rkey.Close();
                    ret = true;
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if( rkey != null ){
                    rkey.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// Deletes Items\key together with all its Path subkeys and returns true, or returns false
        /// when no such item exists or the deletion fails.
        /// </summary>
        public virtual bool DeleteItem(String key)
        {
            RegistryKey	rkey		= null;
            bool		ret = false;

            if( key != null && key.Length > 0 ){
                ret = false;
                try
                {
                    rkey = Registry.CurrentUser.OpenSubKey(rootKeyName, true);
                    // Opening the item first only checks that it exists; the handle is closed
                    // before DeleteSubKeyTree runs.
                    RegistryKey ekey = (rkey != null) ? rkey.OpenSubKey(key, true) : null;
                    if( ekey != null ){
                        ekey.Close();
                        rkey.DeleteSubKeyTree(key);
                        rkey.Close();
                        ret = true;
                    }
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    if( rkey != null ){
                        rkey.Close();
                    }
                }
                return ret;
            }
            return false;
        }

        /// <summary>
        /// Changes only the stored Name value. The subkey name key stays the same, so the item is
        /// still read, listed and deleted under its old key.
        /// </summary>
        public virtual bool RenameItem(string key, string name)
        {
            RegistryKey	rkey		= null;
            RegistryKey	skey		= null;
            bool		ret = false;

            if( key != null && key.Length > 0 ){
                ret = false;
                try
                {
                    // The Items key is opened read-only because only the item subkey is written
                    // to.
                    rkey = Registry.CurrentUser.OpenSubKey(rootKeyName, false);
                    skey = rkey.OpenSubKey(key, true);
                    if( rkey != null && skey != null ){
                        skey.SetValue("Name", name, RegistryValueKind.String);
                        ret = true;
                    }else{
                        throw new Exception(String.Format("Cannot Open Registry Key={0}", key));
                    }
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    if( skey != null ){
                        skey.Close();
                    }
                    if( rkey != null ){
                        rkey.Close();
                    }
                }
                return ret;
            }
            return false;
        }

        /// <summary>
        /// Puts the Generated flag of the Items key into b and returns whether the read succeeded.
        /// A missing value counts as 0, so b becomes false and the result is true.
        /// </summary>
        public virtual bool IsGenerated(ref bool b)
        {
            RegistryKey	rkey		= null;
            bool		ret = false;

            try
            {
                rkey = Registry.CurrentUser.OpenSubKey(rootKeyName, false);
                b = (((int)rkey.GetValue("Generated", (int)0)) != 0) ? true : false;
                ret = true;
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if( rkey != null ){
                    rkey.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// Stores the Generated flag on the Items key as 1 or 0. SetValue infers DWORD from the
        /// int, which matches the int unboxing in IsGenerated.
        /// </summary>
        public virtual bool SetGenerated(bool b)
        {
            RegistryKey	rkey		= null;
            bool		ret = false;

            try
            {
                rkey = Registry.CurrentUser.OpenSubKey(rootKeyName, true);
                rkey.SetValue("Generated", (b) ? 1 : 0);
                ret = true;
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if( rkey != null ){
                    rkey.Close();
                }
            }
            return ret;

        }

        /// <summary>
        /// Deletes every item subkey with its paths while keeping the values on the Items key, so
        /// the Generated flag and the order lists survive. Returns false if the Items key cannot be
        /// opened. A failure partway leaves the items that were not yet deleted.
        /// </summary>
        public virtual bool ClearItems()
        {
            RegistryKey	key			= null;
            int			i;
            string[]	names		= null;
            bool		ret = false;
            String		name		= null;

            ret = false;
            try
            {
                key = Registry.CurrentUser.OpenSubKey(rootKeyName, true);
                if( key != null ){ 
                    names = key.GetSubKeyNames();
                    for( i=0; i < names.Length; i++ ){
                        name = names[i];
                        key.DeleteSubKeyTree(name);
                    }
                    key.Close();
                    ret = true;
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if( key != null ){
                    key.Close();
                }
            }

            return ret;
        }

        #region Monitor setting
        /// <summary>
        /// Looks up the monitor record at Monitors\AdapterDevicePath\name, with name taken from
        /// generateKeyForPathInfo, and fills the given path object itself from it, returning that
        /// same instance. Stored values overwrite path fields, and numeric fields with no stored
        /// value keep their current contents. When no record exists, path is returned unchanged.
        /// Null is returned when no name can be built, the adapter path is empty or reading fails;
        /// in the last case path may already be partly overwritten.
        /// </summary>
        public virtual DisplayPathInfo ReadMonitorInfo(DisplayPathInfo path)
        {
            RegistryKey	key			= null;
            DisplayPathInfo	p		= null;
            string		keyname		= generateKeyForPathInfo(path);

            if( String.IsNullOrEmpty(keyname) )
            {
                return null;
            }

            if( path != null && !String.IsNullOrEmpty(path.AdapterDevicePath) ){
                // Backslashes inside AdapterDevicePath act as separators here, so such an adapter
                // path becomes several levels of subkeys.
                keyname = String.Format(@"{0}\{1}\{2}", rootMonitorKeyName, path.AdapterDevicePath, keyname);
                try
                {
                    key = Registry.CurrentUser.OpenSubKey(keyname, false);
                    if( key != null ){
                        if( !ReadPathInfo(key, ref path) ){
                            return null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    p = null;
                    return p;
                }
                finally
                {
                    if( key != null ){
                        key.Close();
                    }
                }
                return path;
            }
            return null;
        }

        /// <summary>
        /// Reports whether the monitor record key exists, using the same key path as
        /// ReadMonitorInfo; its contents are not checked.
        /// </summary>
        public virtual bool IsExistMonitorInfo(DisplayPathInfo path)
        {
            RegistryKey	key			= null;
            bool		ret = false;
            string		keyname;

            keyname = generateKeyForPathInfo(path);
            if( String.IsNullOrEmpty(keyname) )
            {
                return false;
            }

            if( path != null && !String.IsNullOrEmpty(path.AdapterDevicePath) ){
                keyname = String.Format(@"{0}\{1}\{2}", rootMonitorKeyName, path.AdapterDevicePath, keyname);
                try
                {
                    key = Registry.CurrentUser.OpenSubKey(keyname, false);
                    if( key != null ){
                        ret = true;
                    }else
                    {
                        ret = false;
                    }
                }
                catch (Exception ex)
                {
                    ret = false;
                }
                finally
                {
                    if( key != null ){
                        key.Close();
                    }
                }
                return ret;
            }
            return false;
        }

        /// <summary>
        /// Creates the adapter key and the monitor record key under Monitors as needed and writes
        /// path into them through WritePathInfo, returning its result. An existing record is
        /// updated in place, so values that WritePathInfo skips keep their earlier contents.
        /// </summary>
        public virtual bool WriteMonitorInfo(DisplayPathInfo path)
        {
            RegistryKey	key			= null;
            RegistryKey	dir			= null;
            RegistryKey	pkey		= null;
            bool		ret = false;
            string		keyname;

            keyname = generateKeyForPathInfo(path);
            if( String.IsNullOrEmpty(keyname) )
            {
                return false;
            }
            if( path != null && !String.IsNullOrEmpty(path.AdapterDevicePath) ){
                try
                {
                    key = Registry.CurrentUser.OpenSubKey(rootMonitorKeyName, true);
                    // CreateSubKey also follows backslashes in AdapterDevicePath, so the resulting
                    // key path matches the one that ReadMonitorInfo and IsExistMonitorInfo build.
                    dir = key.CreateSubKey(path.AdapterDevicePath);
                    pkey = dir.CreateSubKey(keyname);
                    if( key != null && dir != null && pkey != null ){
                        ret = WritePathInfo(pkey, path);
                    }else{
                        throw new Exception("Cannot Open Registry Key");
                    }
                }
                catch (Exception ex)
                {
                    ret = false;
                }
                finally
                {
                    if( pkey != null ){
                        pkey.Close();
                    }
                    if( dir != null ){
                        dir.Close();
                    }
                    if( key != null ){
                        key.Close();
                    }
                }
                return ret;
            }
            return false;
        }
        #endregion
        #endregion
    }
}
