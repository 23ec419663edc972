using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    /// <summary>
    /// How the boards are searched on the network: by broadcast, by an IP range or by a list of
    /// addresses. Only the section of the chosen search type is in the model; the view models of
    /// the other two are kept, so switching back restores their settings.
    /// </summary>
    public class EthSearchTypeViewModel : ObservableEntity
    {
        private EthSearchType model;
        private IPSearchType searchType;
        private BroadcastTypeViewModel broadcast;
        private IPScanTypeViewModel ipScan;
        private IPListTypeViewModel ipList;

        public EthSearchTypeViewModel(EthSearchType model, string objectPath, int hierarchyLevel)
            : base(objectPath, hierarchyLevel)
        {
            this.model = model ?? new EthSearchType();
            this.broadcast = new BroadcastTypeViewModel(this.model.Broadcast, CreateObjectPath("Broadcast"), hierarchyLevel + 1);
            this.ipScan = new IPScanTypeViewModel(this.model.IPScan, CreateObjectPath("IPScan"), hierarchyLevel + 1);
            this.ipList = new IPListTypeViewModel(this.model.IPList, CreateObjectPath("IPList"), hierarchyLevel + 1);

            // The search type follows the section present in the model; a new search is a
            // broadcast.
            if (this.model.IPList != null)
                this.searchType = IPSearchType.IPList;
            else if (this.model.IPScan != null)
                this.searchType = IPSearchType.IPScan;
            else
                this.searchType = IPSearchType.Broadcast;
            SetSearchSection();

            this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);
        }

        public EthSearchType Model
        {
            get { return model; }
        }

        public IEnumerable<IPSearchType> SearchTypes
        {
            get { return Enum.GetValues(typeof(IPSearchType)).Cast<IPSearchType>(); }
        }

        public IPSearchType SearchType
        {
            get { return searchType; }
            set
            {
                if (searchType != value)
                {
                    searchType = value;
                    SetSearchSection();
                    OnNotifyPropertyChanged(() => SearchType);
                }
            }
        }

        /// <summary>
        /// Null unless broadcast is the chosen search type.
        /// </summary>
        public BroadcastTypeViewModel Broadcast
        {
            get { return searchType == IPSearchType.Broadcast ? broadcast : null; }
        }

        public IPScanTypeViewModel IPScan
        {
            get { return searchType == IPSearchType.IPScan ? ipScan : null; }
        }

        public IPListTypeViewModel IPList
        {
            get { return searchType == IPSearchType.IPList ? ipList : null; }
        }

        private ObservableEntity Selected
        {
            get
            {
                if (searchType == IPSearchType.IPList)
                    return ipList;
                if (searchType == IPSearchType.IPScan)
                    return ipScan;
                return broadcast;
            }
        }

        /// <summary>
        /// Puts the chosen section into the model and takes the other two out; the model's change
        /// events then refresh Broadcast, IPScan and IPList.
        /// </summary>
        private void SetSearchSection()
        {
            model.Broadcast = searchType == IPSearchType.Broadcast ? broadcast.Model : null;
            model.IPScan = searchType == IPSearchType.IPScan ? ipScan.Model : null;
            model.IPList = searchType == IPSearchType.IPList ? ipList.Model : null;
        }

        public override void Validate()
        {
            base.Validate();
            Selected.Validate();
        }

        public override bool IsValid()
        {
            return base.IsValid() && Selected.IsValid();
        }

        public override string GetError()
        {
            var sb = new StringBuilder();
            sb.Append(MakeErrorString());
            sb.Append(MakeErrorString(searchType.ToString(), Selected.GetError()));
            return sb.ToString();
        }

        public override void UpdateModel()
        {
            base.UpdateModel();
            Selected.UpdateModel();
            SetSearchSection();
        }
    }
}
