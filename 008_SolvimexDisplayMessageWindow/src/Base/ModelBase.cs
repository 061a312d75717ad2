/*
 * Keeps a per-object map of validation messages keyed by property name and exposes it through
 * IDataErrorInfo, so WPF bindings read each message by name and read all of them joined in Error.
 * Derived models record or drop messages with SetError and ClearError. They raise PropertyChanged
 * through OnPropertyChanged, passing names either as strings or as property lambdas whose member
 * names are taken from the expression.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace Solvimex.Display.MessageWindow.Base
{
	/// <summary>
	/// Base class for models with validation errors and property change notification
	/// </summary>
	public abstract class ModelBase : INotifyPropertyChanged, IDataErrorInfo
	{
		// propertychanged event handler
		private PropertyChangedEventHandler _propertyChanged;

		/// <summary>
		/// <para>Native Implementation</para>
		/// <para>Model Validation class by ErrorPropertyName and Message.</para>
		/// </summary>
		private Dictionary<string, string> _errors = new Dictionary<string, string>();

		// --------- IDataErrorInfo Implementation ---------

		/// <summary>
		/// constructor
		/// </summary>
		protected ModelBase()
		{
		}

		/// <summary>
		/// with setting error
		/// </summary>
		/// <param name="propertyName"></param>
		/// <param name="error"></param>
		protected void SetError(string propertyName, string error)
		{
			// The indexer overwrites, so a property holds at most one message, and setting it
			// again replaces the earlier one.
			_errors[ propertyName ] = error;
		}

		/// <summary>
		/// Clear error from specific PropertyName
		/// </summary>
		/// <param name="propertyName"></param>
		protected void ClearError(string propertyName)
		{
			if ( !_errors.ContainsKey(propertyName) )
			{
				return;
			}
			_errors.Remove(propertyName);
		}

		/// <summary>
		/// Gets specific Error propertyname that set error meesage.
		/// </summary>
		/// <param name="propertyName">error message</param>
		/// <returns></returns>
		protected string GetError(string propertyName)
		{
			string message = null;
			// TryGetValue leaves message null when no error is recorded, so the indexer returns
			// null for a valid property, which WPF reads as no error.
			_errors.TryGetValue( propertyName, out message );
			return message;
		}

		protected string[] GetErrorPropertyNames()
		{
			return _errors.Keys.ToArray();
		}

		/// <summary>
		/// If this instance has error
		/// </summary>
		/// <returns></returns>
		public bool HasError()
		{
			return _errors.Count != 0;
		}

		/// <summary>
		/// When this method is performed, 
		/// all the inputted values are checked.
		/// </summary>
		public virtual void ValidateAll()
		{
		}

		/// <summary>
		/// all of errors comptibile (except name-value like construction)
		/// </summary>
		public string Error
		{
			get
			{
				var sb = new StringBuilder();
				// Produces one line per recorded error in dictionary enumeration order; with no
				// errors the result is an empty string.
				foreach (var error in this.GetErrorPropertyNames() )
				{
					sb.AppendLine( this[error] );
				}
				return sb.ToString();
			}
		}

		/// <summary>
		/// Gets specific error message by propertyname.
		/// </summary>
		/// <param name="propertyName">controlname that set error.</param>
		/// <returns>error message</returns>
		public string this[string propertyName]
		{
			get
			{
				return GetError( propertyName );
			}
		}

		// --------- INotifyPropertyChanged Implementation ---------

		/// <summary>
		/// propertychange implemenation
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				PropertyChangedEventHandler orig, comp;
				// Lock-free subscribe: build a new combined delegate from the current one and
				// publish it only if no other thread has replaced the field meanwhile; otherwise
				// retry with the value CompareExchange returned.
				var o = this._propertyChanged;
				do
				{
					orig = o;
					comp = (PropertyChangedEventHandler)Delegate.Combine( orig, value );
					o = System.Threading.Interlocked.CompareExchange( ref this._propertyChanged, comp, orig );
				} while ( o != orig );
			}
			remove
			{
				PropertyChangedEventHandler orig, comp;
				var o = this._propertyChanged;
				do
				{
					orig = o;
					comp = (PropertyChangedEventHandler)Delegate.Remove( orig, value );
					o = System.Threading.Interlocked.CompareExchange( ref this._propertyChanged, comp, orig );
				} while ( o != orig );
			}
		}

		/// <summary>
		/// PropertyChanged eventargs
		/// </summary>
		/// <param name="names">property names</param>
		protected virtual void OnPropertyChanged( params string[] names )
		{
			// Reading the field once means handlers added or removed while raising don't affect
			// this round, and the null check can't race with an unsubscribe.
			var handler = this._propertyChanged;
			if ( handler != null )
			{
				foreach ( var name in names )
				{
					handler( this, new PropertyChangedEventArgs( name ) );
				}
			}
		}

		/// <summary>
		/// CHECK propertyname
		/// </summary>
		/// <param name="names"></param>
		[System.Diagnostics.Conditional( "DEBUG" )]
		private void CheckPropertyName( params string[] names )
		{
			// Compiled only in DEBUG builds; throws ArgumentException for a name that matches no
			// public property of the runtime type.
			var properties = this.GetType().GetProperties();
			foreach ( var name in names )
			{
				var property = properties.Where( p => p.Name == name ).SingleOrDefault();
				if ( property == null )
				{
					throw new ArgumentException( name );
				}
			}
		}

		/// <summary>
		/// パラメータ有りが基本
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="propertyExpression"></param>
		protected void OnPropertyChanged<T>( params Expression<Func<T>>[] propertyExpression )
		{
			// Each lambda must have a member access body, for example () => Name, which yields
			// "Name"; any other body fails the cast with InvalidCastException. All lambdas passed
			// in one call share the type T.
			this.OnPropertyChanged(
				propertyExpression.Select( ex => ( (MemberExpression)ex.Body ).Member.Name ).ToArray() );
		}
	}
}
