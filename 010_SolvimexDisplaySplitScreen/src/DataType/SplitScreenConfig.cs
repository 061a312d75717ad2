/*
 * Defines the saved settings model. A SplitScreenConfig holds global flags, shortcut keys and a
 * list of ProfileItemType entries, and each entry may hold per-monitor MonitorType split sizes.
 * Each type serializes through its XMLSerializable base, and computed properties are marked
 * XmlIgnore. DeepCopy walks the same tree and clones collections and arrays, so a copy can be
 * edited without touching the original, while Clone stays a shallow MemberwiseClone. Equals
 * compares values field by field down the tree, and == and != route to it, so comparing two
 * configurations shows whether any compared value changed.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using Solvimex.Utility.BaseType;

namespace Solvimex.Display.SplitScreen.DataType
{
    /// <summary>
    /// data type of splitscreen configuration.
    /// </summary>
    [XmlRoot("Solvimex.Display.SplitScreen.SplitScreenConfig")]
    public class SplitScreenConfig : XMLSerializable<SplitScreenConfig>,
                                     IEquatable<SplitScreenConfig>,ICloneable
    {
        /// <summary>
        /// AppNameText
        /// </summary>
        public string AppNameText
        {
            get;
            set;
        }
        /// <summary>
        /// ExitText
        /// </summary>
        public string ExitText
        {
            get;
            set;
        }
        /// <summary>
        /// SettingsText
        /// </summary>
        public string SettingsText
        {
            get;
            set;
        }
        /// <summary>
        /// TurnOnText
        /// </summary>
        public string TurnOnText
        {
            get;
            set;
        }
        /// <summary>
        /// TurnOffText
        /// </summary>
        public string TurnOffText
        {
            get;
            set;
        }
        /// <summary>
        /// LocaleID is serialized but not compared by Equals, and the same holds for the menu text
        /// properties and ShortCutKey. A change to any of these alone leaves two configurations
        /// equal.
        /// </summary>
        public int LocaleID
        {
            get;
            set;
        }
        /// <summary>
        /// ProfileItems
        /// </summary>
        public ObservableCollection<ProfileItemType> ProfileItems;

        /// <summary>
        /// number of profile (Read Only)
        /// </summary>
        [XmlIgnore]
        public int ProfileCount { get { return ProfileItems.Count; } }

        /// <summary>
        /// get:current number of selected item
        /// set:current number of selected item
        /// </summary>
        public int SelectedNumber { get; set; }

        /// <summary>
        /// This is a computed view of ProfileItems[SelectedNumber] and is kept out of the XML,
        /// because both of its inputs are already stored.
        /// </summary>
        [XmlIgnore]
        public ProfileItemType SelectedItem
        { 
            get
            {
                // An out-of-range index yields null instead of throwing. For example, with 3
                // profiles a SelectedNumber of 3 or -1 returns null, and 2 returns the last
                // profile.
                if (SelectedNumber >= 0 && SelectedNumber < ProfileItems.Count)
                {
                    return ProfileItems[SelectedNumber];
                }
                else
                {
                    return null;
                }
            }
            set{
                // The setter writes only when the index is valid. With SelectedNumber out of range
                // an assignment is silently ignored and never adds an item.
                if( SelectedNumber >= 0 
                && SelectedNumber < ProfileItems.Count
                && ProfileItems[SelectedNumber] != value )
                {
                    // Only a profile that differs by value reaches this replacement, which raises
                    // a Replace change on the ObservableCollection. Assigning a distinct but equal
                    // profile keeps the existing instance in the list.
                    ProfileItems[SelectedNumber] = value;
                }
            }
        }
        
        /// <summary>
        /// get or set number of baseable profile.
        /// </summary>
        public int ProfileBaseCount { get; set; }

        /// <summary>
        /// get or set short cut key settings.
        /// </summary>
        public ShortCutKeyType ShortCutKey { get; set; }

        public bool LaunchAutomatically
        {
            get;
            set;
        }

        /// <summary>
        /// Counts the profiles whose SplitKind is Custom, since Editable is true only for those.
        /// For example, kinds Custom, WideSplitViewLeft and Custom give 2. It is derived, so it is
        /// not serialized.
        /// </summary>
        [XmlIgnore]
        public int EditableItemCount
        {
            get{
                int editable_items = 0;
                foreach (ProfileItemType Item in ProfileItems)
                {
                    if (Item.Editable)
                    {
                        editable_items++;
                    }
                }
                return editable_items;
            }
        }

        /// <summary>
        /// get or set split screen function enable flag.
        /// </summary>
        public bool EnableScreenSplit { get; set; }

        /// <summary>
        /// get or set taskbar enable flag.
        /// </summary>
        public bool ShowInTaskbar { get; set; }

        /// <summary>
        /// get or set "Show Preview Window" check.
        /// </summary>
        public bool ShowPreviewWindow { get; set; }

        /// <summary>
        /// dafault constructor
        /// </summary>
        public SplitScreenConfig()
            : base()
        {
            // Defaults for a fresh configuration: the first profile is selected, launch and
            // taskbar are on, splitting is off and preview is on.
            SelectedNumber = 0;
            LaunchAutomatically = true;
            ShowInTaskbar = true;
            EnableScreenSplit = false;
            ShowInTaskbar = true;
            ShowPreviewWindow = true;
            ShortCutKey = new ShortCutKeyType();
            // ProfileItems starts empty rather than null. ProfileCount, SelectedItem and
            // EditableItemCount read it without a null check.
            ProfileItems = new ObservableCollection<ProfileItemType>();
        }

        /// <summary>
        /// Shallow copy: the result shares the ProfileItems collection and the ShortCutKey object
        /// with the original, so edits through one show in the other. DeepCopy gives an independent
        /// snapshot.
        /// </summary>
        public Object Clone()
        {
            return this.MemberwiseClone();
        }

        public SplitScreenConfig DeepCopy()
        {
            // MemberwiseClone already copies the flags and numbers by value and shares the string
            // references. That is enough for strings, because they cannot change in place.
            var Copy = (SplitScreenConfig)this.MemberwiseClone();

            // When ProfileItems is null, the copy keeps null as well.
            if(this.ProfileItems != null )
            {
                // A new collection is built, so adding or removing profiles in the copy leaves the
                // original list alone. Each profile is then deep-copied in turn.
                Copy.ProfileItems = new ObservableCollection<ProfileItemType>();

                foreach( var Item in this.ProfileItems )
                {
                    Copy.ProfileItems.Add(Item.DeepCopy());
                }
            }

            if (this.ShortCutKey != null)
            {
                // ShortCutKeyType holds only uint properties, so its shallow Clone already gives
                // an independent copy.
                Copy.ShortCutKey = (ShortCutKeyType)this.ShortCutKey.Clone();
            }

            return Copy;
        }

        /// <summary>
        /// An object that is not a SplitScreenConfig becomes null through the as cast and so
        /// compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as SplitScreenConfig);
        }

        /// <summary>
        /// Every instance returns the same hash, which can never contradict the field-wise Equals
        /// however the fields change. Hashed collections therefore separate items only through
        /// Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return 1;
        }

        /// <summary>
        /// Compares the flags, ProfileCount and SelectedNumber first, then every profile in order.
        /// The null checks use ReferenceEquals, so the overloaded == operator is not re-entered.
        /// </summary>
        public bool Equals(SplitScreenConfig other)
        {

            // If parameter is null, return false.
            if (Object.ReferenceEquals(other, null))
            {
                return false;
            }

            // Optimization for a common success case.
            if (Object.ReferenceEquals(this, other))
            {
                return true;
            }

            // If run-time types are not exactly the same, return false.
            if (this.GetType() != other.GetType())
            {
                // The exact-type check stops a derived configuration from equalling a base one
                // even when every compared field matches.
                return false;
            }

            // Return true if the fields match.
            if (this.EnableScreenSplit != other.EnableScreenSplit
                || this.LaunchAutomatically != other.LaunchAutomatically
                || this.ProfileCount != other.ProfileCount
                || this.SelectedNumber != other.SelectedNumber
                || this.ShowInTaskbar != other.ShowInTaskbar
                || this.ShowPreviewWindow != other.ShowPreviewWindow
                )
            {
                return false;
            }

            if (this.ProfileItems != null)
            {
                if (other.ProfileItems == null)
                {
                    return false;
                }

                if (this.ProfileItems.Count != other.ProfileItems.Count)
                {
                    return false;
                }

                // Profiles are compared by position, so the same profiles in a different order
                // make the configurations unequal. For example, [A,B] against [B,A] returns false
                // at index 0.
                for (int indexProfile = 0; indexProfile < this.ProfileItems.Count; indexProfile++)
                {
                    // Each element is compared by ProfileItemType.Equals, which in turn compares
                    // monitors by value.
                    if (!this.ProfileItems[indexProfile].Equals(other.ProfileItems[indexProfile]))
                    {
                        return false;
                    }
                }
            }
            else if( other.ProfileItems != null)
            {
                // A null list on exactly one side counts as a difference, while null on both sides
                // counts as equal.
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Two null references compare equal, and a null left side against a non-null right side is
        /// unequal. All other cases defer to Equals, which treats a null right side as unequal.
        /// </summary>
        public static bool operator ==(SplitScreenConfig lhs, SplitScreenConfig rhs)
        {
            // Check for null on left side.
            if (Object.ReferenceEquals(lhs, null))
            {
                if (Object.ReferenceEquals(rhs, null))
                {
                    // null == null = true.
                    return true;
                }

                // Only the left side is null.
                return false;
            }
            // Equals handles case of null on right side.
            return lhs.Equals(rhs);
        }

        public static bool operator !=(SplitScreenConfig lhs, SplitScreenConfig rhs)
        {
            // Defined as the negation of ==, so the two operators can never disagree.
            return !(lhs == rhs);
        }

    }


    
    /// <summary>
    /// variable type of right click menu item.
    /// </summary>
    public class ProfileItemType : XMLSerializable<ProfileItemType>,
                                  ICloneable,IEquatable<ProfileItemType>
    {


        public bool EnableSplit
        {
            get;
            set;
        }
        public bool DispList
        {
            get;
            set;
        }
        public String ProfileName
        {
            get;
            set;
        }
        /// <summary>
        /// Only Custom profiles are editable. The value is derived from SplitKind, so it is not
        /// written to XML.
        /// </summary>
        [XmlIgnore]
        public bool Editable {
            get
            {
                return (SplitKind == SplitScreenType.Custom);
            }
        }
        /// <summary>
        /// Chooses a relative preview bitmap path from SplitKind. A kind not listed in the switch
        /// falls back to the same image as Custom. It is derived, so it is excluded from XML.
        /// </summary>
        [XmlIgnore]
        public String ImageSource {
            get
            {
                switch (SplitKind)
                {
                    case SplitScreenType.Custom:       { return "../Resources/custom_m.bmp"; }
                    case SplitScreenType.SquareSplitViewLeft:
                    {
                        return "../Resources/movie_work_12_9_m.bmp";
                    }
                    case SplitScreenType.SquareSplitViewRight:
                    {
                        return "../Resources/work_movie_9_12_m.bmp";
                    }
                    case SplitScreenType.WideSplitViewLeft:
                    {
                        return "../Resources/movie_work_m.bmp";
                    }
                    case SplitScreenType.WideSplitViewRight:
                    {
                        return "../Resources/work_movie_m.bmp";
                    }
                    default:                          { return "../Resources/custom_m.bmp"; }
                }
            }
        }
        /// <summary>
        /// SplitKind drives both Editable and ImageSource, so changing it changes both.
        /// </summary>
        public SplitScreenType SplitKind
        {
            get;
            set;
        }

        public uint ProfileSCKey
        {
            get;
            set;
        }

        /// <summary>
        /// Monitors infomation.
        /// </summary>
        public class MonitorType : XMLSerializable<MonitorType>,
                                   ICloneable,IEquatable<MonitorType>
        {
            public System.Windows.Size Resolution{get;set;}
            /// <summary>
            /// A null array means no sizes are stored. The constructor leaves both HSize and VSize
            /// null.
            /// </summary>
            public uint[] HSize{get;set;}
            /// <summary>
            /// [HSizeNum][VSizeNum]
            /// </summary>
            public uint[][] VSize{get;set;}

            /// <summary>
            /// New monitors start with an empty Size and no split arrays. EqualSize keeps null and
            /// empty arrays distinct, so assigning an empty array makes the monitor unequal to a
            /// fresh one.
            /// </summary>
            public MonitorType()
            {
                this.Resolution = new System.Windows.Size();
                this.HSize = null;
                this.VSize = null;
            }
            /// <summary>
            /// Shallow copy: the HSize and VSize arrays stay shared with the original.
            /// </summary>
            public Object Clone()
            {
                return this.MemberwiseClone();
            }

            /// <summary>
            /// Array.Clone copies only the outer level, so the jagged VSize needs a second pass
            /// that clones each inner row. Without that pass the copy and the original would share
            /// rows.
            /// </summary>
            public MonitorType DeepCopy()
            {
                // Resolution is a Size struct, so MemberwiseClone already copies it by value.
                var Copy = (MonitorType)this.MemberwiseClone();
                if( this.HSize != null ){Copy.HSize = (uint[])this.HSize.Clone();}
                if( this.VSize != null ){Copy.VSize = (uint[][])this.VSize.Clone();}
                // Rows are copied only when both arrays exist, walking as many rows as HSize has
                // entries. A null row stays null in the copy.
                if( this.HSize != null && this.VSize != null )
                {
                    for (int indexH = 0; indexH < Copy.HSize.Length; indexH++)
                    {
                        if (this.VSize[indexH] != null)
                        {
                            Copy.VSize[indexH] = (uint[])this.VSize[indexH].Clone();
                        }
                    }
                }
                return Copy;
            }

            public override bool Equals(object obj)
            {
                return Equals(obj as MonitorType);
            }

            public override int GetHashCode()
            {
                return 1;
            }

            /// <summary>
            /// Compares two arrays by content. Both null are equal and one null is not; otherwise
            /// the lengths and then each element must match. For example, {800,1120} equals
            /// {800,1120}, while {800,1120} against {800} fails on length.
            /// </summary>
            private bool EqualSize(uint[] size1,uint[] size2)
            {
                if (size1 != null)
                {
                    if (size2 == null)
                    {
                        return false;
                    }
                
                    if (size1.Length != size2.Length)
                    {
                        return false;
                    }
                
                    for (int index = 0; index < size1.Length; index++)
                    {
                        if (size1[index] != size2[index])
                        {
                            return false;
                        }
                    }
                }
                else if( size2 != null )
                {
                    return false;
                }
                
                return true;
            }

            /// <summary>
            /// Two monitors are equal when Resolution, HSize and every VSize row match by value.
            /// Rows are compared by index, so their order matters.
            /// </summary>
            public bool Equals(MonitorType other)
            {

                // If parameter is null, return false.
                if (Object.ReferenceEquals(other, null))
                {
                    return false;
                }

                // Optimization for a common success case.
                if (Object.ReferenceEquals(this, other))
                {
                    return true;
                }

                // If run-time types are not exactly the same, return false.
                if (this.GetType() != other.GetType())
                {
                    return false;
                }

                // Return true if the fields match.
                if (this.Resolution != other.Resolution)
                {
                    return false;
                }

                if(!EqualSize(this.HSize,other.HSize))
                {
                    return false;
                }
                
                // The outer VSize level repeats EqualSize's null and length rules, then EqualSize
                // is applied to each row, so a null row equals only a null row.
                if (this.VSize != null)
                {
                    if (other.VSize == null)
                    {
                        return false;
                    }

                    if (this.VSize.Length != other.VSize.Length)
                    {
                        return false;
                    }

                    for (int indexH = 0; indexH < this.VSize.Length; indexH++)
                    {
                        if(!EqualSize(this.VSize[indexH],other.VSize[indexH]))
                        {
                            return false;
                        }
                    }
                }
                else if( other.VSize != null )
                {
                    return false;
                }
                
                return true;
            }

            /// <summary>
            /// Follows the same null rules as the other types' operators. ProfileItemType.Equals
            /// reaches it when monitors are compared.
            /// </summary>
            public static bool operator ==(MonitorType lhs, MonitorType rhs)
            {
                // Check for null on left side.
                if (Object.ReferenceEquals(lhs, null))
                {
                    if (Object.ReferenceEquals(rhs, null))
                    {
                        // null == null = true.
                        return true;
                    }

                    // Only the left side is null.
                    return false;
                }
                // Equals handles case of null on right side.
                return lhs.Equals(rhs);
            }

            public static bool operator !=(MonitorType lhs, MonitorType rhs)
            {
                return !(lhs == rhs);
            }
        }
        /// <summary>
        /// Holds one entry per monitor, or null when the profile stores none. In Equals, null and
        /// an empty array compare unequal.
        /// </summary>
        public MonitorType[] Monitors
        {
            get;
            set;
        }

        /// <summary>
        /// constructor
        /// </summary>
        public ProfileItemType()
        {
            // Defaults: splitting and list display are on, the name is empty, there is no shortcut
            // key, the kind is Custom (and thus editable) and there is no monitor data.
            this.EnableSplit = true;
            this.DispList = true;
            this.ProfileName = String.Empty;
            this.ProfileSCKey = 0;
            this.SplitKind = SplitScreenType.Custom;
            this.Monitors = null;
        }

        /// <summary>
        /// Shallow copy: the Monitors array and its MonitorType objects stay shared with the
        /// original.
        /// </summary>
        public Object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Copies the Monitors array, then replaces each slot with a deep copy of its monitor, so
        /// sizes can be edited independently.
        /// </summary>
        public ProfileItemType DeepCopy()
        {
            var Copy = (ProfileItemType)this.MemberwiseClone();
            if( this.Monitors != null )
            {
                // Array.Clone gives an array of the right length. Its shared elements are
                // overwritten in the loop below.
                Copy.Monitors = (MonitorType[])this.Monitors.Clone();                
                for (int index = 0; index < Copy.Monitors.Length; index ++)
                {
                    Copy.Monitors[index] = this.Monitors[index].DeepCopy();
                }
            }
            return Copy;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ProfileItemType);
        }

        public override int GetHashCode()
        {
            return 1;
        }

        /// <summary>
        /// Compares the scalar fields first, including ProfileName by string value, then the
        /// monitors by position. Editable and ImageSource follow from SplitKind and need no
        /// separate check.
        /// </summary>
        public bool Equals(ProfileItemType other)
        {

            // If parameter is null, return false.
            if (Object.ReferenceEquals(other, null))
            {
                return false;
            }

            // Optimization for a common success case.
            if (Object.ReferenceEquals(this, other))
            {
                return true;
            }

            // If run-time types are not exactly the same, return false.
            if (this.GetType() != other.GetType())
            {
                return false;
            }

            // Return true if the fields match.
            if (this.EnableSplit != other.EnableSplit
                || this.DispList != other.DispList
                || this.ProfileName != other.ProfileName
                || this.ProfileSCKey != other.ProfileSCKey
                || this.SplitKind != other.SplitKind
                )
            {
                return false;
            }

            if (this.Monitors != null)
            {
                if (other.Monitors == null)
                {
                    return false;
                }

                if (this.Monitors.Length != other.Monitors.Length)
                {
                    return false;
                }

                for (int indexProfile = 0; indexProfile < this.Monitors.Length; indexProfile++)
                {
                    // This uses the MonitorType != operator, so elements are compared by value
                    // through MonitorType.Equals and two null entries count as equal.
                    if (this.Monitors[indexProfile] != other.Monitors[indexProfile])
                    {
                        return false;
                    }
                }
            }
            else if (other.Monitors != null)
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Follows the same null rules as the SplitScreenConfig operator, and
        /// SplitScreenConfig.Equals relies on it indirectly through ProfileItemType.Equals.
        /// </summary>
        public static bool operator ==(ProfileItemType lhs, ProfileItemType rhs)
        {
            // Check for null on left side.
            if (Object.ReferenceEquals(lhs, null))
            {
                if (Object.ReferenceEquals(rhs, null))
                {
                    // null == null = true.
                    return true;
                }

                // Only the left side is null.
                return false;
            }
            // Equals handles case of null on right side.
            return lhs.Equals(rhs);
        }

        public static bool operator !=(ProfileItemType lhs, ProfileItemType rhs)
        {
            return !(lhs == rhs);
        }
    }


    /// <summary>
    /// Holds seven shortcut values as uints, all 0 by default. The type is serialized with the
    /// configuration and compared by its own Equals.
    /// </summary>
    public class ShortCutKeyType : XMLSerializable<ShortCutKeyType>, IEquatable<ShortCutKeyType>,ICloneable
    {
        public uint ChangeNext { get; set; }
        public uint ChangePrev { get; set; }
        public uint MoveWindowIndex { get; set; }
        public uint SnapToTop { get; set; }
        public uint SnapToLeft { get; set; }
        public uint SnapToRight { get; set; }
        public uint SnapToBottom { get; set; }

        public ShortCutKeyType()
        {
            this.ChangeNext = 0;
            this.ChangePrev = 0;
            this.MoveWindowIndex = 0;
            this.SnapToBottom = 0;
            this.SnapToLeft = 0;
            this.SnapToRight = 0;
            this.SnapToTop = 0;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ShortCutKeyType);
        }

        public override int GetHashCode()
        {
            return 1;
        }

        /// <summary>
        /// Two instances are equal only when all seven values match. Any single mismatch returns
        /// false.
        /// </summary>
        public bool Equals(ShortCutKeyType other)
        {

            // If parameter is null, return false.
            if (Object.ReferenceEquals(other, null))
            {
                return false;
            }

            // Optimization for a common success case.
            if (Object.ReferenceEquals(this, other))
            {
                return true;
            }

            // If run-time types are not exactly the same, return false.
            if (this.GetType() != other.GetType())
            {
                return false;
            }

            // Return true if the fields match.
            if (this.ChangeNext != other.ChangeNext
                || this.ChangePrev != other.ChangePrev
                || this.MoveWindowIndex != other.MoveWindowIndex
                || this.SnapToBottom != other.SnapToBottom
                || this.SnapToLeft != other.SnapToLeft
                || this.SnapToRight != other.SnapToRight
                || this.SnapToTop != other.SnapToTop
                )
            {
                return false;
            }

            return true;
        }

        public static bool operator ==(ShortCutKeyType lhs, ShortCutKeyType rhs)
        {
            // Check for null on left side.
            if (Object.ReferenceEquals(lhs, null))
            {
                if (Object.ReferenceEquals(rhs, null))
                {
                    // null == null = true.
                    return true;
                }

                // Only the left side is null.
                return false;
            }
            // Equals handles case of null on right side.
            return lhs.Equals(rhs);
        }

        public static bool operator !=(ShortCutKeyType lhs, ShortCutKeyType rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// A member-wise copy is complete here, because every member is a value type and the type
        /// holds no references.
        /// </summary>
        public Object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
