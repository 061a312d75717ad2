/*
 * Hosts the settings panel and binds it to the shared ConfigurationViewModel instance once the
 * control has loaded.
 */
using System.Windows.Controls;
using System.Windows;
using Solvimex.Display.Configuration.ViewModel;

namespace Solvimex.Display.Configuration.View
{
	/// <summary>
	/// ConfigurationView.xaml の相互作用ロジック
	/// </summary>
	public partial class ConfigurationView : UserControl
	{
		#region fields

		private ConfigurationViewModel _viewmodel;

		#endregion

		#region properties
		/// <summary>
		/// ドラッグ機能の無効化状態を取得または設定します。
		/// </summary>
		public bool IsDisableDragMove { get; set; }

		#endregion

		public ConfigurationView()
		{
			InitializeComponent();
			IsDisableDragMove = true;

			// DataContext stays null until Loaded, so no binding resolves against the view model
			// before then.
			DataContext = null;

			Loaded += ConfigurationView_Loaded;
		}

		private void ConfigurationView_Loaded(object sender, RoutedEventArgs e)
		{
			// ViewModel とViewを関連づけます。
			// ここで、ViewModel の持つDependency捕捉用プロパティー、ボタン、コマンドがUI上の部品に関連づきます。
			_viewmodel = ConfigurationViewModel.Instance;
			DataContext = _viewmodel;
		}


	}


}
