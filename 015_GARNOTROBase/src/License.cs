/*
 * Gates license checks on the license library beside the executing assembly. It first verifies
 * LicenseLib.dll's strong-name signature and compares its public key token with an expected one.
 * Only when both pass does it ask LicenseLib for a license and store the returned info in a static
 * field shared by all instances.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;
using VidLibNet;

namespace GARNOTRO.Base
{
	public class License
	{
		static string company = "Dalremex Oy";

        /// <summary>
        /// Set only by CheckLicense, after the library check passes.
        /// </summary>
        public static LicenseInfo info;

		public enum LicensingSystems
		{
			LS_VM = 0x1,
			LS_NP = 0x2,
			LS_NP16 = 0x4,
			LS_ALL = 0x7FFFFFFF
		}
		
		[DllImport("mscoree.dll", CharSet = CharSet.Unicode)]
		static extern bool StrongNameSignatureVerificationEx(string wszFilePath, bool fForceVerification, ref bool pfWasVerified);

		/// <summary>
		/// Loads the assembly at the path and compares its public key token byte by byte; a missing
		/// file or a non-.NET image yields false instead of throwing.
		/// </summary>
		public static bool CheckToken(string assembly, Byte[] expectedToken)
		{
			try
			{
				Assembly signedAssembly = Assembly.LoadFrom(assembly);                              
				Byte[] signature = signedAssembly.GetName().GetPublicKeyToken();
				if (signature.Length != expectedToken.Length)
					return false;
				for (int i = 0; i < signature.Length; i++)
					if (signature[i] != expectedToken[i])
						return false;
				return true;
			}
			catch(FileNotFoundException)
			{
				return false;
			}
			catch(BadImageFormatException)
			{
				return false;
			}
		}

		bool CheckLicensingSystemState()
		{
			bool forceVerification = false;
			Assembly thisAssembly = Assembly.GetExecutingAssembly();
			string path = Path.Combine(Path.GetDirectoryName(thisAssembly.Location), "LicenseLib.dll");

			bool verified = StrongNameSignatureVerificationEx(path, forceVerification, ref forceVerification);

			// Verification with the token indicates whether the LicenseLib.dll has been replaced.
			Byte[] dalremexPublicToken = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
			bool tokenOK = CheckToken(path, dalremexPublicToken);
			// Only a matching token together with a verified signature returns true; every other
			// combination returns false.
			if ( tokenOK && verified && forceVerification)
				return true;
			if ( tokenOK && verified && !forceVerification)
				return true;
			if (tokenOK && !verified)
				return false;
			return false;

		}

		public bool CheckLicense(string app, string ver)
		{
			if (!CheckLicensingSystemState())
				return false;
			else
			{
				int license = LicenseLib.CheckLicense(company, app, ver, false, false, null, "1.0", "", 1);
				info = LicenseLib.GetLicenseInfo();
				// Any nonzero result from LicenseLib counts as licensed.
				return (license != 0);
			}
		}
		
	}
}
