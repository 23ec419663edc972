/*
 * Represents one entry of an RTC command sequence as a command kind (ItemsChoiceType) paired with
 * a value view model that matches that kind. An entry is either empty, with no kind and no value,
 * or built with a prepared value. Assigning CommandType creates a fresh default value for the new
 * kind or clears both. The entry keeps a link to its sequence so RemoveCommand can ask the
 * sequence to drop it, and CleanUp cuts that link. Error text and validity include the value's own
 * results when one exists.
 */
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;
using System;
using System.Text;
using System.Windows.Input;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    /// <summary>
    /// Represents a RTC-Command
    /// </summary>
    public class RtcCommandType : ObservableEntity
    {
        private RtcCommandSeqTypeViewModel parent;
        private ICommand removeCommand;
        private ItemsChoiceType? commandType;
        private ObservableEntity commandValue;

        /// <summary>
        /// Creates an empty entry with no kind and no value, so CanDelete is false until a kind is
        /// chosen.
        /// </summary>
        public RtcCommandType(RtcCommandSeqTypeViewModel parent, int hierarchyLevel)
            : base(hierarchyLevel)
        {
            this.parent = parent;
        }

        /// <summary>
        /// The typed constructors take a value built by the caller and store it as is. No default
        /// is created, unlike the CommandType setter.
        /// </summary>
        public RtcCommandType(
            ItemsChoiceType commandType,
            DurationViewModel value,
            RtcCommandSeqTypeViewModel parent,
            int hierarchyLevel)
            : base(hierarchyLevel)
        {
            this.commandValue = value;
            this.commandType = commandType;
            this.parent = parent; ;
        }

        public RtcCommandType(
            ItemsChoiceType commandType,
            AnalogOutTypeViewModel value,
            RtcCommandSeqTypeViewModel parent,
            int hierarchyLevel)
            : base(hierarchyLevel)
        {
            this.commandValue = value;
            this.commandType = commandType;
            this.parent = parent; ;
        }

        public RtcCommandType(
            ItemsChoiceType commandType,
            DigitalOutTypeViewModel value,
            RtcCommandSeqTypeViewModel parent,
            int hierarchyLevel)
            : base(hierarchyLevel)
        {
            this.commandValue = value;
            this.commandType = commandType;
            this.parent = parent; ;
        }

        public RtcCommandType(
            ItemsChoiceType commandType,
            LaserPinOutTypeViewModel value,
            RtcCommandSeqTypeViewModel parent,
            int hierarchyLevel)
            : base(hierarchyLevel)
        {
            this.commandValue = value;
            this.commandType = commandType;
            this.parent = parent; ;
        }

        public RtcCommandSeqTypeViewModel Parent
        {
            get { return parent; }
        }

        /// <summary>
        /// Once the link is cleared, Remove does nothing, because there is no sequence left to
        /// notify.
        /// </summary>
        public void CleanUp()
        {
            parent = null;
        }

        public override string GetError()
        {
            var sb = new StringBuilder();
            sb.Append(MakeErrorString());
            if (commandValue != null)
            {
                sb.Append(MakeErrorString(nameof(CommandValue), commandValue.GetError()));
            }
            return sb.ToString();
        }

        public override bool IsValid()
        {
            // An entry without a type has no value to check.
            return base.IsValid() && (commandValue == null || commandValue.IsValid());
        }

        #region Remove Command Type.

        /// <summary>
        /// Created on first read and then reused, so every binding receives the same command
        /// instance.
        /// </summary>
        public ICommand RemoveCommand
        {
            get
            {
                if (this.removeCommand == null)
                {
                    removeCommand = new RelayCommand(Remove);
                }
                return removeCommand;
            }
        }

        /// <summary>
        /// Delegates the removal to the owning sequence. This entry never removes itself from a
        /// collection directly.
        /// </summary>
        private void Remove(object param)
        {
            if (parent != null)
            {
                parent.Remove(this);
            }
        }

        /// <summary>
        /// Derived from CommandType, which is why the CommandType setter also announces a change of
        /// CanDelete.
        /// </summary>
        public bool CanDelete => CommandType != null;

        #endregion

        #region Properties

        public ItemsChoiceType? CommandType
        {
            get { return commandType; }
            // Assigning a different kind always replaces the value with a new default, so earlier
            // edits are lost. For example, switching from Delay to SetLaserPinOut discards the
            // duration.
            set
            {
                // The value test lets an entry that has a kind but no value get a new default when
                // the same kind is assigned again. Reassigning the current kind when a value
                // exists changes nothing.
                if (commandType != value || commandValue == null)
                {
                    commandType = value;

                    if (value != null)
                    {
                        // Each handled kind gets a new default model wrapped one hierarchy level
                        // deeper than this entry.
                        switch (value)
                        {
                            case ItemsChoiceType.Delay:
                                commandValue = new DurationViewModel(new Duration(), hierarchyLevel + 1);
                                break;

                            case ItemsChoiceType.SetAnalogOut1:
                                // Analog out 1 starts at 0, while analog out 2 uses the same view
                                // model with an untouched default model.
                                commandValue = new AnalogOutTypeViewModel(new AnalogOutType() { Value = 0 }, hierarchyLevel + 1);
                                break;

                            case ItemsChoiceType.SetAnalogOut2:
                                commandValue = new AnalogOutTypeViewModel(new AnalogOutType(), hierarchyLevel + 1);
                                break;

                            case ItemsChoiceType.SetExt1DigitalOut:
                                commandValue = new DigitalOutTypeViewModel(new DigitalOutType(), hierarchyLevel + 1);
                                break;

                            case ItemsChoiceType.SetLaserPinOut:
                                commandValue = new LaserPinOutTypeViewModel(new LaserPinOutType(), hierarchyLevel + 1);
                                break;

                            // Any kind not handled above clears both fields, so an entry never
                            // keeps a kind without a matching value.
                            default:
                                commandValue = null;
                                commandType = null;
                                break;
                        }
                    }
                    else
                    {
                        commandValue = null;
                        commandType = null;
                    }

                    // All three notifications are raised even when the kind ends up null, because
                    // the value and CanDelete change together with the kind.
                    OnNotifyPropertyChanged(() => CommandType);
                    OnNotifyPropertyChanged(() => CommandValue);
                    OnNotifyPropertyChanged(() => CanDelete);
                }
            }
        }

        /// <summary>
        /// the value of the Rtc-Command.
        /// </summary>
        public ObservableEntity CommandValue
        {
            get { return commandValue; }
        }

        #endregion
    }
}
