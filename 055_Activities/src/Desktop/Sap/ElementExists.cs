/*
 * Activity that reports in Result whether an XPath search in SAP GUI finds an element within
 * TimeToSearchElement seconds. The search runs on the thread pool. The wait is bounded by
 * Task.WaitAsync, using both the timeout and the activity's cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Activities.Desktop.Core.Sap;
using Activities.SAP;
using VALVINOR.Core.Attributes;
using Desktop.Core.Properties;

namespace Activities.Desktop.Sap
{
    using Properties = global::Activities.SAP.Properties;

    [LocalizableScreenName(nameof(Activities.SAP.Properties.Resources.Sap_ElementExists_ScreenName), typeof(Activities.SAP.Properties.Resources))]
    [LocalizableRepresentation(nameof(Activities.SAP.Properties.Resources.Sap_ElementExists_Representation), typeof(Activities.SAP.Properties.Resources))]
    [LocalizableDescription(nameof(Activities.SAP.Properties.Resources.Sap_ElementExists_Description), typeof(Activities.SAP.Properties.Resources))]
    [PathIndex(270, 30)]
    public class ElementExists : BaseSapActivity
    {
        [LocalizableScreenName(nameof(Activities.SAP.Properties.Resources.Sap_ElementExists_Result_ScreenName), typeof(Activities.SAP.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.SAP.Properties.Resources.Sap_ElementExists_Result_Description), typeof(Activities.SAP.Properties.Resources))]
        [IsOut(true)]
        public bool Result { get; set; }

        [LocalizableScreenName(nameof(Resources.XPathSearchBaseActivity_SearchTimeout_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.XPathSearchBaseActivity_SearchTimeout_Description), typeof(Resources))]
        public int TimeToSearchElement { get; set; } = 30;

        public override void Execute(int? optionID)
        {
            try
            {
                var timeout = TimeSpan.FromSeconds(TimeToSearchElement);

                // WaitAsync only ends the wait; the search task itself is not given the
                // cancellation token.
                var elementExists = Task.Run(CheckElementExistsAsync).WaitAsync(timeout, CancellationToken);

                Result = elementExists.GetAwaiter().GetResult();
            }
            catch (TimeoutException ex)
            {
                // A timeout is rethrown with the localized cancellation message instead of being
                // turned into a false Result.
                throw new TimeoutException(Activities.SAP.Properties.Resources.SapUI_TaskCanceledException, ex);
            }
            catch(Exception ex) when (CancellationToken.IsCancellationRequested)
            {
                // Any failure while cancellation is requested, including the cancellation
                // exception from WaitAsync, is also reported as that TimeoutException.
                throw new TimeoutException(Activities.SAP.Properties.Resources.SapUI_TaskCanceledException, ex);
            }
            catch
            {
                // Every other failure of the search counts as the element not existing.
                Result = false;
            }
        }

        /// <summary>
        /// Unlike the other activities, this one builds the provider without a timeout argument,
        /// and the search gets no cancellation token.
        /// </summary>
        private async Task<bool> CheckElementExistsAsync()
        {
            var provider = new SapGuiProvider();
            var element = await provider.GetElementByXPathAsync(XPath);

            return element is not null;
        }
    }
}
