/*
 * Wraps an AnalogOutType model for binding, keeping a nullable copy of its value and writing every
 * change through to the model. A null model is replaced by a fresh one, and then the view-side
 * value starts out null.
 */
using System.ComponentModel.DataAnnotations;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;
 

namespace Solsalix.SyncAxisConfig.ViewModels
{
  public class AnalogOutTypeViewModel : ObservableEntity
  {
    private readonly AnalogOutType model;
    private double? value;

    public AnalogOutTypeViewModel(AnalogOutType model, int hierarchyLevel) : base("AnalogOutType", hierarchyLevel)
    {
      this.model = model ?? new AnalogOutType();

      if (model != null)
      {
        this.value = model.Value;
      }
    }

    public AnalogOutType Model
    {
      get { return model; }
    }

    public int MinValue
    {
      get { return 0; }
    }

    public int MaxValue
    {
      get { return 1; }
    }

    public string Unit
    {
      get { return model.Format; }
    }
    
    [Range(0, 1)]
    public double? Value
    {
      get { return this.value; }
      set
      {
        this.value = value;
        // A cleared (null) value is stored in the model as 0, while the getter still returns null.
        this.model.Value = value.GetValueOrDefault();
        if (!Validate(() => Value))
        {
          OnNotifyPropertyChanged(() => Value);
        }
      }
    }
  }
}
