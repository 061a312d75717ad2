/*
 * Defines a WPF RadioButton that carries an image source and takes its look from a default style
 * keyed to its own type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Solvimex.Display.SplitScreen.View.CustomControl
{
    public class TemplateRadioButton : RadioButton
    {
        #region Bindable Dependency Property

        /// <summary>
        /// Defaults to null. A control template can bind to it to show an image.
        /// </summary>
        public static readonly DependencyProperty BoundImageProperty =
            DependencyProperty.Register("BoundImage", typeof(ImageSource),
                typeof(TemplateRadioButton),
                new FrameworkPropertyMetadata(null));

        public ImageSource BoundImage
        {
            get { return (ImageSource)GetValue(BoundImageProperty); }
            set { SetValue(BoundImageProperty, value); }
        }

        #endregion Bindable Dependency Property

        /// <summary>
        /// Makes WPF look up a theme style keyed by TemplateRadioButton instead of RadioButton's
        /// own style.
        /// </summary>
        static TemplateRadioButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TemplateRadioButton),
                new FrameworkPropertyMetadata(typeof(TemplateRadioButton)));
        }
    }
}
