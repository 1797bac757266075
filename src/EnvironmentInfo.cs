/*
 * Holds fixed service endpoint sets for three deployment environments, plus build identity read
 * once from assembly metadata. EnvironmentMeta bundles one environment's URLs, app id and code.
 * The static constructor of EnvironmentInfo builds the Production, Staging and Main instances and
 * fills Version, Branch and Commit before any static member is first used.
 */
namespace Quabenor.Outlook.AddIn
{
	/// <summary>
	/// Immutable once built: every field is readonly and set only by the constructor.
	/// </summary>
	internal class EnvironmentMeta
	{
		public readonly string Name;
		public readonly string AuthUrl;
		public readonly string WardenUrl;
		public readonly string CitadelUrl;
		public readonly string SynapseUrl;
		public readonly string UcapiUrl;
		public readonly string AppId;
		public readonly string GoUrl;
		public readonly EnvironmentCode Code;

		public string FullAuthUrl
		{
			get
			{
				// Non-production names give their first four characters, lowercased, as a host
				// prefix. "Intg/Stage" gives "intg", so the redirect host becomes
				// intgoutlookweb.webconf.example, while Production gets no prefix. A
				// non-production name shorter than four characters makes Substring throw
				// ArgumentOutOfRangeException.
				var instance = Name == "Production" ? string.Empty : Name.ToLowerInvariant().Substring(0, 4);
				// The app id is sent as the accessToken query parameter, alongside the redirect
				// target.
				return $"{AuthUrl}?mode=queryString&accessToken={AppId}&redirectUri=https://{instance}outlookweb.webconf.example/Views/Landing.html";
			}
		}

		public EnvironmentMeta(string name, string auth, string warden, string citadel, string synapse, string ucapi, string go, string appId, EnvironmentCode code)
		{
			Name = name;
			AppId = appId;
			AuthUrl = auth;
			WardenUrl = warden;
			CitadelUrl = citadel;
			SynapseUrl = synapse;
			UcapiUrl = ucapi;
			GoUrl = go;
			Code = code;
		}
	}

	// Environment related information for various places
	internal class EnvironmentInfo
	{
		public const string NotAvailable = "N/A";

		public static EnvironmentMeta Production { get; private set;  }
		public static EnvironmentMeta Staging { get; private set; }
		public static EnvironmentMeta Main { get; private set; }

		public static string Branch { get; private set; } = NotAvailable;
		public static string Commit { get; private set; } = NotAvailable;
		public static string Version { get; private set; }

		static EnvironmentInfo()
        {
			Production = new EnvironmentMeta(
				"Production",
                "https://auth.platform.example",
                "https://warden.platform.example/api/v1/",
                "https://citadel.platform.example/",
                "https://synapse.platform.example/tpn-webapi-broker/services/",
                "https://producapi.meetings.example/",
                "https://api.meetings.example",
                "<PRODUCTION_APP_ID>",
				EnvironmentCode.Production);

			Staging = new EnvironmentMeta(
				"Intg/Stage",
                "https://auth-stage.platform.example",
                "https://warden-stage.platform.example/api/v1/",
                "https://citadel-stage.platform.example/",
                "https://synapse.qa.platform.example/tpn-webapi-broker/services/",
                "https://intgucapi.meetings.example/",
                "https://intgapi.meetings.example",
                "<STAGING_APP_ID>",
				EnvironmentCode.Staging);

			Main = new EnvironmentMeta(
				"Main/QTW",
				"https://auth-qtw.platform.example",
				"https://warden-qtw.platform.example/api/v1/",
				"https://citadel-qtw.platform.example/",
				"https://synapse.qtw.platform.example/tpn-webapi-broker/services/",
				"https://mainucapi.meetings.example/",
				"https://mainapi.meetings.example",
				"<MAIN_APP_ID>",
				EnvironmentCode.Main);

			// Try to parse description from AssemblyInfo attribute.
			var parts = AssemblyInfo.Description.Split(' ');
			// Only a description with exactly four space-separated parts is used: the first part
			// is ignored and the others become Version, Branch and Commit in that order. Otherwise
			// Version falls back to the assembly version, and Branch and Commit keep NotAvailable.
			if (parts.Length == 4)
			{
				Version = parts[1];
				Branch = parts[2];
				Commit = parts[3];
			}
			else
			{
				Version = AssemblyInfo.Version.ToString();
			}
        }
	}
}
