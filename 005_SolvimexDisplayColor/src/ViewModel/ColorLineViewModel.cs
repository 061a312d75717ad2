/*
 * The tone curve that ColorLineViewControl draws: the ramp of GraphSize entries that GammaModel computes
 * from gamma, brightness and contrast, one point every GraphStep inputs, output upwards (y = GraphSize-1
 * at output 0). Each input change recomputes the points and raises "Data"; Data is the curve as a
 * Geometry in a GraphSize x GraphSize box.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Solvimex.Display.Color.DataType;
using Solvimex.Display.Color.Model;
using Solvimex.Utility.Misc;

namespace Solvimex.Display.Color.ViewModel
{
    /// <summary>
    /// ガンマ曲線の ViewModel
    /// </summary>
    public class ColorLineViewModel : ViewModelBase
    {
        private ColorData _gamma;
        private ColorData _brightness;
        private ColorData _contrast;
        private int _graphSize;
        private int _graphStep;
        private Point[] _points;

        public ColorLineViewModel(ColorData gamma, ColorData brightness, ColorData contrast, int size, int step)
        {
            _gamma = gamma;
            _brightness = brightness;
            _contrast = contrast;
            _graphSize = size;
            _graphStep = step;
            update();
        }

        public ColorData Gamma
        {
            get { return _gamma; }
            set { _gamma = value; update(); }
        }

        public ColorData Brightness
        {
            get { return _brightness; }
            set { _brightness = value; update(); }
        }

        public ColorData Contrast
        {
            get { return _contrast; }
            set { _contrast = value; update(); }
        }

        public int GraphSize
        {
            get { return _graphSize; }
            set { _graphSize = value; update(); }
        }

        public int GraphStep
        {
            get { return _graphStep; }
            set { _graphStep = value; update(); }
        }

        /// <summary>
        /// 曲線の点 (入力, GraphSize-1-出力)
        /// </summary>
        public Point[] Points
        {
            get { return _points; }
        }

        /// <summary>
        /// 描画データ
        /// </summary>
        public Geometry Data
        {
            get
            {
                StreamGeometry geometry = new StreamGeometry();
                if (_points.Length > 0)
                {
                    using (StreamGeometryContext ctx = geometry.Open())
                    {
                        ctx.BeginFigure(_points[0], false, false);
                        ctx.PolyLineTo(_points, true, true);
                    }
                }
                geometry.Freeze();
                return geometry;
            }
        }

        private void update()
        {
            List<Point> points = new List<Point>();
            if (_graphSize > 0 && _gamma != null && _brightness != null && _contrast != null)
            {
                GammaModel model = new GammaModel(ColorChannel.White, new GammaData(_gamma, _brightness, _contrast), _graphSize);
                int step = (_graphStep > 0) ? _graphStep : 1;
                for (int i = 0; i < _graphSize; i += step)
                {
                    points.Add(new Point(i, _graphSize - 1 - model.Ramp[i]));
                }
            }
            _points = points.ToArray();
            OnPropertyChanged("Data");
        }
    }
}
