/*
 * ICommand implementations that call a pair of methods, DoX and canX, handed to the constructor.
 * The host calls the parameterless CanExecute() and Execute() directly; WPF reaches the same
 * methods through ICommand. CanExecuteChanged follows CommandManager.RequerySuggested, so WPF asks
 * CanExecute again whenever it re-queries its commands. The generic form passes the
 * CommandParameter on as T; a parameter that is not a T (WPF's first query before the binding is
 * resolved gives null) is read as default(T).
 */
using System;
using System.Windows.Input;

namespace Solvimex.Utility.Misc
{
    /// <summary>
    /// 引数なしのデリゲートコマンド
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// コマンドが実行可能かどうか
        /// </summary>
        public bool CanExecute()
        {
            return _canExecute();
        }

        /// <summary>
        /// コマンドを実行する
        /// </summary>
        public void Execute()
        {
            _execute();
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute();
        }

        void ICommand.Execute(object parameter)
        {
            Execute();
        }
    }

    /// <summary>
    /// 引数付きのデリゲートコマンド
    /// </summary>
    /// <typeparam name="T">CommandParameter の型</typeparam>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        bool ICommand.CanExecute(object parameter)
        {
            return _canExecute(parameter is T ? (T)parameter : default(T));
        }

        void ICommand.Execute(object parameter)
        {
            _execute(parameter is T ? (T)parameter : default(T));
        }
    }
}
