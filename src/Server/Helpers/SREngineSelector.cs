/*
 * Picks the recognizer type from the SR_Master_AllowSpeechKit setting, returning SpeechKit when it
 * is true and the other type otherwise; the current settings are read without a reload.
 */
namespace SEESRServerCommon.Server.Helpers
{
	public class SREngineSelector
	{
		public SpeechExec.Recognition.Common.Enums.RecognizerType GetSREngineType()
		{
			var useSpeechKit = SEESRServerCommon.Server.Settings.UserSettingsController.I.GetBoolItem(Zentevik.GALNENIA.SpeechExec.Common.Constants.SettingIDs.SR_Master_AllowSpeechKit).BoolValue;

			if (useSpeechKit)
			{
				return SpeechExec.Recognition.Common.Enums.RecognizerType.SpeechKit;
			}

			return SpeechExec.Recognition.Common.Enums.RecognizerType.Nuance;
		}
	}
}
