/*
 * Converts points between WPF units (1/96 inch) and device pixels with the DPI transform of the
 * window that shows the given visual. The transform is taken once, when the visual is first
 * connected to a window (at construction, or at the first conversion if the window was not shown
 * yet); before that the system DPI is used. A new instance is made after a DPI change.
 */
using System.Windows;
using System.Windows.Media;
using Solvimex.Utility.Misc;

namespace Solvimex.Utility.View.Misc
{
    /// <summary>
    /// WPF 座標とデバイスピクセルの変換
    /// </summary>
    public class PixelScaleTransformer
    {
        private readonly Visual _visual;
        private Matrix? _toDevice;

        public PixelScaleTransformer(Visual visual)
        {
            _visual = visual;
            _toDevice = getTransformToDevice(visual);
        }

        /// <summary>
        /// WPF 座標をデバイスピクセルに変換する
        /// </summary>
        public Point WpfToDevice(Point point)
        {
            return toDevice().Transform(point);
        }

        /// <summary>
        /// デバイスピクセルを WPF 座標に変換する
        /// </summary>
        public Point DeviceToWpf(Point point)
        {
            Matrix m = toDevice();
            m.Invert();
            return m.Transform(point);
        }

        private Matrix toDevice()
        {
            if (!_toDevice.HasValue)
            {
                _toDevice = getTransformToDevice(_visual);
            }
            if (_toDevice.HasValue)
            {
                return _toDevice.Value;
            }
            int dpi, scale;
            NativeMethods.GetCurrentDPI(out dpi, out scale);
            return new Matrix(dpi / 96.0, 0, 0, dpi / 96.0, 0, 0);
        }

        private static Matrix? getTransformToDevice(Visual visual)
        {
            PresentationSource source = PresentationSource.FromVisual(visual);
            if (source == null || source.CompositionTarget == null)
            {
                return null;
            }
            return source.CompositionTarget.TransformToDevice;
        }
    }
}
