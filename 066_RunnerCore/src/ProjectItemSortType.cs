/*
 * Ways to order project items: by master id or name, or with downloaded or update-required items
 * first.
 */
namespace Runner.Core
{
    public enum ProjectItemSortType
    {
        MasterId,
        ProjectName,
        DownloadedFirst,
        UpdateRequiredFirst
    }
}
