/*
 * Names the three environments that sign-in maps a host to.
 */
namespace Quabenor.Outlook.AddIn
{
	public enum EnvironmentCode : byte
	{
		Main,
		Staging,
		Production
	}
}
