/*
 * Keeps one shared model of the laptop's displays: those that can be connected, the state the
 * system currently uses, and an editable layout for each of single, clone and extend mode.
 * Initalize must run first; it reads everything through a DisplayManager transaction and fills the
 * layouts. The UI then adds or removes paths, picks a main display and switches SelectedTopology,
 * all against NowDisplaySettings. CurrentDisplaySettings stays as the baseline for
 * IsModifiedDisplaySettings and UndoDisplaySettings. Commit applies the selected layout and sets
 * IsCommiting so system change events are ignored until UndoDisplaySettings or
 * CommitCurrentDisplaySettings ends the commit.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Solvimex.Display.DataType;
using Solvimex.Display.Configuration;
using System.Threading;
using Solvimex.Utility.Misc;
using Solvimex.BIOS;
using Solvimex.Display.MessageWindow.Base;

namespace Solvimex.Display.Configuration.Model
{
    /// <summary>
    /// Singleton reached through Instance. The constructor only decides IsWorkOnThisSystem; all
    /// display data is loaded by Initalize and refreshed by updateDisplayConfiguration, which
    /// rebuilds every layout from scratch.
    /// </summary>
    public class ConfigurationModel : ModelBase , IDisposable
    {
        /// <summary>
        /// Created once by the static constructor, so the firmware check in the private constructor
        /// runs before Instance is first used.
        /// </summary>
        private static readonly ConfigurationModel _instance;
        /// <summary>
        /// Set by Initalize before its first read, so a second call returns at once.
        /// </summary>
        private bool _isinitalized = false;
        
        /// <summary>
        /// Current Diaplay Settings
        /// </summary>
        private DisplayItem _currentdisplay;
        /// <summary>
        /// Available Displays
        /// </summary>
        private DisplayItem _availableitem;
        /// <summary>
        /// All of available Display Settings 
        /// Contains OS settings too.
        /// </summary>
        private Dictionary<Topology, DisplayItem> _setdisplayitems = new Dictionary<Topology, DisplayItem>();

        # region Timer to update
        /// <summary>
        /// Has a one-second interval. While it is enabled, DisplaySettingsChanged events skip the
        /// refresh, and after five ticks it stops and refreshes once.
        /// </summary>
        private DispatcherTimer _dispatchTimer;
        /// <summary>
        /// Counts timer ticks toward the five that trigger a refresh.
        /// </summary>
        private int _connecteidinterval = 0;
        # endregion

        public static ConfigurationModel Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Set only by the constructor: true when DisplayTools forces the configuration to show or
        /// the BIOS reports it can give digital display port info.
        /// </summary>
        public bool IsWorkOnThisSystem{
            get;set;
        }

        /// <summary>
        /// Initial value only; updateDisplayConfiguration sets it to the system's current topology.
        /// </summary>
        private Topology _selectedtopology = Topology.Single;

        /// <summary>
        /// True as soon as Initalize has started, even before its first read has finished.
        /// </summary>
        public bool IsReady
        {
            get
            {
                return _isinitalized;
            }
        }
        /// <summary>
        /// with modifile check
        /// </summary>
        public Topology SelectedTopology
        {
            // Internal and External map to Single because a one-display layout is stored under the
            // Single key. A mode with no stored layout is ignored, so the previous selection stays.
            set
            {
                if (value == Topology.Internal || value == Topology.External)
                {
                    value = Topology.Single;
                }

                if (_setdisplayitems.ContainsKey(value))
                {
                    _selectedtopology = value;
                }
            }
            get
            {
                return _selectedtopology;
            }
        }

        public DisplayItem AvailableDisplaySettings
        {
            get
            {
                return _availableitem;
            }
        }

        public DisplayItem NowDisplaySettings
        {
            get
            {
                // Before Initalize fills the dictionary, the selected key is missing and the
                // indexer throws KeyNotFoundException.
                return _setdisplayitems[SelectedTopology];
            }
            private set
            {
                _setdisplayitems[SelectedTopology] = value;
            }
        }

        public DisplayItem CurrentDisplaySettings
        {
            get
            {
                return _currentdisplay;
            }
        }

        /// <summary>
        /// True between Commit and either UndoDisplaySettings or CommitCurrentDisplaySettings;
        /// DisplaySettingsChanged does nothing while it is set.
        /// </summary>
        public bool IsCommiting
        {
            set;
            get;
        }

        /// <summary>
        /// Compares a fresh read of the available displays, sorted like the stored list, with the
        /// stored list, first by count, then position by position on adapter path and target ID.
        /// A changed order alone therefore does not count as an update.
        /// </summary>
        public bool IsUpdatedConnectedDisplays()
        {
            using (DisplayManager mgr = new DisplayManager())
            {
                DisplayItem item = mgr.GetAvailableDisplays();
                item.Sort(new DisplayPathInfoSortByTargetID(false));

                if (item.Count != _availableitem.Count)
                {
                    return true;
                }

                for (int n = 0; n < item.Count; n++)
                {
                    if (item[n].AdapterDevicePath != _availableitem[n].AdapterDevicePath ||
                        item[n].TargetID != _availableitem[n].TargetID)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A device arriving or leaving brings a burst of display changes, so the refresh waits
        /// for the timer's five ticks and the changes meanwhile are skipped.
        /// </summary>
        public void UpdateConnectedDisplayDevices()
        {
            _connecteidinterval = 0;
            _dispatchTimer.Start();
        }

        public void UpdateDisplaySettings()
        {
            updateDisplayConfiguration();
        }

        /// <summary>
        /// Returns false for a path already in the layout, matched on adapter path and target ID.
        /// Changes are built on a clone, so NowDisplaySettings is replaced only on success.
        /// </summary>
        public bool AddDisplayPath(DisplayPathInfo path)
        {
            foreach (DisplayPathInfo p in NowDisplaySettings)
            {
                if (path.AdapterDevicePath == p.AdapterDevicePath && path.TargetID == p.TargetID)
                {
                    return false;
                }
            }

            DisplayItem newsettings = NowDisplaySettings.Clone();
            // The caller's path is the available list's own, which other layouts may hold too.
            path = path.Clone();

            // Single mode holds one display, so the new path replaces whatever is there.
            if (SelectedTopology == Topology.Single && NowDisplaySettings.Count > 0)
            {
                newsettings.Clear();
            }
            
            if (SelectedTopology == Topology.Extend)
            {
                List<DisplayPathInfo> ospaths = DisplayTools.GetOSSettings(_availableitem, Topology.Extend);
                // Uses the OS's stored extend layout only when it covers exactly the displays
                // already listed, before the new one is added. Otherwise the new display gets the
                // next source ID and position after sorting by source ID, with its source size
                // taken from the target's active size.
                if (ospaths == null || ospaths.Count <= 0 || !IsSameItemContains(newsettings, ospaths))
                {
                    newsettings.Sort(new DisplayItemSortBySourceID());
                    var result = DisplayTools.GetNextSouceIDandPosition(newsettings);
                    path.SourceID = result.Item1;
                    path.SourceMode.Width = path.TargetMode.ActiveSize.X;
                    path.SourceMode.Height = path.TargetMode.ActiveSize.Y;
                    path.SourceMode.Position = result.Item2;
                    newsettings.Add(path);
                }else{
                    // Appending first lets reorderByOSSettings keep the OS positions for known
                    // displays and place the new one after them.
                    newsettings.Add(path);
                    reorderByOSSettings(ref newsettings , ospaths);
                }

                // A one-display extend layout is stored without being applied, so the user can add
                // a second display first.
                if (newsettings.Count < 2)
                {
                    NowDisplaySettings = newsettings;
                    OnPropertyChanged("NowDisplaySettings");
                    return true;
                }
            }else{
                // Clone and single layouts use source 0 at the origin with a 1024x768 placeholder
                // mode, the same values updateDisplayConfiguration writes for those modes.
                path.SourceID = 0;
                path.SourceMode.Position = new PointL(0, 0);
                path.SourceMode.Width = 1024;
                path.SourceMode.Height = 768;
                newsettings.Add(path);
           }

            // The layout is stored only if DisplayTools accepts it; on failure NowDisplaySettings
            // stays as before.
            if (DisplayTools.SetDisplayConfiguration(newsettings, true))
            {
                NowDisplaySettings = newsettings;
                OnPropertyChanged("NowDisplaySettings");
                return true;
            }
  
            return false;
        }

        /// <summary>
        /// Rebuilds item in place. Keys join the adapter path with the target ID as eight hex
        /// digits: path P with target 26 gives P0000001A. Each pair must be unique within each
        /// list, since Dictionary.Add throws on a repeated key.
        /// </summary>
        private void reorderByOSSettings(ref DisplayItem item , List<DisplayPathInfo> ospaths)
        {
            if (ospaths != null && ospaths.Count > 0)
            {
                Dictionary<string, DisplayPathInfo> newitems = new Dictionary<string, DisplayPathInfo>();
                foreach (DisplayPathInfo p in item)
                {
                    newitems.Add(string.Format("{0}{1:X8}", p.AdapterDevicePath, p.TargetID), p);
                }

                int countmatch = 0;
                Dictionary<string, DisplayPathInfo> ositems = new Dictionary<string, DisplayPathInfo>();
                foreach (DisplayPathInfo p in ospaths)
                {
                    string tmpkey = string.Format("{0}{1:X8}", p.AdapterDevicePath, p.TargetID);
                    ositems.Add(tmpkey, p);

                    if (newitems.ContainsKey(tmpkey))
                    {
                        countmatch++;
                    }
                }

                item.Clear();
                // When two or more displays are known to the OS layout, those take the OS's path
                // objects and positions. With one match or none, every display is placed afresh
                // below.
                if (countmatch > 1)
                {
                    foreach (string key in ositems.Keys)
                    {
                        if (newitems.ContainsKey(key))
                        {
                            item.Add(ositems[key]);
                            newitems.Remove(key);
                        }
                    }
                }

                // Each remaining display gets the next source ID and position from the list built
                // so far, sized to its target's active size.
                foreach (string key in newitems.Keys)
                {
                    var result = DisplayTools.GetNextSouceIDandPosition(item);
                    newitems[key].SourceID = result.Item1;
                    newitems[key].SourceMode.Width = newitems[key].TargetMode.ActiveSize.X;
                    newitems[key].SourceMode.Height = newitems[key].TargetMode.ActiveSize.Y;
                    newitems[key].SourceMode.Position = result.Item2;
                    item.Add(newitems[key]);
                }
            }
        }

        /// <summary>
        /// newsettings is the stored layout itself, so the removal changes NowDisplaySettings
        /// directly. Nothing is applied to the system here.
        /// </summary>
        public void RemoveDisplayPath(DisplayPathInfo path)
        {
            DisplayItem newsettings = NowDisplaySettings;
            bool ismaindisplay = false;
            foreach (DisplayPathInfo p in newsettings)
            {
                if (path.AdapterDevicePath == p.AdapterDevicePath && path.TargetID == p.TargetID)
                {
                    LogHelper.Write("Remove Item {0} {1}",p.ToString() , p.SourceMode.ToString());
                    // The break after Remove ends the foreach before the changed list is
                    // enumerated again, which would throw.
                    newsettings.Remove(p);
                    // Checked on the removed path to decide whether another display must become
                    // main.
                    ismaindisplay = DisplayTools.IsMainDisplay(p);

                    break;
                }
            }

            if (SelectedTopology == Topology.Extend)
            {
                // Makes the leftmost remaining display main, shifting all positions so that it
                // sits at the origin.
                if (ismaindisplay && newsettings.Count > 0)
                {
                    LogHelper.Write("Main display is removed");
                    newsettings = SetMainDisplay(GetMostLeftSourceID(newsettings), newsettings);
                }
   
                #region OS Position restore
                List<DisplayPathInfo> ospaths = DisplayTools.GetOSSettings(_availableitem, Topology.Extend);
                // OS positions are restored only when the OS's extend layout names exactly the
                // remaining displays.
                if (ospaths != null && ospaths.Count > 0 && IsSameItemContains(newsettings, ospaths))
                {
                    reorderByOSSettings(ref newsettings, ospaths);
                }
                #endregion

                LogHelper.Write("Remove in extend");
                foreach (DisplayPathInfo p in newsettings)
                {
                    LogHelper.Write("{0} {1}", p.ToString() , p.SourceMode.ToString());
                }

            }

            // Compacts source IDs to 0, 1, 2 and so on in extend mode; other modes pass through
            // unchanged.
            newsettings = ReAssignSourceIDandPosition(newsettings);
            
            NowDisplaySettings = newsettings;
            OnPropertyChanged("NowDisplaySettings");
        }

        /// <summary>
        /// Shifts the extend layout so the given source sits at the origin; in other modes the
        /// layout is unchanged.
        /// </summary>
        public void SetMainDisplay(uint sourceid)
        {
            NowDisplaySettings = SetMainDisplay(sourceid, NowDisplaySettings);
        }

        /// <summary>
        /// Single needs exactly one display, while clone and extend need at least two. Internal is
        /// never selected, because the setter maps it to Single.
        /// </summary>
        public bool CanCommitDisplaySettings()
        {
            switch (SelectedTopology)
            {
                case Topology.Single:
                    return (NowDisplaySettings.Count == 1);
                case Topology.Clone:
                    return (NowDisplaySettings.Count > 1);
                case Topology.Extend:
                    return (NowDisplaySettings.Count > 1);
            }

            return false;

        }

        /// <summary>
        /// Compares sorted clones, so neither stored layout is reordered. Source modes count only
        /// when the edited layout uses source resolution, which updateDisplayConfiguration sets for
        /// extend alone; other modes carry the fixed 1024x768 placeholder.
        /// </summary>
        public bool IsModifiedDisplaySettings()
        {
            DisplayItem newitem = NowDisplaySettings.Clone();
            DisplayItem olditem = _currentdisplay.Clone();

            newitem.Sort(new DisplayPathInfoSortByTargetID());
            olditem.Sort(new DisplayPathInfoSortByTargetID());

            if (olditem.TopologyId != newitem.TopologyId)
            {
                return true;
            }

            if (olditem.Count != newitem.Count) 
            {
                return true;
            }

            for (int n = 0; n < olditem.Count; n++)
            {
                if (olditem[n].TargetID != newitem[n].TargetID)
                {
                    return true;
                }

                if (olditem[n].SourceID != newitem[n].SourceID)
                {
                    return true;
                }

                if (newitem.IsSourceResolution)
                {
                    if (olditem[n].SourceMode != newitem[n].SourceMode)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public bool IsSupportedTopology(Topology top)
        {
            return _setdisplayitems.ContainsKey(top);
        }

        /// <summary>
        /// IsCommiting is set before applying, so the resulting DisplaySettingsChanged event does
        /// not reload and overwrite the baseline. The caller then ends the commit with
        /// UndoDisplaySettings or CommitCurrentDisplaySettings.
        /// </summary>
        public Utility.Configuration.ApplyStage Commit()
        {
            IsCommiting = true;
            DisplayTools.SetDisplayConfiguration(_setdisplayitems[SelectedTopology] , false);
            
            return Utility.Configuration.ApplyStage.NonVolatile;
        }

        /// <summary>
        /// Reapplies the state read at the last refresh and ends the commit.
        /// </summary>
        public void UndoDisplaySettings()
        {
            DisplayTools.SetDisplayConfiguration(_currentdisplay,false);
            IsCommiting = false;
        }

        /// <summary>
        /// Ends the commit and rereads, so the applied state becomes the new baseline for later
        /// comparisons and undo.
        /// </summary>
        public void CommitCurrentDisplaySettings()
        {
            IsCommiting = false;
            updateDisplayConfiguration();
        }

        public void Dispose()
        {
            if (_dispatchTimer != null && _dispatchTimer.IsEnabled)
            {
                _dispatchTimer.Stop();
            }
        }

        /// <summary>
        /// Runs only once. Loads all display data, creates the one-second timer and subscribes to
        /// system display changes.
        /// </summary>
        public void Initalize()
        {
            if (_isinitalized)
            {
                return;
            }

            _isinitalized = true;

            updateDisplayConfiguration();

            _dispatchTimer = new DispatcherTimer();
            _dispatchTimer.Tick += new EventHandler(_dispatchTimer_Tick);
            _dispatchTimer.Interval = new TimeSpan(0, 0, 1);    
            SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);
        } 
        #region PRIVATE
        /// <summary>
        /// A forced-show setting skips the BIOS query; otherwise the BIOS support check decides.
        /// </summary>
        private ConfigurationModel(){
            IsWorkOnThisSystem = false;

            if (DisplayTools.IsForceShowConfiguration())
            {
                IsWorkOnThisSystem = true;
                return;
            }
            using (BIOSHandler biosAccess = new BIOSHandler())
            {
                IsWorkOnThisSystem = biosAccess.IsSupportGetDigitalDisplayPortInfo();
            }
        }

        static ConfigurationModel()
        {
            _instance = new ConfigurationModel();
        }

        /// <summary>
        /// Skips while a commit is in progress or the timer is enabled, so changes the model
        /// caused, or is waiting on, do not reload the layouts.
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
           if (IsCommiting)
            {
                return;
            }

            if (_dispatchTimer.IsEnabled)
            {
                return;
            }
            updateDisplayConfiguration();
        }

        /// <summary>
        /// Discards all state first, then reads the available displays and the current state inside
        /// one DisplayManager transaction. The transaction is released in finally even if a read
        /// throws.
        /// </summary>
        private void updateDisplayConfiguration()
        {
            _availableitem = null;
            _currentdisplay = null;
            _setdisplayitems.Clear();
            
            using (DisplayManager mgr = new DisplayManager())
            {
                try
                {
                    mgr.SetTransaction(TransactionMode.Start);

                    _availableitem = mgr.GetAvailableDisplays();
                    _availableitem.Sort(new DisplayPathInfoSortByTargetID(false));

                    _currentdisplay = mgr.GetCurrentDisplayState();

                    // The Internal or External key enters the loop only when the current state is
                    // that one-display layout; it is stored under Single below.
                    Topology cutst = Topology.Single;
                    if (_currentdisplay.TopologyId == Topology.Internal || _currentdisplay.TopologyId == Topology.External)
                    {
                        cutst = _currentdisplay.TopologyId;
                    }

                    // For example, with the system in extend mode, Single and Clone come from the
                    // OS's stored settings or, if it has none, are generated, and Extend is a
                    // clone of the current state. A mode whose generation returns null is left out
                    // and reported unsupported.
                    foreach (Topology top in new Topology[] { cutst, Topology.Clone, Topology.Extend })
                    {
                        DisplayItem update = null;
                        if (top != _currentdisplay.TopologyId)
                        {
                            List<DisplayPathInfo> ospaths = DisplayTools.GetOSSettings(_availableitem, top);
                            if (ospaths != null)
                            {
                                update = new DisplayItem();
                                update.SetAll(ospaths);
                                update.TopologyId = top;
                            }
                            else
                            {
                                update = DisplayTools.GenerateDisplayConfiguration(top, _availableitem , mgr);
                            }
                        }else{
                            update = _currentdisplay.Clone();

                            if (update.TopologyId != Topology.Extend)
                            {
                                update.IsSourceResolution = false;
                                
                                for (int n = 0; n < update.Count; n++)
                                {
                                    update[n].SourceID = 0;
                                    update[n].SourceMode.Position = new PointL(0, 0);
                                    update[n].SourceMode.Width = 1024;
                                    update[n].SourceMode.Height = 768;
                                }
                            }
                        }

                        

                        if (update != null)
                        {
                            // Non-extend layouts are reset to source 0 at the origin with a
                            // 1024x768 placeholder, and only extend compares source modes.
                            Topology rev = ((top == Topology.Internal || top == Topology.External) ? Topology.Single : top);
                            if (rev == Topology.Extend)
                            {
                                update.IsSourceResolution = true;
                            }else{                               
                                update.IsSourceResolution = false;                               
                                for (int n = 0; n < update.Count; n++)
                                {
                                    update[n].SourceID = 0;
                                    update[n].SourceMode.Position = new PointL(0, 0);
                                    update[n].SourceMode.Width = 1024;
                                    update[n].SourceMode.Height = 768;
                                }
                            }

                            update.Sort(new DisplayItemSortBySourceID());    

                            _setdisplayitems[rev] = update;
                        }
                    }

                    // The setter maps Internal and External to Single and ignores a mode that has no layout.
                    SelectedTopology = _currentdisplay.TopologyId;
                }
                finally
                {
                    mgr.SetTransaction(TransactionMode.Stop);
                }
            }
            
            // Runs after the transaction, so names are numbered across the new lists before
            // listeners are told.
            NumberingRenamer();

            OnPropertyChanged("SelectedTopology", "AvailableDisplaySettings", "NowDisplaySettings");
        }

        /// <summary>
        /// Only source IDs change; positions stay. Paths are grouped by source ID in ascending
        /// order and each group gets the next number, so shared IDs stay shared: IDs 3, 0, 3, 5
        /// become 1, 0, 1, 2. The list is changed in place and returned.
        /// </summary>
        private DisplayItem ReAssignSourceIDandPosition(DisplayItem item)
        {
            if (item.TopologyId != Topology.Extend)
            {
                return item;
            }

            LogHelper.Write("ReAssignSourceIDandPosition");
            SortedDictionary<uint, List<int>> groups = new SortedDictionary<uint, List<int>>();

            for (int n = 0; n < item.Count; n++)
            {
                uint sourceid = item[n].SourceID;
                if (!groups.ContainsKey(sourceid))
                {
                    groups[sourceid] = new List<int>();
                }

                groups[sourceid].Add(n);
                LogHelper.Write("Push item {0} to Group {1}" , n , sourceid);
            }

            uint sid = 0;
            foreach (KeyValuePair<uint, List<int>> p in groups)
            {
                foreach (int index in p.Value)
                {
                    LogHelper.Write("item{0} sourceid to {1}", index, sid);
                    item[index].SourceID = sid;
                }
                sid++;
            }

            LogHelper.Write("Result:");
            foreach (DisplayPathInfo p in item)
            {
                LogHelper.Write("{0} {1}", p.ToString(), p.SourceMode.ToString());
            }

            return item;
        }

        /// <summary>
        /// Offsets every path by the chosen source's position so it lands at the origin. With the
        /// main display at (1920, 0) and another at (0, 0), they become (0, 0) and (-1920, 0). If
        /// no path has that source ID, the offset stays zero and positions are unchanged.
        /// </summary>
        private DisplayItem SetMainDisplay(uint sourceid , DisplayItem item)
        {
            LogHelper.Write("SetMainDisplay as SourceID={0}" , sourceid);
            if (SelectedTopology != Topology.Extend)
            {
                return item;
            }
            int off_x = 0;
            int off_y = 0;

            foreach (DisplayPathInfo p in item)
            {
                if (p.SourceID == sourceid)
                {
                    off_x = p.SourceMode.Position.X;
                    off_y = p.SourceMode.Position.Y;
                    LogHelper.Write(" Offset {0} {1}", off_x, off_y);
                    break;
                }
            }

            for (int n = 0; n < item.Count; n++)
            {
                if (item[n].SourceID == sourceid)
                {
                    item[n].SourceMode.Position = new PointL(0 , 0);
                }else{
                    int x = item[n].SourceMode.Position.X;
                    int y = item[n].SourceMode.Position.Y;
                    item[n].SourceMode.Position = new PointL(x-off_x , y-off_y);
                }

                LogHelper.Write(" Move {0} to {1}", item[n].ToString(), item[n].SourceMode.ToString());
            }

            return item;
        }

        /// <summary>
        /// Returns the source ID with the smallest X; a tie keeps the earlier path. Empty input
        /// gives InvalidSourceID.
        /// </summary>
        private uint GetMostLeftSourceID(DisplayItem item)
        {
            if (item.Count <= 0)
            {
                return DisplayPathInfo.InvalidSourceID;
            }

            int posx = item[0].SourceMode.Position.X;
            uint ms = item[0].SourceID;

            for (int n = 1; n < item.Count; n++)
            {
                if (posx > item[n].SourceMode.Position.X)
                {
                    ms = item[n].SourceID;
                    posx = item[n].SourceMode.Position.X;
                }
            }

            LogHelper.Write("Moust Left Item sourceid is {0}" , ms);

            return ms;
        }

        /// <summary>
        /// Names shared by two or more available monitors get a 1-based suffix in list order, so
        /// two monitors named A become A (1) and A (2). The numbered names are then copied to the
        /// current state and to every layout, matched on adapter path and target ID.
        /// </summary>
        private void NumberingRenamer()
        {
            # region find the same name monitor and renamed it with number
            Dictionary<string, List<int>> nametarget = new Dictionary<string, List<int>>();
            if (_availableitem == null)
            {
                return;
            }
            for (int n = 0; n < _availableitem.Count; n++)
            {
                if (!nametarget.ContainsKey(_availableitem[n].TargetDevice.MonitorFriendlyDeviceName))
                {
                    nametarget[_availableitem[n].TargetDevice.MonitorFriendlyDeviceName] = new List<int>();
                    nametarget[_availableitem[n].TargetDevice.MonitorFriendlyDeviceName].Add(n);
                }else{
                    nametarget[_availableitem[n].TargetDevice.MonitorFriendlyDeviceName].Add(n);
                }
            }
               
            foreach(string name in nametarget.Keys)
            {
                if (nametarget[name].Count >= 2)
                {
                    for (int n = 0; n < nametarget[name].Count; n++)
                    {
                        int count = nametarget[name][n];
                        _availableitem[count].TargetDevice.MonitorFriendlyDeviceName = string.Format("{0} ({1})"
                            , _availableitem[count].TargetDevice.MonitorFriendlyDeviceName
                            , n + 1);
                    }
                }
            }
 
            // Stops before copying when no current state was read.
            if (_currentdisplay == null)
            {
                return;
            }

            for (int n = 0; n < _currentdisplay.Count; n++)
            {
                for (int m = 0; m < _availableitem.Count; m++)
                {
                    if (_currentdisplay[n].AdapterDevicePath == _availableitem[m].AdapterDevicePath &&
                        _currentdisplay[n].TargetID == _availableitem[m].TargetID)
                    {
                        _currentdisplay[n].TargetDevice.MonitorFriendlyDeviceName =
                            _availableitem[m].TargetDevice.MonitorFriendlyDeviceName;
                    }
                }
            }

            foreach (Topology top in _setdisplayitems.Keys)
            {
                if (_setdisplayitems[top] == null)
                {
                    continue;
                }

                for (int n = 0; n < _setdisplayitems[top].Count; n++)
                {
                    for (int m = 0; m < _availableitem.Count; m++)
                    {
                        if (_setdisplayitems[top][n].AdapterDevicePath == _availableitem[m].AdapterDevicePath &&
                            _setdisplayitems[top][n].TargetID == _availableitem[m].TargetID)
                        {
                            _setdisplayitems[top][n].TargetDevice.MonitorFriendlyDeviceName =
                                _availableitem[m].TargetDevice.MonitorFriendlyDeviceName;
                        }
                    }
                }
            }
            #endregion            
        }

        /// <summary>
        /// With the one-second interval, five ticks come to about five seconds before the single
        /// refresh.
        /// </summary>
        private void _dispatchTimer_Tick(object sender, EventArgs e)
        {
           _connecteidinterval++;

            if (_connecteidinterval >= 5)
            {
                _dispatchTimer.Stop();
                UpdateDisplaySettings();
            }
        }

        /// <summary>
        /// True when both lists have the same length and every path in item1 has a match in item2
        /// by adapter path and target ID; order does not matter.
        /// </summary>
        private bool IsSameItemContains(DisplayItem item1 , List<DisplayPathInfo> item2)
        {
            if (item1.Count != item2.Count)
            {
                return false;
            }
            int count = 0;
            for(int n=0;n<item1.Count;n++)
            {
                for (int m = 0; m < item2.Count; m++)
                {
                    if (item1[n].AdapterDevicePath == item2[m].AdapterDevicePath &&
                        item1[n].TargetID == item2[m].TargetID)
                    {
                        count++;
                        break;
                    }
                }
            }

            return (count == item1.Count);
        }
        #endregion

    }

    

}
