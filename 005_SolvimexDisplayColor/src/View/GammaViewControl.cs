/*
 * A user control whose markup holds a set of channel radio buttons and sliders for brightness,
 * contrast, gamma, hue and saturation. It exposes a GammaViewModel through a dependency property
 * that binds two-way by default, does no work on Loaded, and has name-based and expression-based
 * PropertyChanged helpers.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Solvimex.Display.Color.ViewModel;

namespace Solvimex.Display.Color.View
{
    /// <summary>
    /// GammaViewControl.xaml の相互作用ロジック
    /// </summary>
    public partial class GammaViewControl : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to null, so code that uses BoundViewModel must allow for a control that was
        /// never given a view model.
        /// </summary>
        public static readonly DependencyProperty BoundViewModelProperty =
                                DependencyProperty.Register(
                                    "BoundViewModel",
                                    typeof(GammaViewModel), typeof(GammaViewControl),
                                    new FrameworkPropertyMetadata(null,FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public GammaViewControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ユーザーインターフェイスの初期化
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {            
        }

        #region バインディング

        /// <summary>
        /// ViewModel
        /// </summary>
        public GammaViewModel BoundViewModel
        {
            set { SetValue(BoundViewModelProperty, value); }
            get { return (GammaViewModel)GetValue(BoundViewModelProperty); }
        }

        #endregion

        #region プロパティ変更通知
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Takes a local copy of the handler before the null check, returns at once when nobody is
        /// subscribed, and otherwise raises one event per name, in order.
        /// </summary>
        protected virtual void OnPropertyChanged(params string[] names)
        {
            var handler = this.PropertyChanged;

            if (handler == null) return;

            foreach (string name in names)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Compiled away in builds without DEBUG. It throws ArgumentException for the first name
        /// that matches no public property of the control's runtime type.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        void CheckPropertyName(params string[] names)
        {
            var properties = this.GetType().GetProperties();
            foreach (string name in names)
            {
                var property = (from p in properties
                                where p.Name == name
                                select p).SingleOrDefault();

                if (property == null)
                    throw new ArgumentException(name);
            }
        }

        /// <summary>
        /// Converts each lambda such as () =&gt; BoundViewModel into its member name,
        /// "BoundViewModel". A body that is not a member access makes the cast throw.
        /// </summary>
        protected void OnPropertyChanged<T>(params System.Linq.Expressions.Expression<Func<T>>[] propertyExpression)
        {
            this.OnPropertyChanged(propertyExpression.Select(ex => ((System.Linq.Expressions.MemberExpression)ex.Body).Member.Name).ToArray());
        }
        #endregion
    }
}
