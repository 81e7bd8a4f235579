// ScrapingData, SelectOption, SendKeysInElement, SendSecureTextInElement, SwitchToTab and WaitForWebElement name
// resource keys bare (nameof(SelectOption_ScreenName)).
global using static Activities.Web.Properties.Resources;
// The same files name the resource class itself bare (Resources.ImagesPath).
global using Resources = Activities.Web.Properties.Resources;
