using VALVINOR.Core;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Activities.BaseCollections.DataTable.Logic.Enums;

namespace Activities.BaseCollections.DataTable.Logic
{
    /// <summary>
    /// The value edited by Studio's filter editor: the conditions and whether matching rows are
    /// kept or dropped.
    /// </summary>
    [DataContract(Name = "FilteringSettings")]
    [KnownType(typeof(FilteringCondition))]
    public class FilteringSettings : PropertyChangedCatcher
    {
        private FilteringMode filteringMode;

        [DataMember(Name = "FilteringMode")]
        public FilteringMode FilteringMode
        {
            get { return filteringMode; }
            set
            {
                if (filteringMode == value)
                    return;
                filteringMode = value;
                RaisePropertyChanged("FilteringMode");
            }
        }

        [DataMember(Name = "Conditions")]
        public List<FilteringCondition> Conditions { get; set; } = new List<FilteringCondition>();

    }
}
