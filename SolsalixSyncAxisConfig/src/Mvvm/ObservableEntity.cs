using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace Solsalix.SyncAxisConfig.Mvvm
{
    /// <summary>
    /// Base of every view model: change notification, the object path of the edited element in
    /// the configuration, and the errors found by validation.
    /// Validate() checks the DataAnnotations attributes of all properties, Validate(() =&gt; X)
    /// those of one property. Overrides add their own rules through AddError, before or after
    /// base.Validate(). The errors of a pass stay until they have been read (IsValid,
    /// MakeErrorString); the next pass then starts with no errors.
    /// </summary>
    public class ObservableEntity : NotifyPropertyChangedEntity, INotifyDataErrorInfo
    {
        /// <summary>
        /// Depth in the configuration tree; child view models get one more.
        /// </summary>
        protected int hierarchyLevel;

        private readonly string objectPath;

        // property name and message, in the order found
        private readonly List<KeyValuePair<string, string>> errors = new List<KeyValuePair<string, string>>();
        private bool errorsRead;

        #region constructors

        public ObservableEntity()
            : this(null, 0)
        {
        }

        public ObservableEntity(int hierarchyLevel)
            : this(null, hierarchyLevel)
        {
        }

        public ObservableEntity(string objectPath, int hierarchyLevel)
        {
            this.objectPath = objectPath;
            this.hierarchyLevel = hierarchyLevel;
        }

        #endregion constructors

        /// <summary>
        /// Path of a child element, e.g. "Configuration/GeneralConfig" and "Version" give
        /// "Configuration/GeneralConfig/Version".
        /// </summary>
        protected string CreateObjectPath(string childName)
        {
            return String.IsNullOrEmpty(objectPath) ? childName : objectPath + "/" + childName;
        }

        protected void ValueChanged(string propertyName)
        {
            OnNotifyPropertyChanged(propertyName);
        }

        #region validation

        /// <summary>
        /// Checks every property that carries validation attributes.
        /// </summary>
        public virtual void Validate()
        {
            BeginPass();
            foreach (PropertyInfo property in GetType().GetProperties())
            {
                if (property.IsDefined(typeof(ValidationAttribute), true))
                {
                    ValidateProperty(property);
                }
            }
        }

        /// <summary>
        /// Checks the attributes of one property again and replaces its errors; true when valid.
        /// A valid value raises the property's change notice; the callers raise it otherwise.
        /// </summary>
        protected bool Validate<T>(Expression<Func<T>> property)
        {
            var member = (PropertyInfo)((MemberExpression)property.Body).Member;
            if (errors.RemoveAll(x => x.Key == member.Name) > 0)
            {
                RaiseErrorsChanged(member.Name);
            }
            bool valid = ValidateProperty(member);
            if (valid)
            {
                OnNotifyPropertyChanged(member.Name);
            }
            return valid;
        }

        private bool ValidateProperty(PropertyInfo property)
        {
            var results = new List<ValidationResult>();
            var context = new ValidationContext(this) { MemberName = property.Name };
            bool valid = Validator.TryValidateValue(property.GetValue(this), context, results, property.GetCustomAttributes<ValidationAttribute>(true));
            foreach (ValidationResult result in results)
            {
                Add(property.Name, result.ErrorMessage);
            }
            return valid;
        }

        protected void AddError(string propertyName, string message)
        {
            BeginPass();
            Add(propertyName, message);
        }

        private void Add(string propertyName, string message)
        {
            var error = new KeyValuePair<string, string>(propertyName, message);
            // Validate runs again and again, so an error already recorded is not repeated.
            if (!errors.Contains(error))
            {
                errors.Add(error);
                RaiseErrorsChanged(propertyName);
            }
        }

        /// <summary>
        /// Errors that have been read belong to an earlier pass and are dropped.
        /// </summary>
        private void BeginPass()
        {
            if (errorsRead)
            {
                errorsRead = false;
                var names = errors.Select(x => x.Key).Distinct().ToList();
                errors.Clear();
                foreach (string name in names)
                {
                    RaiseErrorsChanged(name);
                }
            }
        }

        public virtual bool IsValid()
        {
            errorsRead = true;
            return errors.Count == 0;
        }

        public virtual string GetError()
        {
            return MakeErrorString();
        }

        /// <summary>
        /// Own errors, one "Property: message" line each, indented by the hierarchy level.
        /// </summary>
        protected string MakeErrorString()
        {
            errorsRead = true;
            var sb = new StringBuilder();
            foreach (var error in errors)
            {
                sb.Append(' ', 2 * hierarchyLevel).Append(error.Key).Append(": ").AppendLine(error.Value);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The errors of a child under a "Child:" line; empty when the child has none.
        /// </summary>
        protected string MakeErrorString(string childName, string childErrors)
        {
            if (String.IsNullOrEmpty(childErrors))
                return "";
            return new string(' ', 2 * hierarchyLevel) + childName + ":" + Environment.NewLine + childErrors;
        }

        #endregion validation

        #region INotifyDataErrorInfo

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors
        {
            get { return errors.Count > 0; }
        }

        public IEnumerable GetErrors(string propertyName)
        {
            return errors.Where(x => String.IsNullOrEmpty(propertyName) || x.Key == propertyName).Select(x => x.Value).ToList();
        }

        private void RaiseErrorsChanged(string propertyName)
        {
            if (ErrorsChanged != null)
            {
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyDataErrorInfo

        #region model access

        /// <summary>
        /// Writes pending values into the model; the base has none.
        /// </summary>
        public virtual void UpdateModel()
        {
        }

        /// <summary>
        /// The value of the view model's Model property, or null when it has none.
        /// </summary>
        public object GetModel()
        {
            PropertyInfo property = GetType().GetProperty("Model");
            return property == null ? null : property.GetValue(this);
        }

        #endregion model access
    }
}
