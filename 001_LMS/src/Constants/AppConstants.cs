/*
 * Holds the app's fixed strings and numbers and, through the static constructor, loads
 * per-environment settings from an embedded XML resource once, before any static readonly field is
 * first read. Constants are compiled into callers, so reading them never runs that loading. Only
 * ResourceId, ClientId, RedirectUrl, CloudBaseUrl and CloudOdataBaseUrl depend on it.
 */
using System.IO;
using System.Reflection;
using System.Xml.Linq;

namespace LMS.Constants
{
	public static class AppConstants
	{
		/// <summary>
		/// Selects which embedded config is loaded, because its enum name becomes part of the
		/// resource name.
		/// </summary>
		private const EnviromentType CurrentEnviromentType = EnviromentType.Production;

		public static readonly string ResourceId;
		public static readonly string ClientId;
		public static readonly string RedirectUrl;
		public static readonly string CloudBaseUrl;
		public static readonly string CloudOdataBaseUrl;

		public const string AuthServiceBaseUrl = "https://login.windows.net/";
		public const string AuthServiceUrlEnd = "/oath2/common";
		public const string BrowserCloudLoginHost = "login.microsoftonline.com";

		public const string InsightsApiKey = "YOUR_INSIGHTS_API_KEY";

		public const string ManifestFileName = "imsmanifest.xml";

		public const string LoginRegex = @"^\w+(\\|/)\w+";
		/// <summary>
		/// Needs non-whitespace on both sides of an at sign and no spaces anywhere, so a@b matches
		/// and a b@c does not.
		/// </summary>
		public const string EmailRegex = @"^\S+@\S+$";
		public const int KeySize = 2048;
		public const string PublicKey = "<RSAKeyValue><Modulus>rCZst2jFKC2aJTp2a4lA9ohdaLQss5SW1ukqQxcFjS+S0BKMUZWNcJtDtQSXTZPh5wQaX8/4xdzrOpShsZS9ZzZdoSgrE7nSeszbuB8UeOVfBiCvx088Hq7TBaHNA9VmS0R/NtbLNIRGrIJDSAx6KbdgbIEuM7o9PCG4p/uDtuVvD0QXt0m3kE5IBMg1o5ThIqSnKInvftuYvuRy8iAnFDzQGTzNbYUlRJyp5zr4mkl4RFGT2BRJlKbiDqBiPoBQMmvMWzJeec2V6ESjhtZH4JASdnZY8FW7aWbgVltgeC7TqDFO0H+py986L8TCJNao7KNdnmHrQMCFprolqfRmkw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

		public const string SyncStatusArgs = "SyncStatusArgs";

		public const string OnAppResumeArgs = "OnAppResumeArgs";

		public const string AuthenticationCanceledError = "authentication_canceled";

        public const string CourseIdKey = "courseId";

	    public const string CourseOpenEventMessage = "CourseOpenEventMessage";


		static AppConstants()
		{
			var typeInfo = typeof(AppConstants).GetTypeInfo();
			// For Production this yields LMS.Constants.Production.config.xml.
			var fileName = $"{typeInfo.Namespace}.{CurrentEnviromentType}.config.xml";
			using (var stream = typeInfo.Assembly.GetManifestResourceStream(fileName))
			{
				using (var reader = new StreamReader(stream))
				{
					var configuration = XDocument.Parse(reader.ReadToEnd()).Element("config");

					// Without a config root element, every loaded field stays null.
					if (configuration == null)
					{
						return;
					}

					ResourceId = configuration.Element("ResourceId")?.Value;
					ClientId = configuration.Element("ClientId")?.Value;
					RedirectUrl = configuration.Element("RedirectUrl")?.Value;
					CloudBaseUrl = configuration.Element("CloudBaseUrl")?.Value;
					// Built by appending the OData v2 path to CloudBaseUrl, so a base value X
					// becomes X/odata/v2/.
					CloudOdataBaseUrl = CloudBaseUrl + "/odata/v2/";
				}
			}
		}

		private enum EnviromentType
		{
			QA,
			Production,
			Dev
		}
	}
}
