/*
 * Base of the view models: raises PropertyChanged for any number of property names at once and
 * keeps one validation message per property, which WPF reads through IDataErrorInfo (the indexer
 * by name, Error for all of them one per line). SetError replaces an earlier message of the same
 * property; ClearError drops it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace Solvimex.Utility.Misc
{
    /// <summary>
    /// ViewModel の基底クラス
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDataErrorInfo
    {
        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 指定したプロパティの変更を通知する
        /// </summary>
        protected void OnPropertyChanged(params string[] names)
        {
            var handler = PropertyChanged;
            if (handler == null)
            {
                return;
            }
            foreach (var name in names)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// プロパティにエラーメッセージを設定する
        /// </summary>
        protected void SetError(string propertyName, string message)
        {
            _errors[propertyName] = message;
        }

        /// <summary>
        /// プロパティのエラーを解除する
        /// </summary>
        protected void ClearError(string propertyName)
        {
            _errors.Remove(propertyName);
        }

        #region IDataErrorInfo

        public string Error
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var message in _errors.Values)
                {
                    sb.AppendLine(message);
                }
                return sb.ToString();
            }
        }

        public string this[string propertyName]
        {
            get
            {
                string message;
                // 未設定なら null (WPF はエラーなしとみなす)
                _errors.TryGetValue(propertyName, out message);
                return message;
            }
        }

        #endregion
    }
}
