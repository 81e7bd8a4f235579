/*
 * Builds a group header string for search results grouped by ResultKind. It picks a localized
 * format text for the group's key and fills its {0} placeholder with the number of results in the
 * group. It supports one-way binding only.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

using Studio.LocalizationUI;
using Studio.ViewModels.ProjectScreen.Search.Result;

namespace Studio.Views.ProjectScreen.Panels
{
    public class IGrouppingConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is IGrouping<ResultKind,ISearchResult> group)
            {
                // Count() enumerates the group. For example, a Step group holding 3 results puts 3
                // in place of {0} in the steps text.
                return string.Format(GetText(group.Key), group.Count());
            }
            // Values that are not such a grouping produce null.
            return null;
        }

        private string GetText(ResultKind resultKind)
        {
            switch (resultKind)
            {
                case ResultKind.Step:
                    return UIElements.SearchResult_StepsTable;
                case ResultKind.Parameter:
                    return UIElements.SearchResult_ParametersTable;
            }
            // Any kind other than Step or Parameter gets an empty format, so its header is an
            // empty string.
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
