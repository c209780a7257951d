/*
 * Holds process-wide service settings in one lazily created instance; values are plain properties
 * set by whoever configures the service, such as the input-folder check storing the watched folder
 * and its depth.
 */
using Zentevik.GALNENIA.SpeechExec.Common.Enums;

namespace SEESRServerCommon.Server.Settings {
  public class SpeechKitSettings {
    private static SpeechKitSettings _instance;
    public static SpeechKitSettings I {
      get {
        if (_instance == null) {
          _instance = new SpeechKitSettings();
        }
        return _instance;
      }
    }

    public string TempFolderPath { get; set; }
    public string ServiceUrl { get; set; }
    public string OrganizationToken { get; set; }
    public int MaxNumberOfSRJobs { get; set; }
    public int MaxNumberOfRetries { get; set; }
    /// <summary>
    /// The only property with a default: 60 seconds until set; the others start at their type
    /// defaults.
    /// </summary>
    public int QueueProcessingRetryDelayInSeconds { get; set; } = 60;
    public int ExtraTimeoutInSeconds { get; set; }
    public int AudioLengthBasedTimeoutFactor { get; set; }
    public string WatchedFolderPath { get; set; }
    public FileSystemWatcherSubfolderHierarchyLevelsEnum WatchedSubfolderLevels { get; set; }
  }
}
