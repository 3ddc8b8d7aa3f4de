using Civil3DIL.Core.Commands;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Input;

namespace Civil3DIL.Core.BaseVM
{
    /// <summary>
    /// Base for WPF bindings: raises property-change events and supplies a close command.
    /// </summary>
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        #region Events
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="propName">The name of the property that changed.</param>
        protected virtual void OnPropertyChanged(string propName)
        {
            // The handler is copied first so that an unsubscription on another thread cannot null
            // it between the check and the call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propName));
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Checks if a property already matches a desired value.
        /// Sets the property and notifies listeners only when necessary.
        /// </summary>
        /// <typeparam name="T">Type of the property.</typeparam>
        /// <param name="field">
        /// Reference to a property with both getter and setter.
        /// </param>
        /// <param name="value">Desired value for the property.</param>
        /// <param name="propName">Property name of the property.</param>
        /// <returns>
        /// True if the value was changed, false if the existing value matched the
        /// desired value.
        /// </returns>
        protected bool SetProperty<T>(ref T field, T value, string propName)
        {
            // Equal values raise no event, which prevents loops with two-way bindings.
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                OnPropertyChanged(propName);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks if a property already matches a desired value.
        /// Sets the property and then notifies listeners only when necessary.
        /// </summary>
        /// <typeparam name="T">Type of the property.</typeparam>
        /// <param name="field">Reference to a property with both getter and setter.</param>
        /// <param name="value">Desired value for the property.</param>
        /// <param name="expr">Expression tree containing the property name.</param>
        /// <returns>
        /// True if the value was changed, false if the existing value matched the
        /// desired value.
        /// </returns>
        protected bool SetProperty<T>(ref T field, T value, Expression<Func<T>> expr)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                var lambda = (LambdaExpression)expr;
                // A property of value type is boxed in a Convert node, so for an expression like
                // () => Count the name is read from the operand.
                var memberExpression = lambda.Body is UnaryExpression
                    ? (MemberExpression)((UnaryExpression)lambda.Body).Operand
                    : (MemberExpression)lambda.Body;
                OnPropertyChanged(memberExpression.Member.Name);
                return true;
            }

            return false;
        }
        #endregion

        #region ICommands
        private RelayCommand _closeCommand;
        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    // Created on first use and reused, so bindings always see the same command
                    // instance.
                    _closeCommand = new RelayCommand(param => OnRequestClose());
                }
                return _closeCommand;
            }
        }

        public event EventHandler RequestClose;

        /// <summary>
        /// Raises RequestClose so that the view which owns the window can close it.
        /// </summary>
        private void OnRequestClose()
        {
            EventHandler handler = this.RequestClose;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
