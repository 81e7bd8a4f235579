/*
 * Declares the enumerations for theme, interface language and the action to take for an existing
 * project.
 */
namespace Runner.Core.Settings;

public enum Theme
{
	White = 0,
}

public enum Language
{
	Russian = 0,
	English = 1,
	Spanish = 2,
	Portuguese = 3
}

public enum ExistingProjectActionType
{
	Error
}
