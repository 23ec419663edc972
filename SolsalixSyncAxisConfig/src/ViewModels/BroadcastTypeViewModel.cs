/*
 * Exposes a BroadcastType's IP and net mask for editing, storing each edit directly on the model
 * and then checking it against the IPAddress attribute. Property changes raised by the model are
 * re-raised here under the same name, so bindings also see edits made to the model elsewhere.
 */
using System.ComponentModel;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;
 
 

namespace Solsalix.SyncAxisConfig.ViewModels
{
  public class BroadcastTypeViewModel : ObservableEntity
  {
    private readonly BroadcastType model;


    public BroadcastTypeViewModel(BroadcastType model, string objectPath, int hierarchyLevel)
      : base(objectPath, hierarchyLevel)
    {
      this.model = model ?? new BroadcastType();


      this.model.PropertyChanged += OnModelPropertyChanged;
    }

    private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // A null event argument is forwarded as a null property name.
      OnNotifyPropertyChanged(e != null ? e.PropertyName : null);
    }

    public BroadcastType Model
    {
      get { return model; }
    }
    
    [IPAddress]
    public string IP
    {
      get { return model.IP; }
      set
      {
        model.IP = value;
        this.Validate(() => IP);
      }
    }
    
    [IPAddress]
    public string NetMask
    {
      get { return model.NetMask; }
      set
      {
        model.NetMask = value;
        this.Validate(() => NetMask);
      }
    }
  }
}
