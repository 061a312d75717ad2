/*
 * Shows a toast notification built from a model's XML and passes its activated, dismissed and
 * failed callbacks back to that model, then raises Unloaded. ShowNotification creates the toast,
 * attaches the three private handlers and shows it through a notifier for the stored app id. Each
 * handler runs the model callback and Unloaded on the thread that owns this object's dispatcher,
 * calling in directly when already there and marshalling otherwise. The model and app id are set
 * only by the constructor and are shared by every handler.
 */
using System;
using System.Threading;
using System.Windows;
using Windows.UI.Notifications;

namespace Solvimex.Utility.Notification
{
    /// <summary>
    /// ToastNotificationクラスのためのハンドラを持ったクラスです
    /// </summary>
    public class ToastNotificationProc : DependencyObject
    {
        string _appid = string.Empty;
        private INotificationModel _model;
        /// <summary>
        /// このモデルを使用し終了した場合に実行する関数が設定可能です
        /// </summary>
        public event EventHandler Unloaded
        {
            add { _endEvent += value; }
            remove { _endEvent -= value; }
        }
        /// <summary>
        /// Starting with an empty handler keeps the delegate non-null, so handlers can raise it
        /// without a null check even when nobody has subscribed or all subscribers were removed.
        /// </summary>
        private event EventHandler _endEvent = (o, e) => { };

        /// <summary>
        /// ハンドラクラスのインスタンスを初期化します
        /// </summary>
        /// <param name="appid">起動するアプリのアプリID</param>
        /// <param name="model">使用するINotificationModelインターフェイスを実装したクラスのインスタンス</param>
        public ToastNotificationProc(string appid, INotificationModel model)
        {
            _model = model;
            _appid = appid;
        }





        /// <summary>
        /// 通知を行います
        /// </summary>
        public void ShowNotification()
        {
            // With no model nothing is shown and no handler is attached, so the handlers below
            // never run with a null model.
            if (_model == null)
            {
                return;
            }

            //ソース生成
            ToastNotification toast = new ToastNotification(_model.XML);

            //イベントハンドラの登録
            toast.Activated += toast_Activated;
            // Handlers are attached before Show so that callbacks raised once the toast is
            // displayed reach this object.
            toast.Dismissed += toast_Dismissed;
            toast.Failed += toast_Failed;

            //表示させる
            ToastNotifier notifier = ToastNotificationManager.CreateToastNotifier(_appid);
            // The toast appears under the app id given to the constructor.
            notifier.Show(toast);
        }
    

        /// <summary>
        /// 失敗時に呼び出される
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void toast_Failed(ToastNotification sender, ToastFailedEventArgs args)
        {
            // The dispatcher belongs to the thread that created this object, and toast callbacks
            // can arrive on other threads, so the handler only calls in directly when it is
            // already on that thread.
            if (this.Dispatcher.Thread.Equals(Thread.CurrentThread) == true)
            {
                _model.ToastFailed(sender, args);
                _endEvent(this, new EventArgs());
            }
            else
            {
                // Dispatcher.Invoke is synchronous, so the toast callback thread waits until the
                // model and Unloaded handlers have finished.
                var disp = (System.Action)
                    (() =>
                    {
                        _model.ToastFailed(sender, args);
                        _endEvent(this, new EventArgs());
                        return;
                    });

                // Invoke(Delegate, params object[]) の形で呼ぶ（Mono の WindowsBase には Invoke(Action) がない）
                this.Dispatcher.Invoke((Delegate)disp);
            }
        }








        /// <summary>
        /// つうちが却下された際に呼び出される
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void toast_Dismissed(ToastNotification sender, ToastDismissedEventArgs args)
        {
            // Same thread check as the failed handler, and the model's dismissed handler runs
            // before Unloaded.
            if (this.Dispatcher.Thread.Equals(Thread.CurrentThread) == true)
            {
                _model.ToastDismissed(sender, args);
                _endEvent(this, new EventArgs());
            }
            else
            {
                var disp = (System.Action)
                    (() =>
                    {
                        _model.ToastDismissed(sender, args);
                        _endEvent(this, new EventArgs());
                        return;
                    });

                this.Dispatcher.Invoke((Delegate)disp);
            }

        }






        /// <summary>
        /// 通知が実行された場合に呼び出されるメソッド
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void toast_Activated(ToastNotification sender, object args)
        {
            // Same pattern as the other handlers; the raw activation args are passed to the model
            // unchanged.
            if (this.Dispatcher.Thread.Equals(Thread.CurrentThread) == true)
            {
                _model.ToastActivate(sender, args);
                _endEvent(this, new EventArgs());
            }
            else
            {
                var disp = (System.Action)
                    (() =>
                    {
                        _model.ToastActivate(sender, args);
                        _endEvent(this, new EventArgs());
                        return;
                    });

                this.Dispatcher.Invoke((Delegate)disp);
            }
        }


    }//endof class
}//endof namespace
