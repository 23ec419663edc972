using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Solsalix.SyncAxisConfig.Model.Entities
{
    /// <summary>
    /// Common base of the configuration entities: a property setter raises PropertyChanged under
    /// the property's own name when the value actually changes. Being abstract, the serializer's
    /// model type list skips it.
    /// </summary>
    public abstract class EntityBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
