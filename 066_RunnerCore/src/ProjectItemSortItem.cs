/*
 * Pairs a text to show with a ProjectItemSortType value; both properties are set after the empty
 * constructor runs.
 */
using System.Linq.Expressions;
using Robot.Core;
using Runner.Core.Contacts;
using Runner.Core.Util;

namespace Runner.Core
{
    public class ProjectItemSortItem
    {
        public string DisplayText { get; set; }

        public ProjectItemSortType SortType { get; set; }


		public ProjectItemSortItem()
		{
		}
	}
}
