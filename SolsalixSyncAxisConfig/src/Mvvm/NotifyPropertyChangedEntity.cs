using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Solsalix.SyncAxisConfig.Mvvm
{
    /// <summary>
    /// Base for objects that announce property changes. A null property name means that every
    /// property may have changed.
    /// </summary>
    public class NotifyPropertyChangedEntity : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Without an argument the name of the calling property is raised.
        /// </summary>
        protected void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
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
            var propertyName = TypeInformation.GetPropertyName(property);
            if (propertyName != null)
            {
                OnNotifyPropertyChanged(propertyName);
            }
        }
    }
}
