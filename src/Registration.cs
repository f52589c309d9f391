using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace Album_Manager
{
	/// <summary>
	/// A registration key is the RSA signature (SHA1, PKCS#1 v1.5) of the registered name,
	/// base64-encoded. Only the public key is held here; it verifies keys and cannot make them.
	/// </summary>
	public class Registration
	{
		public const int UnregisteredVideoLimit = 3;

		private const string PublicKey = "<RSAKeyValue><Modulus>xao1nK3T0+iSHGjq5NByR+jw/j3XubxAaiaMKBi8FKUU/bG5PG2cbKGfQY+X/uzEHHk0krbJWWMJ8dgc++WF/N7KJEZBzoc7Lzf+xkxPL3VCqfTWkvMiXWNuXjiWZ7GSU156QHrl3kF7VL5mKFFdESPxstc8OaGekSkugLfew+k=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

		public static bool registered = false;

		public static void ReadRegistration()
		{
			registered = KeyIsValid(Preferences.Preference("RegistrationName"), Preferences.Preference("RegistrationKey"));
		}

		public static bool KeyIsValid(string name, string key)
		{
			if (name == null || name == "" || key == null || key == "") return false;

			try
			{
				using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
				{
					rsa.FromXmlString(PublicKey);
					return rsa.VerifyData(Encoding.UTF8.GetBytes(name), "SHA1", Convert.FromBase64String(key));
				}
			}
			catch (Exception)
			{
				// Not base64, or not a signature of the key's size.
				return false;
			}
		}

		public static bool CheckIfAtConditionLimit()
		{
			return !registered && MainForm.mainForm.NumberOfVideos() >= UnregisteredVideoLimit;
		}

		public static void DisplayRegistrationInstructions()
		{
			MessageBox.Show("An unregistered copy of Album Manager keeps at most " + UnregisteredVideoLimit + " videos. To add more, enter your registration key under Help > Register.", "Registration", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
	}
}
