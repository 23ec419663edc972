using System;
using System.Collections.Generic;
using System.Linq;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    /// <summary>
    /// One RTC6 board: what is connected to its heads A and B. The rules across all boards
    /// (scanners, the one stage on head B) are checked by the RTC configuration.
    /// </summary>
    public class BoardTypeViewModel : ObservableEntity
    {
        private BoardType model;
        private int index;
        private int totalBoards;

        public BoardTypeViewModel(BoardType model, int index, string objectPath, int hierarchyLevel)
            : base(objectPath, hierarchyLevel)
        {
            this.model = model ?? new BoardType();
            this.index = index;
            // Model changes are passed on under the same name, so the RTC configuration sees a
            // changed head and rewrites its board list.
            this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);
        }

        public BoardType Model
        {
            get { return model; }
        }

        public string Title
        {
            // index is zero-based, so index 0 gives "RTC6 Board 1 of n".
            get { return string.Format("RTC6 Board {0} of {1}", index + 1, totalBoards); }
        }

        /// <summary>
        /// The number of active boards, set by the RTC configuration when it changes.
        /// </summary>
        public int TotalBoards
        {
            get { return totalBoards; }
            set
            {
                if (totalBoards != value)
                {
                    totalBoards = value;
                    OnNotifyPropertyChanged(() => TotalBoards);
                    OnNotifyPropertyChanged(() => Title);
                }
            }
        }

        public IEnumerable<IdentifierNameType> HeadNames
        {
            get { return Enum.GetValues(typeof(IdentifierNameType)).Cast<IdentifierNameType>(); }
        }

        public IdentifierNameType HeadA
        {
            get { return model.HeadA; }
            set { model.HeadA = value; }
        }

        public IdentifierNameType HeadB
        {
            get { return model.HeadB; }
            set { model.HeadB = value; }
        }
    }
}
