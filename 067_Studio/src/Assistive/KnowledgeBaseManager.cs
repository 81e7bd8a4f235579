using System;

namespace Studio.Assistive
{
	/// <summary>Opens pages of the product's knowledge base in the browser.</summary>
	public static class KnowledgeBaseManager
	{
		public static Uri Root { get; } = new("https://kb.vendor.example/");

		public static void OpenMainPage() => Open(string.Empty);

		public static void OpenActivationInstructionsPage() => Open("activation");

		public static void OpenScrappingMasterPageWeb() => Open("scraping-master/web");

		public static void OpenScrappingMasterPageDesktop() => Open("scraping-master/desktop");

		/// <summary>The page of an activity, named by its type.</summary>
		public static void OpenActivityPage(Type activityType) => Open("activities/" + Uri.EscapeDataString(activityType.FullName ?? activityType.Name));

		private static void Open(string relative) => VALVINOR.Engine.Helper.ProcessHelper.StartAndDispose(new Uri(Root, relative).AbsoluteUri);
	}
}
