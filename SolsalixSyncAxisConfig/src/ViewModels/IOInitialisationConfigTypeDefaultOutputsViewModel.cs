/*
 * Edits the optional default outputs: two analog outputs and a laser pin output. Each output is
 * present exactly when the matching model member is non-null. The Has flags read that presence
 * from the model, and setting a flag either attaches the child view model's model or clears the
 * member. Child value changes drive the flags, so typing a value switches an output on and
 * clearing it switches the output off. UpdateModel, IsValid and GetError look only at outputs that
 * are present, and model changes are re-raised as this object's own notifications.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using System.Text;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class IOInitialisationConfigTypeDefaultOutputsViewModel : ObservableEntity
    {

        IOInitialisationConfigTypeDefaultOutputs model;
        AnalogOutTypeViewModel anlogOut1;
        AnalogOutTypeViewModel anlogOut2;
        LaserPinOutTypeViewModel laserPinOut;

        public IOInitialisationConfigTypeDefaultOutputsViewModel(Model.Entities.IOInitialisationConfigTypeDefaultOutputs model, string objectPath, int hierarchyLevel)
            : base(objectPath, hierarchyLevel)
        {
            this.model = model ?? new IOInitialisationConfigTypeDefaultOutputs();

            // Child view models are built here only for members the model already has; the lazy
            // getters below build the rest.
            if (this.model.AnalogOut1 != null)
                anlogOut1 = new AnalogOutTypeViewModel(this.model.AnalogOut1, hierarchyLevel + 1);
            if (this.model.AnalogOut2 != null)
                anlogOut2 = new AnalogOutTypeViewModel(this.model.AnalogOut2, hierarchyLevel + 1);
            if (this.model.LaserPinOut != null)
                laserPinOut = new LaserPinOutTypeViewModel(this.model.LaserPinOut, hierarchyLevel + 1);

            // Forwards every model property change under the same name, so bindings to this view
            // model refresh too.
            this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);

            // Subscribing through the getters creates all three child view models, so every output
            // has one even when the model lacks it.
            AnalogOut1.PropertyChanged += AnalogOut1_PropertyChanged;
            AnalogOut2.PropertyChanged += AnalogOut2_PropertyChanged;
            LaserPinOut.PropertyChanged += LaserPinOut_PropertyChanged;
        }

        void LaserPinOut_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The flag follows the text, so an empty or blank value sets HasLaserPinOut to false
            // and nulls model.LaserPinOut, while any other text attaches the child's model.
            var vm = sender as LaserPinOutTypeViewModel;
            if (vm != null)
                HasLaserPinOut = !string.IsNullOrWhiteSpace(vm.Value);
        }

        void AnalogOut2_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var vm = sender as AnalogOutTypeViewModel;
            // Presence follows the nullable Value: a number attaches the output and null detaches
            // it.
            if (vm != null)
                HasAnalogOut2 = vm.Value.HasValue;
        }

        void AnalogOut1_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var vm = sender as AnalogOutTypeViewModel;
            if (vm != null)
                HasAnalogOut1 = vm.Value.HasValue;
        }

        public override void UpdateModel()
        {
            base.UpdateModel();

            // Only outputs that are present are refreshed and reassigned; absent ones stay null as
            // their flag setter left them.
            if (HasAnalogOut1)
            {
                anlogOut1.UpdateModel();
                model.AnalogOut1 = anlogOut1.Model;
            }
            if (HasAnalogOut2)
            {
                anlogOut2.UpdateModel();
                model.AnalogOut2 = anlogOut2.Model;
            }
            if (HasLaserPinOut)
            {
                laserPinOut.UpdateModel();
                model.LaserPinOut = laserPinOut.Model;
            }
        }

        public override bool IsValid()
        {
            // An absent output never makes the whole invalid, because its check is skipped.
            return base.IsValid()
                && (!HasAnalogOut1 || anlogOut1.IsValid())
                && (!HasAnalogOut2 || anlogOut2.IsValid())
                && (!HasLaserPinOut || laserPinOut.IsValid());
        }

        public override string GetError()
        {
            var sb = new StringBuilder();
            sb.Append(MakeErrorString());
            if (HasAnalogOut1)
                sb.Append(MakeErrorString("AnalogOut1", anlogOut1.GetError()));
            if (HasAnalogOut2)
                sb.Append(MakeErrorString("AnalogOut2", anlogOut2.GetError()));
            if (HasLaserPinOut)
                sb.Append(MakeErrorString("LaserPinOut", laserPinOut.GetError()));
            return sb.ToString();
        }

        public Model.Entities.IOInitialisationConfigTypeDefaultOutputs Model
        {
            get { return model; }
        }

        public bool HasAnalogOut1
        {
            get { return model.AnalogOut1 != null; }
            set
            {
                // The guard skips writes and notifications when the flag already matches, so a
                // child event repeating the same state is a no-op.
                if (value != HasAnalogOut1)
                {
                    // Switching on reuses the child view model's model, so later edits in the
                    // child reach the stored output.
                    if (value)
                        model.AnalogOut1 = AnalogOut1.Model;
                    else
                        model.AnalogOut1 = null;
                    OnNotifyPropertyChanged("HasAnalogOut1");
                    OnNotifyPropertyChanged("AnalogOut1");
                }
            }
        }

        public AnalogOutTypeViewModel AnalogOut1
        {
            get
            {
                if (anlogOut1 == null)
                    anlogOut1 = new AnalogOutTypeViewModel(model.AnalogOut1, hierarchyLevel + 1);
                return anlogOut1;
            }
        }

        public bool HasAnalogOut2
        {
            get { return model.AnalogOut2 != null; }
            set
            {
                if (value != HasAnalogOut2)
                {
                    if (value)
                        model.AnalogOut2 = AnalogOut2.Model;
                    else
                        model.AnalogOut2 = null;
                    OnNotifyPropertyChanged("HasAnalogOut2");
                    OnNotifyPropertyChanged("AnalogOut2");
                }
            }
        }

        public AnalogOutTypeViewModel AnalogOut2
        {
            get
            {
                if (anlogOut2 == null)
                    anlogOut2 = new AnalogOutTypeViewModel(model.AnalogOut2, hierarchyLevel + 1);
                return anlogOut2;
            }
        }

        public bool HasLaserPinOut
        {
            get { return model.LaserPinOut != null; }
            set
            {
                if (value != HasLaserPinOut)
                {
                    if (value)
                        model.LaserPinOut = LaserPinOut.Model;
                    else
                        model.LaserPinOut = null;
                    OnNotifyPropertyChanged("HasLaserPinOut");
                    OnNotifyPropertyChanged("LaserPinOut");
                }
            }
        }

        public LaserPinOutTypeViewModel LaserPinOut
        {
            get
            {
                // Unlike the analog getters, a missing laser pin is replaced with a fresh
                // LaserPinOutType before wrapping.
                if (laserPinOut == null)
                    laserPinOut = new LaserPinOutTypeViewModel(model.LaserPinOut ?? new LaserPinOutType(), hierarchyLevel + 1);
                return laserPinOut;
            }
        }

    }
}
