using System.ComponentModel.DataAnnotations;
using VALVINOR.Properties;

namespace VALVINOR.BaseActivities.Enums
{
    /// <summary>
    /// How a Case compares the Switch value (left) with its own value (right).
    /// </summary>
    public enum CaseOperator
    {
        [Display(Name = nameof(LocalizedEnums.CaseOperator_Equal_ScreenName), ResourceType = typeof(LocalizedEnums))]
        Equal,

        [Display(Name = nameof(LocalizedEnums.CaseOperator_NotEqual_ScreenName), ResourceType = typeof(LocalizedEnums))]
        NotEqual,

        [Display(Name = nameof(LocalizedEnums.CaseOperator_Greater_ScreenName), ResourceType = typeof(LocalizedEnums))]
        Greater,

        [Display(Name = nameof(LocalizedEnums.CaseOperator_GreaterOrEqual_ScreenName), ResourceType = typeof(LocalizedEnums))]
        GreaterOrEqual,

        [Display(Name = nameof(LocalizedEnums.CaseOperator_Less_ScreenName), ResourceType = typeof(LocalizedEnums))]
        Less,

        [Display(Name = nameof(LocalizedEnums.CaseOperator_LessOrEqual_ScreenName), ResourceType = typeof(LocalizedEnums))]
        LessOrEqual,

        /// <summary> The Switch value (text or collection) contains the Case value. </summary>
        [Display(Name = nameof(LocalizedEnums.CaseOperator_Contains_ScreenName), ResourceType = typeof(LocalizedEnums))]
        Contains,

        [Display(Name = nameof(LocalizedEnums.CaseOperator_NotContains_ScreenName), ResourceType = typeof(LocalizedEnums))]
        NotContains,

        /// <summary> The Case value (text or collection) contains the Switch value. </summary>
        [Display(Name = nameof(LocalizedEnums.CaseOperator_ContainsIn_ScreenName), ResourceType = typeof(LocalizedEnums))]
        ContainsIn,

        [Display(Name = nameof(LocalizedEnums.CaseOperator_NotContainsIn_ScreenName), ResourceType = typeof(LocalizedEnums))]
        NotContainsIn
    }
}
