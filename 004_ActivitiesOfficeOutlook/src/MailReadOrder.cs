/*
 * Names the two orders for reading mail: newest first or oldest first.
 */
namespace Activities.Office.Outlook
{
    public enum MailReadOrder
    {
        NewestFirst,
        OldestFirst
    }
}
