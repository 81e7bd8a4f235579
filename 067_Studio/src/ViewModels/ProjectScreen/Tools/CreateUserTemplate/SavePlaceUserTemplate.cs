namespace Studio.ViewModels.ProjectScreen.Tools.CreateUserTemplate
{
	/// <summary>Where CreateUserTemplateViewModel saves a template: the local templates folder or the Master.</summary>
	public enum SavePlaceUserTemplate
	{
		Local,
		Master,
	}

	/// <summary>Where CreateUserTemplateViewModelNew saves a template: the local templates folder or the Master's registry.</summary>
	public enum SavePlaceUserTemplateNew
	{
		Local,
		Registry,
	}

	/// <summary>A template dialog's view model; ProjectScreen picks the dialog by its type.</summary>
	public interface ICreateUserTemplateViewModel
	{
	}
}
