namespace CodeContractor.FeatureManagement;

/// <summary>
/// Every member has an explicit number so that inserting or reordering a name cannot shift the
/// value of another.
/// </summary>
public enum Features
{
  /// <summary>
  /// Zero is the default value of the enum, so an unset switch reads as None.
  /// </summary>
  None = 0,
  /// <summary>
  /// Values after None run consecutively from 1 with no gaps.
  /// </summary>
  EnableHighliteElementOnDebug = 1,
  NoSleepOn = 2,
  DontStopRobotOnDisconnect = 3,
  EnableNewProjectCache = 4,
  UseEditorPooling = 5,
  CleanUpTextAttachedProperty = 6,
  EnableCreateUserTemplateNewUI = 7,
  ForceImagePlacementInPickRegionWindow = 8,
  EnableExcelInteropWriteFormulaInCell = 9,
  WaitWhenRunChromeMessagingHost = 10,
  EnableWebElementScreenshot = 11,
  EnableAlternativeHostReconnection = 12,
  CheckCollectionThenSearchGoTo = 13,
  JavaClickTimeout = 14,
  BuildPositionID = 15,
  AgentWriteLog = 16,
  ActivityDoScreenshotAddQuality = 17,
  InteropExcelRunMacrosCancelationToken = 18,
  EnableCSharpExpressiaonAsCode = 19,
  UseCRXWhenStartSelenium = 20,
  ReadCSVByRecord = 21,
  EnableErrorAnalysisScriptStepsOnStartup = 22,
  HeaderTabProjectEnhancements = 23,
  FixWaitingTimeForScriptRecalculation = 24,
  ExportToCSVCheckEnvironmentNewLine = 25,
  AgentReplacePathByOperationSystem = 26,
  NewXPathRepair = 27,
  LoadAllDll = 28,
  UpdatePropertyValueWhenRetryExecuteStep = 29,
  UseCancellationTokenToStopScriptByTimeout = 30,
  WordTimeoutEnabled = 31,
  GetInnerExceptionOnExecuteCS = 32,
  LogsBatchingEnabled = 33,
  ReloadScriptWhenTryAgainRunStep = 34,
  UseCustomViewModelViewHost = 35,
  EnableHttpUserNetworkCredentials = 36,
  AgentDoNotSaveArchiveExtractArchive = 37,
  DisloseObjectsAfterWork = 38,
  UseCustomXPathAttributeWhitelist = 39,
  NewScrapper = 40,
  EnableExcelSheetLoader = 41,
  EnableExcelRangeSelectorAssistant = 42,
  UseWebMessagingHost = 43,
  FixSkippingStepInsideBlock = 44,
  RobotImportProjectNamespaces = 45,
  ReloadSessionWhenAgentLaunched = 46,
  WebMessagingHostBindControl = 47,
}
