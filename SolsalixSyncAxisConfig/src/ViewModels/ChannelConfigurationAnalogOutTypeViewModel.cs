/*
 * Adapts a ChannelConfigurationAnalogOutType for editing. The default output is kept locally,
 * rounded, range-checked and mirrored into the model. Shift, radius-factor and velocity-factor
 * editing is handed to the base class through Init. When no model is given, one is created with a
 * zero shift, and the base is told the channel was absent. Reading Model first copies the base
 * class's current shift and factor models back into it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;
using Solsalix.SyncAxisConfig.Views;

namespace Solsalix.SyncAxisConfig.ViewModels
{
  public class ChannelConfigurationAnalogOutTypeViewModel : ChannelConfigurationViewModelBase
  {
    private readonly ChannelConfigurationAnalogOutType model;

    private Double defaultOutput;
    private bool isShown;

    public ChannelConfigurationAnalogOutTypeViewModel(ChannelConfigurationAnalogOutType model,
                                                    ChannelTypeViewModel isActive,
                                                    string title,
                                                    string objectPath,
                                                    int hierarchyLevel)
      : base(isActive, title, objectPath, model != null, hierarchyLevel)
    {
      // Only the shift is pre-filled here; the radius and velocity factors of a new model reach
      // Init with their default values.
      this.model = model ?? new ChannelConfigurationAnalogOutType()
      {
        Shift = new ChannelConfigurationTypeShift()
        {
          Value = 0
        }
      };

      // Without a model the default output stays at 0.0.
      if (model != null)
      {
        this.defaultOutput = this.model.DefaultOutput;
      }
      Init(this.model.Shift, this.model.RadiusFactor, this.model.VelocityFactor);
      IsDefined = true;
    }

    /// <summary>
    /// Non-null replacements from the base class are written into the model; a null argument leaves
    /// that model member unchanged.
    /// </summary>
    protected override void OnPropertyChanged(ChannelConfigurationTypeShift shift, CharacteristicCurveRadiusFactorType radiusFactor, CharacteristicCurveVelocityFactorType velocityFactor)
    {
      if (shift != null)
        model.Shift = shift;
      if (radiusFactor != null)
        model.RadiusFactor = radiusFactor;
      if (velocityFactor != null)
        model.VelocityFactor = velocityFactor;
    }

    public ChannelConfigurationAnalogOutType Model
    {
      get
      {
        model.RadiusFactor = RadiusFactor.Model;
        model.VelocityFactor = VelocityFactor.Model;
        model.Shift = Shift.Model;
        return model;
      }
    }

    public int MinDefaultOutput
    {
      get { return 0; }
    }

    public int MaxDefaultOutput
    {
      get { return 1; }
    }

    public string Format
    {
      get { return model.Format; }
    }
    
    [Range(0, 1)]
    public double DefaultOutput
    {
      get { return this.defaultOutput; }
      set
      {
        // Rounding to 10 decimals trims binary noise, e.g. 0.30000000000000004 is stored as 0.3 in
        // both the field and the model.
        this.defaultOutput = Math.Round(value, 10);
        this.model.DefaultOutput = this.defaultOutput;
        if (!this.Validate(() => DefaultOutput))
        {
          OnNotifyPropertyChanged(() => DefaultOutput);
        }
      }
    }

    public bool IsShown
    {
      get { return this.isShown; }
      set
      {
        this.isShown = value;
        OnNotifyPropertyChanged("IsShown");
      }
    }
  }
}
