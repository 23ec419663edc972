/*
 * Edits an ordered list of RTC commands that the model stores as two parallel arrays, Items and
 * ItemsElementName. The constructor replays the stored items into an observable collection, each
 * wrapped in a row with its matching child view model, then appends one untyped row as the slot
 * for a new command. When a row gains a type, the item-changed handler keeps exactly one empty row
 * at the end and rebuilds the arrays if the row's command object is not yet in Items. UpdateModel
 * is the only place the arrays are written, always rebuilt from the typed rows in display order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Entities = Solsalix.SyncAxisConfig.Model.Entities;

namespace Solsalix.SyncAxisConfig.ViewModels
{
	using ObservableEntity = Solsalix.SyncAxisConfig.Mvvm.ObservableEntity;
	using ObservableCollectionEx = Solsalix.SyncAxisConfig.Mvvm.ObservableCollectionEx<RtcCommandType>;
	using RelayCommand = Solsalix.SyncAxisConfig.Mvvm.RelayCommand;

	public class RtcCommandSeqTypeViewModel : ObservableEntity
	{
		// Data
		private Entities.RtcCommandSeqType model;

		// Commands
		private ICommand addDelayCommand;
		private ICommand addSetLaserPinOutCommand;
		private ICommand addSetAnalogOut1Command;
		private ICommand addSetAnalogOut2Command;
		private ICommand addSetExt1DigitalOutCommand;

		// Collections
		private ObservableCollectionEx commandSequence;

		#region Constructor

		public RtcCommandSeqTypeViewModel(Entities.RtcCommandSeqType model, string objectPath, int hierarchyLevel)
			: base(objectPath, hierarchyLevel)
		{
			this.model = model ?? new Entities.RtcCommandSeqType();
			commandSequence = new ObservableCollectionEx();
			// Replays the stored commands in order, each through the Add method of its element name.
			for (int i = 0; i < (this.model.Items ?? new object[0]).Length; i++)
			{
				// ItemsElementName is indexed alongside Items, and the element name picks the
				// cast, so each Items entry must have the matching type or the cast throws. Names
				// not handled here are not replayed and disappear at the next UpdateModel.
				switch (this.model.ItemsElementName[i])
				{
					case Entities.ItemsChoiceType.Delay: AddDelay((Entities.Duration)this.model.Items[i]); break;
					case Entities.ItemsChoiceType.SetLaserPinOut: AddSetLaserPinOut((Entities.LaserPinOutType)this.model.Items[i]); break;
					case Entities.ItemsChoiceType.SetAnalogOut1: AddSetAnalogOut1((Entities.AnalogOutType)this.model.Items[i]); break;
					case Entities.ItemsChoiceType.SetAnalogOut2: AddSetAnalogOut2((Entities.AnalogOutType)this.model.Items[i]); break;
					case Entities.ItemsChoiceType.SetExt1DigitalOut: AddSetExt1DigitalOut((Entities.DigitalOutType)this.model.Items[i]); break;
				}
			}
			// This row has no type and is the slot the user fills to add a command.
			commandSequence.Add(new RtcCommandType(this, hierarchyLevel + 1));
			// Leaves Items non-null, which the Add commands and Remove rely on.
			UpdateModel();
			// The handlers are attached after the replay and the first UpdateModel, so loading
			// does not trigger rebuilds.
			commandSequence.ItemChanged += CommandSequence_ItemChanged;
			commandSequence.CollectionChanged += CommandSequence_CollectionChanged;
			this.model.PropertyChanged += OnModelPropertyChanged;
		}

		#endregion
		#region Property EventHandler

		private void CommandSequence_ItemChanged(object sender, ObservableCollectionEx.ItemChangedEventArgs e)
		{
			if (e.Item.CommandType != null)
			{
				// Add Empty Line if last command item has previosly a type
				if (!commandSequence.Any((x) => x.CommandType == null))
					commandSequence.Add(new RtcCommandType(this, hierarchyLevel + 1));

				// Update Model if new command is added
				if (e.Item.CommandValue != null)
				{
					object command = e.Item.CommandValue.GetModel();
					// The check compares by reference. A row that has just been given a type
					// carries a new object that is not in Items, so the arrays are rebuilt; edits
					// to a command already present do not rebuild them.
					if (model.Items == null || !model.Items.Any((x) => x == command))
						UpdateModel();
				}
			}
		}

		private void CommandSequence_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
		}

		private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnNotifyPropertyChanged(e.PropertyName);
		}

		#endregion


		#region Property Model

		public Entities.RtcCommandSeqType Model
		{
			get { return this.model; }
		}

		#endregion

		#region Method Error/Validation/UpdateModel

		public override string GetError()
		{
			StringBuilder sbError = new StringBuilder();
			sbError.Append(MakeErrorString());

			// Only one message is added, however many commands are invalid, because the loop stops
			// at the first.
			foreach (var command in commandSequence.Where((x) => x.CommandType != null))
			{
				if (!command.IsValid())
				{
					sbError.Append(MakeErrorString("CommandSequence", "Not all RTC Commands Sequences are valid"));
					break;
				}
			}

			return sbError.ToString();
		}

		/// <summary>
		/// Rows without a type, and rows whose GetModel returns null, are left out, so both arrays
		/// stay the same length. For example, rows [Delay, untyped, SetAnalogOut1] give two Items
		/// and two element names.
		/// </summary>
		public override void UpdateModel()
		{
			List<object> items = new List<object>();
			List<Entities.ItemsChoiceType> itemsElementName = new List<Entities.ItemsChoiceType>();

			foreach (var command in commandSequence.Where((x) => x.CommandType != null))
			{
				// The child writes its pending values into its entity before that entity is
				// collected.
				command.CommandValue.UpdateModel();
				object item = command.CommandValue.GetModel();
				if (item != null)
				{
					items.Add(item);
					itemsElementName.Add(command.CommandType.Value);
				}
			}

			model.Items = items.ToArray();
			model.ItemsElementName = itemsElementName.ToArray();
		}

		/// <summary>
		/// Each command's model is refreshed before it is checked, so validation sees current
		/// values; if the base check fails, false is returned without checking the commands.
		/// </summary>
		public override bool IsValid()
		{
			if (base.IsValid())
			{
				foreach (var command in commandSequence.Where((x) => x.CommandType != null))
				{
					command.CommandValue.UpdateModel();
					if (!command.CommandValue.IsValid())
						return false;
				}
				return true;
			}
			return false;
		}

		#endregion

		/// <summary>
		/// This is the live collection, placeholder row included, so the view sees adds and removes
		/// directly.
		/// </summary>
		public IEnumerable<RtcCommandType> Commands { get { return commandSequence; } }

		/// <summary>
		/// The row is found by reference, removed and cleaned up; the arrays are rebuilt only when
		/// its entity was in Items, so removing the empty row leaves the model alone.
		/// </summary>
		public void Remove(RtcCommandType command)
		{
			if (command != null)
			{
				for (int i = commandSequence.Count - 1; i >= 0; i--)
				{
					if (commandSequence[i] == command)
					{
						commandSequence.RemoveAt(i);
						command.CleanUp();
						// Items is never null here, because the constructor ran UpdateModel.
						if (command.CommandValue != null && model.Items.Any((x) => x == command.CommandValue.GetModel()))
							UpdateModel();
						break;
					}
				}
			}
		}

		#region Commands

		public ICommand AddDelayCommand
		{ get { if (addDelayCommand == null) addDelayCommand = new RelayCommand((p) => { AddDelay(null, true); }); return addDelayCommand; } }
		/// <summary>
		/// The command buttons pass null, so a new Duration is created, and put into the model at
		/// once.
		/// </summary>
		private void AddDelay(Entities.Duration duration = null, bool updateModel = false)
		{
			// Add appends, so a row added by a command lands after the empty placeholder row,
			// while rows added during loading come before it.
			commandSequence.Add(new RtcCommandType(Entities.ItemsChoiceType.Delay, new DurationViewModel(duration ?? new Entities.Duration(), hierarchyLevel + 1), this, hierarchyLevel + 1));
			if (updateModel)
				UpdateModel();
		}

		public ICommand AddSetLaserPinOutCommand
		{ get { if (addSetLaserPinOutCommand == null) addSetLaserPinOutCommand = new RelayCommand((p) => { AddSetLaserPinOut(null, true); }); return addSetLaserPinOutCommand; } }
		private void AddSetLaserPinOut(Entities.LaserPinOutType outType = null, bool updateModel = false)
		{
			commandSequence.Add(new RtcCommandType(Entities.ItemsChoiceType.SetLaserPinOut, new LaserPinOutTypeViewModel(outType ?? new Entities.LaserPinOutType(), hierarchyLevel + 1), this, hierarchyLevel + 1));
			if (updateModel)
				UpdateModel();
		}

		public ICommand AddSetAnalogOut1Command
		{ get { if (addSetAnalogOut1Command == null) addSetAnalogOut1Command = new RelayCommand((p) => { AddSetAnalogOut1(null, true); }); return addSetAnalogOut1Command; } }
		/// <summary>
		/// AnalogOut1 and AnalogOut2 share the same child view model type and are told apart only
		/// by the ItemsChoiceType stored in the row, which UpdateModel copies into
		/// ItemsElementName.
		/// </summary>
		private void AddSetAnalogOut1(Entities.AnalogOutType outType = null, bool updateModel = false)
		{
			commandSequence.Add(new RtcCommandType(Entities.ItemsChoiceType.SetAnalogOut1, new AnalogOutTypeViewModel(outType ?? new Entities.AnalogOutType(), hierarchyLevel + 1), this, hierarchyLevel + 1));
			if (updateModel)
				UpdateModel();
		}

		public ICommand AddSetAnalogOut2Command
		{ get { if (addSetAnalogOut2Command == null) addSetAnalogOut2Command = new RelayCommand((p) => { AddSetAnalogOut2(null, true); }); return addSetAnalogOut2Command; } }
		private void AddSetAnalogOut2(Entities.AnalogOutType outType = null, bool updateModel = false)
		{
			commandSequence.Add(new RtcCommandType(Entities.ItemsChoiceType.SetAnalogOut2, new AnalogOutTypeViewModel(outType ?? new Entities.AnalogOutType(), hierarchyLevel + 1), this, hierarchyLevel + 1));
			if (updateModel)
				UpdateModel();
		}

		public ICommand AddSetExt1DigitalOutCommand
		{ get { if (addSetExt1DigitalOutCommand == null) addSetExt1DigitalOutCommand = new RelayCommand((p) => { AddSetExt1DigitalOut(null, true); }); return addSetExt1DigitalOutCommand; } }
		private void AddSetExt1DigitalOut(Entities.DigitalOutType outType = null, bool updateModel = false)
		{
			// Same pattern as the other Add methods: the command buttons pass null, so a new
			// entity is created and the arrays are rebuilt at once.
			commandSequence.Add(new RtcCommandType(Entities.ItemsChoiceType.SetExt1DigitalOut, new DigitalOutTypeViewModel(outType ?? new Entities.DigitalOutType(), hierarchyLevel + 1), this, hierarchyLevel + 1));
			if (updateModel)
				UpdateModel();
		}

		#endregion
	}
}
