/*
 * Exposes a settable component name and separate switches for request and response tracing.
 */
namespace Quabenor.Outlook.AddIn.Util
{
	public interface ITraceable
	{
		string ComponentName { get; set; }

		bool IsTraceRequestEnabled { get; set; }

		bool IsTraceResponseEnabled { get; set; }
	}
}
