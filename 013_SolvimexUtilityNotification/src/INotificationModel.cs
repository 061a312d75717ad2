using System;

using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;


namespace Solvimex.Utility.Notification
{
    /// <summary>
    /// Notificationを実装するインターフェイス
    /// </summary>
    public interface INotificationModel
    {
        /// <summary>
        /// Xmlのソース（XmlDocumentInterface）
        /// </summary>
        XmlDocument XML { get; }

        /// <summary>
        /// このモデルの名前
        /// </summary>
        string Name { get; }

        /// <summary>
        /// このモデルの名前空間
        /// </summary>
        string NameSpace { get;}

        /// <summary>
        /// モデルの初期化メソッド
        /// </summary>
        /// <param name="args"></param>
        /// <returns>初期化できればtrue、できなければfalse</returns>
        bool Initalize(string[] args);

         /// <summary>
        /// あらかじめ作成したイベントを実行させたい場合に利用するメソッド
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void ToastActivate(ToastNotification sender, Object args);

        /// <summary>
        /// あらかじめ作成したDissmizedイベントを実行させたい場合に利用する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void ToastDismissed(ToastNotification sender, ToastDismissedEventArgs args);

        /// <summary>
        /// あらかじめ作成したFaildイベントを実行させたい場合に利用する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void ToastFailed(ToastNotification sender, ToastFailedEventArgs args);

        /// <summary>
        /// 表示カルチャの変更を行います
        /// </summary>
        /// <param name="ci">変更したいカルチャ</param>
        void ChangeCulture(System.Globalization.CultureInfo ci);
    }//endof interface
}//endof namespace
