namespace JalraLix
{
    using System.Windows;

    /// <summary>
    /// メッセージと2つのボタン (OK で true, キャンセルで false) のダイアログ
    /// </summary>
    public partial class MessageBoxWindow : Window
    {
        public MessageBoxWindow(string message, string ok, string cancel)
        {
            InitializeComponent();
            this.TextMessage.Text = message;
            this.ButtonOK.Content = ok;
            this.ButtonCancel.Content = cancel;
            this.Owner = Application.Current.MainWindow;
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
