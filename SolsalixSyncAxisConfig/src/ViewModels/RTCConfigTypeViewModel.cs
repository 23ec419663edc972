/*
 * Wraps an RTC configuration entity for editing: it holds a fixed array of four board view models,
 * of which only the first RTC6Count are live, plus an EthSearch child that always exists but is
 * attached to the model only while HasEthSearch is true. Any board property change or count change
 * rewrites the model's RTC6 array from the live boards. Validation runs the base checks, then each
 * live board, then rules across boards on scanners and stages, and the EthSearch child only while
 * it is attached. Property changes on the model are raised again as this view model's own
 * notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows.Input;
using Mvvm = Solsalix.SyncAxisConfig.Mvvm;
using Entities = Solsalix.SyncAxisConfig.Model.Entities;

namespace Solsalix.SyncAxisConfig.ViewModels
{
	using ObservableEntity = Solsalix.SyncAxisConfig.Mvvm.ObservableEntity;
	using RelayCommand = Solsalix.SyncAxisConfig.Mvvm.RelayCommand;

	public class RTCConfigTypeViewModel : ObservableEntity
	{
		// Data
		private Entities.RTCConfigType model;
		private const int MaxBoardCount = 4;
		private int rtc6Count;
		/// <summary>
		/// Every slot is filled by SetBoards, so raising RTC6Count reuses the existing view models
		/// instead of creating new ones.
		/// </summary>
		private BoardTypeViewModel[] rTC6Boards = new BoardTypeViewModel[MaxBoardCount];
		/// <summary>
		/// Kept even while the model has no EthSearch, so turning HasEthSearch back on reattaches
		/// the same edited child.
		/// </summary>
		private EthSearchTypeViewModel ethSearch;

		// Commands
		private Mvvm.RelayCommand selectProgramFileDirectoryCommand;

		public RTCConfigTypeViewModel(Entities.RTCConfigType model, string objectPath, int hierarchyLevel)
			: base(objectPath, hierarchyLevel)
		{
			this.model = model ?? new Entities.RTCConfigType().InitNew();

			// When the model has no EthSearch, a new detached entity is wrapped, and HasEthSearch
			// stays false until it is set.
			ethSearch = new EthSearchTypeViewModel(this.model.EthSearch ?? new Entities.EthSearchType(), CreateObjectPath("EthSearch"), hierarchyLevel + 1);

			SetBoards(this.model);
			this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);
		}

		#region Property model

		public Entities.RTCConfigType Model
		{
			get { return model; }
		}

		#endregion

		public void ResetState(RTCConfigTypeViewModel other)
		{
		}

		#region Method Error/Validation/UpdateModel

		public override string GetError()
		{
			StringBuilder sbError = new StringBuilder();
			sbError.Append(MakeErrorString());

			if (HasEthSearch)
				sbError.Append(MakeErrorString("EthSearch", ethSearch.GetError()));

			// Only live boards report, labelled by index, such as "RTC6 0" up to "RTC6 3".
			for (int i = 0; i < RTC6Count; i++)
				sbError.Append(MakeErrorString("RTC6 " + i, rTC6Boards[i].GetError()));

			return sbError.ToString();
		}

		public override bool IsValid()
		{
			if (!base.IsValid())
				return false;

			for (int i = 0; i < RTC6Count; i++)
			{
				if (!this.rTC6Boards[i].IsValid())
					return false;
			}

			if (HasEthSearch && !ethSearch.IsValid())
				return false;

			return true;
		}

		public override void UpdateModel()
		{
			base.UpdateModel();
			UpdateBoards();

			if (HasEthSearch)
				EthSearch.UpdateModel();
		}

		/// <summary>
		/// The cross-board rules use only live boards. For example, a stage on HeadA of any board
		/// gives "Stage must be defined on Board B", and no stage on HeadA with two on HeadB gives
		/// the exact-one error.
		/// </summary>
		public override void Validate()
		{
			base.Validate();

			// Validate Boards
			for (int i = 0; i < RTC6Count; i++)
				rTC6Boards[i].Validate();

			List<BoardTypeViewModel> boards = Boards.ToList();

			int nrScanner = boards.Count(x => x.HeadA.IsScanner()) + boards.Count(x => x.HeadB.IsScanner());
			int nrBoardStagesB = boards.Count(x => x.HeadB.Istage());
			int nrBoardStagesA = boards.Count(x => x.HeadA.Istage());

			if (nrScanner < 1)
				AddError("Scanners", "At least one Scanner must be defined");

			if (nrBoardStagesA > 0)
				AddError("Stages", "Stage must be defined on Board B");
			else if (nrBoardStagesB != 1)
				AddError("Stages", "Exact 1 Stage must be defined. This Stage must be on Head B");

			// Distinct compares the identifier values, so two heads set to the same scanner give a
			// count of 2 against 1 and raise the error.
			var ScannerUsed = boards.Select(x => x.HeadA).Concat(boards.Select(x => x.HeadB)).Where(x => x.IsScanner()).ToList();

			if (ScannerUsed.Count() != ScannerUsed.Distinct().Count())
				AddError("Scanners", "A Scanner is used on multiple Heads");

			if (HasEthSearch)
				ethSearch.Validate();
		}

		/// <summary>
		/// Slots beyond RTC6Count drop out of the model but keep their view models, so raising the
		/// count again restores them.
		/// </summary>
		private void UpdateBoards()
		{
			// update boards
			model.Boards.RTC6 = Boards.Select(x => x.Model).ToArray();
		}

		#endregion
		#region Method SetBoards/BoardCount and EventHandler VarDimBoards/BoardType

		private void SetBoardsCount()
		{
			foreach (var board in Boards)
				board.TotalBoards = rtc6Count;
		}

		/// <summary>
		/// EnsureBoardTypes runs before RTC6 is read, and stored boards beyond four are not
		/// wrapped.
		/// </summary>
		public void SetBoards(Entities.RTCConfigType model)
		{
			model.EnsureBoardTypes();
			this.rtc6Count = Math.Min(MaxBoardCount, model.Boards.RTC6.Length);

			for (int i = 0; i < RTC6Count; i++)
				rTC6Boards[i] = new BoardTypeViewModel(model.Boards.RTC6[i], i, CreateObjectPath("Boards"), hierarchyLevel + 1);

			Entities.BoardType bt;
			// Slots past the stored count get defaults. Slot 0 keeps a plain BoardType, which
			// happens only when RTC6 is empty.
			for (int i = RTC6Count; i < rTC6Boards.Length; i++)
			{
				bt = new Entities.BoardType();
				if (i > 0)
				{
					bt.HeadB = Entities.IdentifierNameType.NONE;
					// HeadA takes the lowest non-NONE identifier that no earlier slot uses as
					// HeadA; once all are taken, FirstOrDefault gives the enum's default value.
					bt.HeadA = Enum.GetValues(typeof(Entities.IdentifierNameType))
								.Cast<Entities.IdentifierNameType>()
								.Where(x => x != Entities.IdentifierNameType.NONE)
								.Except(rTC6Boards.Take(i).Select(x => x.HeadA)).OrderBy(x => x).FirstOrDefault();
				}
				rTC6Boards[i] = new BoardTypeViewModel(bt, i, CreateObjectPath("Boards"), hierarchyLevel + 1);
			}

			for (int i = 0; i < rTC6Boards.Length; i++)
			{
				// The handler is removed before it is added, so calling SetBoards again never
				// subscribes twice on the same instance.
				rTC6Boards[i].PropertyChanged -= OnBoardTypeChanged;
				rTC6Boards[i].PropertyChanged += OnBoardTypeChanged;
			}

			SetBoardsCount();
		}

		private void OnBoardTypeChanged(object sender, PropertyChangedEventArgs e)
		{
			UpdateBoards();
		}

		#endregion

		#region Property RTC6Count/Boards

		public int RTC6Count
		{
			get { return Math.Min(MaxBoardCount, this.rtc6Count); }
			set
			{
				// The value is clamped to 1..4, so 7 becomes 4 and 0 becomes 1; work is done only
				// when it differs from the stored count.
				value = Math.Max(1, Math.Min(MaxBoardCount, value));
				if (value != rtc6Count)
				{
					this.rtc6Count = value;
					OnNotifyPropertyChanged(() => RTC6Count);
					OnNotifyPropertyChanged(() => Boards);
					SetBoardsCount();
					UpdateBoards();
				}
			}
		}

		/// <summary>
		/// A new list is built on each read, so callers get a snapshot of the live boards.
		/// </summary>
		public IEnumerable<BoardTypeViewModel> Boards { get { return rTC6Boards.Take(RTC6Count).ToList(); } }

		#endregion

		#region Property EthSearch

		public EthSearchTypeViewModel EthSearch
		{
			get
			{
				if (!HasEthSearch)
					return null;

				return ethSearch;
			}
		}

		public bool HasEthSearch
		{
			get { return this.model.EthSearch != null; }
			// True attaches the kept child's entity to the model; false removes it, leaving the
			// child intact.
			set
			{
				if (value != HasEthSearch)
				{
					if (value)
						model.EthSearch = ethSearch.Model;
					else
						model.EthSearch = null;

					OnNotifyPropertyChanged("HasEthSearch");
					OnNotifyPropertyChanged("EthSearch");
				}
			}
		}

		#endregion

		public Entities.RTCConfigTypeBoardIdentificationMethod BoardIdentificationMethod
		{
			get { return this.model.BoardIdentificationMethod; }
			set { this.model.BoardIdentificationMethod = value; }
		}

		public ICommand SelectProgramFileDirectoryCommand
		{
			get
			{
				if (this.selectProgramFileDirectoryCommand == null)
					this.selectProgramFileDirectoryCommand = new RelayCommand(SelectProgramFileDirectory);
				return this.selectProgramFileDirectoryCommand;
			}
		}
		/// <summary>
		/// A null result from the dialog leaves the directory unchanged.
		/// </summary>
		private void SelectProgramFileDirectory(object parameter)
		{
			string directory = Mvvm.DialogService.SelectDirectory();
			if (directory != null)
				ProgramFileDirectory = directory;
		}

		public string ProgramFileDirectory
		{
			get { return this.model.ProgramFileDirectory; }
			set { this.model.ProgramFileDirectory = value; }
		}
	}
}
