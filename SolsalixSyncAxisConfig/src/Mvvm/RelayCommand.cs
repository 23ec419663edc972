using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;


namespace Solsalix.SyncAxisConfig.Mvvm
{
    /// <summary>
    /// A command whose sole purpose is to relay its functionality to other
    /// objects by invoking delegates. The default return value for the 
    /// CanExecute method is 'true'.
    /// </summary>
    public class RelayCommand : ICommand, INotifyPropertyChanged
    {
        #region events

        /// <summary>
        /// CanExecute has changed.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Forwarding to CommandManager.RequerySuggested means handlers fire on WPF's global
            // requery after focus or input changes, not only for this command. CommandManager
            // holds these handlers weakly, so a subscriber must keep its own reference to the
            // delegate.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// PropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion


        #region private fields

        /// <summary>
        /// Item to accommodate Rich-Text sting.
        /// The idea is having translatable strings instead
        /// of English constants.
        /// </summary>
        string _caption;

        /// <summary>
        /// Visibility control.
        /// </summary>
        Visibility _visibility;

        /// <summary>
        /// Tooltip
        /// </summary>
        string _tooltip;

        /// <summary>
        /// Determines whether this instance is pressed.
        /// </summary>
        bool _isPressed;

        /// <summary>
        /// Both are set by the public constructors, where _canExecute may be null. Only the
        /// protected parameterless constructor leaves _execute null, which Execute guards against.
        /// </summary>
        readonly Action<object> _execute;
        readonly Predicate<object> _canExecute;

        #endregion


        #region methods

        /// <summary>
        /// Gets the caption.
        /// </summary>
        /// <returns>Caption.</returns>
        /// <param name="parameter">CommandParameter.</param> 
        public virtual string GetCaption(object parameter)
        {
            // The base ignores the parameter; overrides can vary the caption per CommandParameter.
            return Caption;
        }

        #endregion


        #region public properties

        public KeyGesture InputGesture { get; set; }

        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
        /// <value>The caption.</value>
        public virtual string Caption
        {
            get { return _caption; }
            set
            {
                // Setters in this class raise PropertyChanged only on a real change; strings
                // compare by value.
                if (value != _caption)
                {
                    _caption = value;
                    OnNotifyPropertyChanged(() => Caption);
                    // Tooltip is announced as well, so Tooltip bindings re-read it even though
                    // _tooltip itself is unchanged.
                    OnNotifyPropertyChanged(() => Tooltip);
                }
            }
        }

        /// <summary>
        /// Gets or sets the visibility.
        /// </summary>
        /// <value>The visibility.</value>
        public virtual Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                if (value != _visibility)
                {
                    _visibility = value;
                    OnNotifyPropertyChanged(() => Visibility);
                }
            }
        }

        /// <summary>
        /// Gets or sets the tooltip.
        /// </summary>
        /// <value>The tooltip.</value>
        public virtual string Tooltip
        {
            get { return _tooltip; }
            set
            {
                if (value != _tooltip)
                {
                    _tooltip = value;
                    OnNotifyPropertyChanged(() => Tooltip);
                }
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether the caption should be hidden or not.
        /// </summary>
        public bool HideCaption
        {
            get;
            set;
        }

        /// <summary>
        /// Property for the visual.
        /// Observable Property.
        /// For e.g. you have two buttons Undo and Redo and 
        /// both will get executed upon pressing the same key combo
        /// Ctrl-Z.
        /// Besides active you can also possess an IsEnabled property
        /// to determine the status which you can then consult through
        /// CanExecute on the first time to set the active state.
        /// </summary>
        /// <value><c>true</c> if this instance is pressed; otherwise, <c>false</c>.</value>
        public virtual bool IsPressed
        {
            get
            {
                return _isPressed;
            }
            // Only derived commands can change the pressed state.
            protected set
            {
                if (value != _isPressed)
                {
                    _isPressed = value;
                    OnNotifyPropertyChanged(() => IsPressed);
                }
            }
        }

        public virtual bool IsAutorized
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// For instance you want to write a DSL IDE that may supports a
        /// VSCommandTable as a plugin. So you can register the command
        /// to the VS main menu, or a context menu.
        /// For example if you are leveraging a code snippet builder in the
        /// VS editor.
        /// Could be replaced by Type as well as string GUID.
        /// </summary>
        /// <value>The command identifier.</value>
        public string CommandId { get; set; }
        #endregion


        #region c'tor

        /// <summary>
        /// Hide the default c'tor
        /// </summary>
        protected RelayCommand() { }

        #region overloads
        /// <summary>
        /// C'tor with only execute specified.
        /// </summary>
        /// <param name="execute">Execute.</param>
        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {

        }


        /// <summary>
        /// C'tor creates a new command.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The execution status logic.</param>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
            : this()
        {
            // canExecute may be null, which makes the command always executable.
            if (execute == null) throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// C'tor creates a new command.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The execution status logic.</param>
        /// <param name="imageFileName">Name of the file that contains
        /// the icon that you want to be associated to the command.</param>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute, string imageFileName)
            : this(execute, canExecute, imageFileName, Guid.NewGuid().ToString())
        {
        }



        /// <summary>
        /// C'tor creates a new command.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="commandId">The command operation id</param>
        /// <param name="canExecute">The execution status logic.</param>
        /// <param name="imageFileName">Name of the file that contains
        /// the icon that you want to be associated to the command.</param>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute, string imageFileName, string commandId)
            : this()
        {
            // This overload stores the given CommandId. The three-argument overload passes a new
            // GUID string, and the shorter overloads leave CommandId null.
            if (execute == null) throw new ArgumentNullException("execute");

            CommandId = commandId;

            _execute = execute;
            _canExecute = canExecute;
        }
        #endregion

        #endregion


        #region overrides

        public override string ToString()
        {
            // Caption takes precedence over CommandId, e.g. "RelayCommand - Save".
            string result = GetType().Name;
            if (Caption != null)
            {
                result += " - " + Caption;
            }
            else if (CommandId != null)
            {
                result += " - CommandId: " + CommandId;
            }
            else
            {
                // base.ToString() gives the namespace-qualified type name, unlike GetType().Name
                // in the other branches.
                result = base.ToString();
            }
            return result;
        }
        #endregion


        #region utility

        /// <summary>
        /// Returns null when the lambda body is not a member access.
        /// </summary>
        protected string GetPropertyName<T>(Expression<Func<T>> property)
        {
            return TypeInformation.GetPropertyName<T>(property);
        }

        /// <summary>
        /// With Conditional("DEBUG"), calls and their argument evaluation are removed from
        /// non-DEBUG builds.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            if (propertyName != null && TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                Debug.Fail("Invalid property name: " + propertyName);

                throw new ArgumentException(propertyName);
            }
        }

        protected void OnNotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// A lambda that is not of the form () =&gt; Property yields no name, and then nothing is
        /// raised.
        /// </summary>
        protected void OnNotifyPropertyChanged<T>(Expression<Func<T>> property)
        {
            // Get the Name of the property by evaluating the lambda expression
            var propertyName = GetPropertyName(property);
            if (propertyName != null)
            {
                OnNotifyPropertyChanged(propertyName);
            }
        }
        #endregion


        #region ICommand implementation

        /// <summary>
        /// Determines whether this instance can execute the specified parameter.
        /// This can be overriden to control the logic.
        /// </summary>
        /// <returns><c>true</c> if this instance can execute the specified parameter; otherwise, <c>false</c>.</returns>
        /// <param name="parameter">Parameter.</param>
        [DebuggerStepThrough]
        public virtual bool CanExecute(object parameter)
        {
            // A null predicate means always executable.
            return _canExecute == null || _canExecute(parameter);
        }


        /// <summary>
        /// Raises the can execute changed.ovverride this method to customize the call.
        /// </summary>
        public virtual void RaiseCanExecuteChanged()
        {
            // This re-queries every command registered with CommandManager, not just this one, and
            // the requery is posted to the dispatcher rather than run inline.
            CommandManager.InvalidateRequerySuggested();
        }


        /// <summary>
        /// Executes the specified parameter.ovverride this method to customize the call.
        /// </summary>
        /// <param name="parameter">Parameter.</param>
        public virtual void Execute(object parameter)
        {
            // CanExecute is checked again, so a direct Execute call while disabled silently does
            // nothing.
            if (_execute != null && CanExecute(parameter))
            {
                _execute(parameter);
            }
        }
        #endregion
    }
}
