/*
 * Presents a non-empty list of display paths as one item: geometry is read from the first path
 * after sorting, and each geometry change is written to all paths so they stay aligned. Width and
 * Height are swapped when the first path is rotated by 90 or 270 degrees. The constructor builds a
 * combined display name and one key per path, and marks the item as main when the first path sits
 * at (0,0). Only the Position, Bounds and IsMainDisplay setters raise change notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Solvimex.Display.DataType;
using System.ComponentModel;
using Solvimex.Display.Configuration.Properties;
using Solvimex.Display.MessageWindow.Base;
using Rect = System.Windows.Rect;

namespace Solvimex.Display.Configuration.Model
{
    public class DisplayItemViewType : ModelBase
    {
        /// <summary>
        /// Set only in the constructor from the first path's rotation, so a later rotation change
        /// is not reflected here.
        /// </summary>
        bool _isswapxy = false;
        bool _ismaindisplay;
        DisplayPathInfo[] _basevalues;

        public string DisplayName { get; private set; }
        public string[] Keys { get; private set; }
        /// <summary>
        /// First element after the constructor's sort; the constructor guarantees at least one
        /// element, so this never indexes an empty array.
        /// </summary>
        DisplayPathInfo Path
        {
            get
            {
                return _basevalues[0];
            }
        }
        public DisplayPathInfo[] Values
        {
            get { return _basevalues; }
        }

        /// <summary>
        /// When swapped, the shown width is the source height: a 1920x1080 source rotated 90
        /// degrees gives Width 1080. The setter truncates through the uint cast, so 1079.9 becomes
        /// 1079.
        /// </summary>
        public double Width
        {
            get
            {
                if (_isswapxy)
                {
                    return Path.SourceMode.Height;
                }
                return Path.SourceMode.Width;
            }
            set
            {
                if (_isswapxy)
                {
                    for (int i = 0; i < _basevalues.Length; i++)
                    {
                        _basevalues[i].SourceMode.Height = (uint)value;
                    }
                }
                else
                {
                    for (int i = 0; i < _basevalues.Length; i++)
                    {
                        _basevalues[i].SourceMode.Width = (uint)value;
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors Width: when swapped, this reads and writes the source width of every path.
        /// </summary>
        public double Height
        {
            get
            {
                if (_isswapxy)
                {
                    return Path.SourceMode.Width;
                }
                return Path.SourceMode.Height;
            }
            set
            {
                if (_isswapxy)
                {
                    for (int i = 0; i < _basevalues.Length; i++)
                    {
                        _basevalues[i].SourceMode.Width = (uint)value;
                    }
                }
                else
                {
                    for (int i = 0; i < _basevalues.Length; i++)
                    {
                        _basevalues[i].SourceMode.Height = (uint)value;
                    }
                }
            }
        }
        public double X
        {
            get
            {
                return Path.SourceMode.Position.X;
            }
            set
            {
                // Rounds half away from zero, so 10.5 gives 11 and -10.5 gives -11, unlike Width
                // and Height, which truncate.
                var tempValue = (int)Math.Round(value, MidpointRounding.AwayFromZero);
                for (int i = 0; i < _basevalues.Length; i++)
                {
                    // Y is read from the first path on every pass, so all paths end up with the
                    // first path's Y.
                    _basevalues[i].SourceMode.Position = new PointL(tempValue, Path.SourceMode.Position.Y);
                }
            }
        }

        public double Y
        {
            get
            {
                return Path.SourceMode.Position.Y;
            }
            set
            {
                var tempValue = (int)Math.Round(value, MidpointRounding.AwayFromZero);
                for (int i = 0; i < _basevalues.Length; i++)
                {
                    // All paths receive the first path's X along with the new Y.
                    _basevalues[i].SourceMode.Position = new PointL(Path.SourceMode.Position.X, tempValue);
                }
            }
        }

        public Point Position
        {
            get
            {
                return new Point(X, Y);
            }
            set
            {
                // X and Y raise no notification of their own; only Position is announced.
                X = value.X;
                Y = value.Y;
                OnPropertyChanged("Position");
            }
        }

        public Rect Bounds
        {
            get
            {
                return new Rect(X, Y, Width, Height);
            }
            set
            {
                // Each of the four setters writes to all paths, but only Bounds is announced.
                X = value.Left;
                Y = value.Top;
                Width = value.Width;
                Height = value.Height;
                OnPropertyChanged("Bounds");
            }
        }

        public uint SourceID { get { return Path.SourceID; } }

        public bool IsMainDisplay
        {
            get { return _ismaindisplay; }
            set
            {
                _ismaindisplay = value;
                OnPropertyChanged("IsMainDisplay");
            }
        }

        public int Index { get; set; }

        public bool IsShowContextMenu { get; set; }

        /// <summary>
        /// Unlike the IsMainDisplay setter, this changes the flag without raising a notification.
        /// </summary>
        public void SetMainDisplay(bool val)
        {
            this._ismaindisplay = val;
        }
        public void UpdateMainDisplay()
        {
            // Recomputes the flag from the first path's current position without notifying.
            this._ismaindisplay = this.Path.SourceMode.Position.X == 0 && this.Path.SourceMode.Position.Y == 0;
        }
        public void SetDisplayName(string name)
        {
            this.DisplayName = name;
        }
        public DisplayItemViewType(List<DisplayPathInfo> paths)
        {
            // Null or empty input throws, which keeps Path valid for every member.
            if (paths == null || paths.Count <= 0)
            {
                throw new Exception("Cannot Initialize");
            }
            // Sorts the caller's list in place; the comparer's order decides which path becomes
            // Path.
            paths.Sort(new DisplayPathInfoSortForInternalLCD());
            _basevalues = paths.ToArray();
            _ismaindisplay = Path.SourceMode.Position.X == 0 && Path.SourceMode.Position.Y == 0;
            var sbDevName = new StringBuilder();
            var keysList = new List<string>();
            foreach (var item in _basevalues)
            {
                if (sbDevName.Length > 0)
                {
                    // Separates names as newline, "+", newline, so two paths give "A", "+" and "B"
                    // on separate lines.
                    sbDevName.AppendFormat("{0}+{1}", Environment.NewLine, Environment.NewLine);
                }
                // Internal connectors use the resource text rather than the monitor's reported
                // name.
                sbDevName.AppendFormat("{0}", item.OutputConnector == OutputTechnology.INTERNAL ? Resources.Dev_InernalLCD : item.TargetDevice.MonitorFriendlyDeviceName);
                // Key is the adapter device path followed by the target ID as eight uppercase hex
                // digits, e.g. TargetID 4353 gives "00001101".
                keysList.Add(string.Format("{0}{1:X8}", item.AdapterDevicePath, item.TargetID));
            }
            this.Keys = keysList.ToArray();
            this.DisplayName = sbDevName.ToString();
            // Only the first path's rotation decides the swap for the whole item.
            if (this.Path.Rotation == Rotation.Rotate270 || this.Path.Rotation == Rotation.Rotate90)
            {
                _isswapxy = true;
            }
            IsShowContextMenu = false;
        }
    }
}
