/*
 * Puts an Outlook category on one mail item or on each item of a sequence and saves them, as a
 * workflow activity with two options. Execute checks Category and the input of the chosen option,
 * then hands each item to SaveMessage. SaveMessage reaches the item's store through its parent
 * folder and makes sure the trimmed category is defined there. When it is missing, the category is
 * created with the chosen color if AddCategoryIfNotExist is set, and otherwise the call fails. The
 * category is then appended to the item's category string unless already present.
 * GetRepresentation and the option attributes tie option 0 to MailMessage and option 1 to
 * MailMessages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Activities.Office.Outlook.Enums;
using Activities.Office.Outlook.Properties;
using VALVINOR.Core.Attributes;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;

namespace Activities.Office.Outlook
{
    [LocalizableScreenName(nameof(Resources.SetCategoryOnMailMessage_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.SetCategoryOnMailMessage_Description), typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), nameof(Resources.SetCategoryOnMailMessage_Option0), nameof(Resources.SetCategoryOnMailMessage_Option1))]
    [LocalizableOptionsDescriptions(typeof(Resources), nameof(Resources.SetCategoryOnMailMessage_Option0_Description), nameof(Resources.SetCategoryOnMailMessage_Option1_Description))]
    [PathIndex(60, 40, 40)]
    public class SetCategoryOnMailMessage : OutlookActivityBase
    {
        /// <summary>
        /// Trimmed before every comparison and assignment, so surrounding spaces never reach
        /// Outlook.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.SetCategoryOnMailMessage_Category_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SetCategoryOnMailMessage_Category_Description), typeof(Resources))]
        public string Category { get; set; }


        [LocalizableScreenName(nameof(Resources.SetCategoryOnMailMessage_AddCategoryIfNotExist_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SetCategoryOnMailMessage_AddCategoryIfNotExist_Description), typeof(Resources))]
        public bool AddCategoryIfNotExist { get; set; }


        /// <summary>
        /// Used only when the category is missing from the store and AddCategoryIfNotExist is true.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.SetCategoryOnMailMessage_AddCategoryColor_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SetCategoryOnMailMessage_AddCategoryColor_Description), typeof(Resources))]
        public CategoryColorEnum AddCategoryColor { get; set; }


        [LocalizableScreenName(nameof(Resources.SetCategoryOnMailMessage_MailMessage_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SetCategoryOnMailMessage_MailMessage_Description), typeof(Resources))]
        [Options(0)]
        public MailItem MailMessage { get; set; }


        [LocalizableScreenName(nameof(Resources.SetCategoryOnMailMessage_MailMessages_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SetCategoryOnMailMessage_MailMessages_Description), typeof(Resources))]
        [Options(1)]
        public IEnumerable<MailItem> MailMessages { get; set; }


        public override void Execute(int? optionID)
        {
            Application outlookApplication = DefaultOutlookMethods.GetOutlookApp();


            // Checked before the option branch, so a null category fails even when no message is
            // given; an empty string passes this check.
            if (Category == null) throw new ArgumentException(Resources.SetCategoryOnMailMessage_CategoryWasNull);


            // Only an exact 0 takes the single-item path; null or any other value goes to the
            // sequence branch.
            if (optionID == 0)
            {
                if(MailMessage == null) throw new ArgumentException(Resources.SetCategoryOnMailMessage_MessageWasNull);
                SaveMessage(outlookApplication, MailMessage);
            }
            else
            {
                if (MailMessages == null) throw new ArgumentException(Resources.SetCategoryOnMailMessage_MessagesWasNull);
                // Items are processed one by one, so an exception on one item stops the loop with
                // the earlier items already saved.
                foreach (MailItem mailItem in MailMessages)
                {
                    SaveMessage(outlookApplication, mailItem);
                }
            }
        }

        private void SaveMessage(Application app, MailItem mailItem)
        {
            // The store is reached through the parent folder; an item whose Parent is not a
            // MAPIFolder is rejected.
            MAPIFolder folder = mailItem.Parent as MAPIFolder;
            if (folder == null) throw new ArgumentException(Resources.ReadMailMessage_FolderError);

            Store store = folder.Store;
            if (store == null) throw new ArgumentException(Resources.GetCategoryList_StoreError);

            string trimmedCategory = Category.Trim();

            // Names are compared with string.Equals, an exact, case-sensitive match. In a
            // sequence, the first item in a store creates the category, and later items in the
            // same store find it.
            if(store.Categories.All(x => !x.Name.Equals(trimmedCategory)))
            {
                if(AddCategoryIfNotExist)
                {
                    // The activity's own color enum is mapped to the Outlook enum before the
                    // category is created.
                    OlCategoryColor color = ConvertToOlCategoryColor(AddCategoryColor);
                    store.Categories.Add(trimmedCategory, color);
                }
                else
                {
                    throw new ArgumentException(Resources.SetCategoryOnMailMessage_CategoryNotExistsError);
                }
            }

            if(mailItem.Categories == null)
            {
                // An item with no categories gets the trimmed name as its whole category string.
                mailItem.Categories = trimmedCategory;
            }
            else if (!mailItem.Categories.Split(new[]{',', ';'}, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Contains(trimmedCategory))
            {
                // The existing string is split on commas and semicolons, empty pieces dropped and
                // each piece trimmed before an exact comparison. For example, "Red; Blue" with
                // category " Green " becomes "Red; Blue, Green", while category "Blue" leaves it
                // unchanged.
                mailItem.Categories = mailItem.Categories + ", " + trimmedCategory;
            }

            // Called even when the categories were already present and nothing changed.
            mailItem.Save();
        }

        /// <summary>
        /// Gives the display text for each option; null or any other id gets an empty string.
        /// </summary>
        public override string GetRepresentation(int? optionID)
        {
            switch (optionID)
            {
                case 0:
                    return Resources.SetCategoryOnMailMessage_Option0_Representation;
                case 1:
                    return Resources.SetCategoryOnMailMessage_Option1_Representation;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Maps each member to the Outlook color of the same name; a value outside the listed
        /// members, such as an undefined integer cast to the enum, throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private OlCategoryColor ConvertToOlCategoryColor(CategoryColorEnum addCategoryColor)
        {
            switch (addCategoryColor)
            {
                case CategoryColorEnum.CategoryColorNone:
                    return OlCategoryColor.olCategoryColorNone;
                case CategoryColorEnum.CategoryColorRed:
                    return OlCategoryColor.olCategoryColorRed;
                case CategoryColorEnum.CategoryColorOrange:
                    return OlCategoryColor.olCategoryColorOrange;
                case CategoryColorEnum.CategoryColorPeach:
                    return OlCategoryColor.olCategoryColorPeach;
                case CategoryColorEnum.CategoryColorYellow:
                    return OlCategoryColor.olCategoryColorYellow;
                case CategoryColorEnum.CategoryColorGreen:
                    return OlCategoryColor.olCategoryColorGreen;
                case CategoryColorEnum.CategoryColorTeal:
                    return OlCategoryColor.olCategoryColorTeal;
                case CategoryColorEnum.CategoryColorOlive:
                    return OlCategoryColor.olCategoryColorOlive;
                case CategoryColorEnum.CategoryColorBlue:
                    return OlCategoryColor.olCategoryColorBlue;
                case CategoryColorEnum.CategoryColorPurple:
                    return OlCategoryColor.olCategoryColorPurple;
                case CategoryColorEnum.CategoryColorMaroon:
                    return OlCategoryColor.olCategoryColorMaroon;
                case CategoryColorEnum.CategoryColorSteel:
                    return OlCategoryColor.olCategoryColorSteel;
                case CategoryColorEnum.CategoryColorDarkSteel:
                    return OlCategoryColor.olCategoryColorDarkSteel;
                case CategoryColorEnum.CategoryColorGray:
                    return OlCategoryColor.olCategoryColorGray;
                case CategoryColorEnum.CategoryColorDarkGray:
                    return OlCategoryColor.olCategoryColorDarkGray;
                case CategoryColorEnum.CategoryColorBlack:
                    return OlCategoryColor.olCategoryColorBlack;
                case CategoryColorEnum.CategoryColorDarkRed:
                    return OlCategoryColor.olCategoryColorDarkRed;
                case CategoryColorEnum.CategoryColorDarkOrange:
                    return OlCategoryColor.olCategoryColorDarkOrange;
                case CategoryColorEnum.CategoryColorDarkPeach:
                    return OlCategoryColor.olCategoryColorDarkPeach;
                case CategoryColorEnum.CategoryColorDarkYellow:
                    return OlCategoryColor.olCategoryColorDarkYellow;
                case CategoryColorEnum.CategoryColorDarkGreen:
                    return OlCategoryColor.olCategoryColorDarkGreen;
                case CategoryColorEnum.CategoryColorDarkTeal:
                    return OlCategoryColor.olCategoryColorDarkTeal;
                case CategoryColorEnum.CategoryColorDarkOlive:
                    return OlCategoryColor.olCategoryColorDarkOlive;
                case CategoryColorEnum.CategoryColorDarkBlue:
                    return OlCategoryColor.olCategoryColorDarkBlue;
                case CategoryColorEnum.CategoryColorDarkPurple:
                    return OlCategoryColor.olCategoryColorDarkPurple;
                case CategoryColorEnum.CategoryColorDarkMaroon:
                    return OlCategoryColor.olCategoryColorDarkMaroon;
                default:
                    throw new ArgumentOutOfRangeException(nameof(addCategoryColor));
            }
        }
    }
}
