/*
 * Wraps the general section and owns a log child and a simulation child, built over the model's
 * two sections. The children's models are written back into the model, so the model always refers
 * to the objects the children edit. Child property changes are re-raised here under the child's
 * own property name. UpdateModel, Validate, IsValid and GetError each run the base step first and
 * then both children.
 */
using System.ComponentModel;
using System.Text;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    /// <summary>
    /// The general section: log settings and simulation settings. Both are always present,
    /// created with defaults when the model has none.
    /// </summary>
    public class GeneralConfigTypeViewModel : ObservableEntity
    {
        private GeneralConfigType model;
        private LogConfigTypeViewModel logConfig;
        private SimulationConfigTypeViewModel simulationConfig;

        public GeneralConfigTypeViewModel(GeneralConfigType model, string objectPath, int hierarchyLevel)
            : base(objectPath, hierarchyLevel)
        {
            this.model = model ?? new GeneralConfigType().InitNew();
            // The log child is created without a hierarchy level, unlike the simulation child.
            this.logConfig = new LogConfigTypeViewModel(this.model.LogConfig, CreateObjectPath("LogConfig"));
            this.simulationConfig = new SimulationConfigTypeViewModel(this.model.SimulationConfig, CreateObjectPath("SimulationConfig"), hierarchyLevel + 1);
            // This reattaches the children's models, so a section that was null in the model now
            // points at the child's model.
            this.model.LogConfig = this.logConfig.Model;
            this.model.SimulationConfig = this.simulationConfig.Model;

            this.logConfig.PropertyChanged += OnChildChanged;
            this.simulationConfig.PropertyChanged += OnChildChanged;
        }

        private void OnChildChanged(object sender, PropertyChangedEventArgs e)
        {
            // The event keeps the child's property name. A listener therefore sees, for example, a
            // child's field name rather than "LogConfig".
            OnNotifyPropertyChanged(e.PropertyName);
        }

        public GeneralConfigType Model
        {
            get { return model; }
        }

        public LogConfigTypeViewModel LogConfig
        {
            get { return logConfig; }
        }

        public SimulationConfigTypeViewModel SimulationConfig
        {
            get { return simulationConfig; }
        }

        public override void UpdateModel()
        {
            base.UpdateModel();
            logConfig.UpdateModel();
            simulationConfig.UpdateModel();
            // The children update themselves first, and their models are then reattached to this
            // model.
            model.LogConfig = logConfig.Model;
            model.SimulationConfig = simulationConfig.Model;
        }

        public override void Validate()
        {
            base.Validate();
            logConfig.Validate();
            simulationConfig.Validate();
        }

        public override bool IsValid()
        {
            // The check short-circuits: once base is invalid, the children's IsValid is not
            // called.
            return base.IsValid() && logConfig.IsValid() && simulationConfig.IsValid();
        }

        public override string GetError()
        {
            var sb = new StringBuilder();
            sb.Append(MakeErrorString());
            // Each child's error text is labelled with its section name.
            sb.Append(MakeErrorString("LogConfig", logConfig.GetError()));
            sb.Append(MakeErrorString("SimulationConfig", simulationConfig.GetError()));
            return sb.ToString();
        }
    }
}
