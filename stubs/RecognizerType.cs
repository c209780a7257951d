/*
 * Stand-in for the product's recognition assembly (SpeechExec.Recognition.Common), which can't be
 * had: the recognizer types that SREngineSelector returns.
 */
namespace SpeechExec.Recognition.Common.Enums
{
	public enum RecognizerType
	{
		Nuance,
		SpeechKit
	}
}
