/*
 * The shared-port warning: the message, one row of connectors per group that shares hardware,
 * and an OK button that closes it. Its texts come from this assembly's resources in the culture
 * that WarnMsgDialogProxy set.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Solvimex.Display.MessageWindow.Defines;

namespace Solvimex.Display.MessageWindow
{
	/// <summary>
	/// WarnMsgDialog.xaml の相互作用ロジック
	/// </summary>
	public partial class WarnMsgDialog : Window
	{
		public WarnMsgDialog(ObservableCollection<ObservableCollection<KeyValuePair<string, DisplayDevice>>> groups)
		{
			this.InitializeComponent();
			this.Title = Properties.Resources.WarnMsg_Title;
			this._message.Text = Properties.Resources.WarnMsg_Message;
			this._ok.Content = Properties.Resources.General_OK;
			this._groups.ItemsSource = groups;
		}

		private void OK_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
