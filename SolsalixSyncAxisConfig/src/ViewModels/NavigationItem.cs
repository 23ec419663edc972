using System;
using System.Linq;
using System.Reflection;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    /// <summary>
    /// One section in the navigation: the section view model is the root's property of the given
    /// type, read again on every access so a replaced section is found.
    /// </summary>
    public class NavigationItem : NotifyPropertyChangedEntity
    {
        private readonly ConfigurationViewModel root;
        private readonly PropertyInfo property;

        public NavigationItem(ConfigurationViewModel root, Type propertyType, string title)
        {
            this.root = root;
            PropertyType = propertyType;
            Title = title;
            property = root.GetType().GetProperties().FirstOrDefault(x => x.PropertyType == propertyType);
        }

        public Type PropertyType { get; private set; }

        public string Title { get; private set; }

        public ObservableEntity Item
        {
            get { return property == null ? null : property.GetValue(root) as ObservableEntity; }
        }

        public void RaiseItemChanged()
        {
            OnNotifyPropertyChanged(() => Item);
        }
    }
}
