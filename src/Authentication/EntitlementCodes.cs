/*
 * Defines the entitlement codes as compile-time string constants, so every comparison uses one
 * shared spelling.
 */
namespace Quabenor.Outlook.AddIn.Authentication
{
	public static class EntitlementCodes
	{
		public const string QuabenorPremium = "quabenor-premium";
		public const string QuabenorPro = "quabenor-pro";
		public const string QuabenorRooms = "quabenor-rooms";
		public const string PbxExtension = "pbx-exten";
		public const string SoftPhone = "softphone";
		public const string Mobile = "mobile";
	}
}
