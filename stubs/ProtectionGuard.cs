// Stand-in for the string-protection runtime that the build is not given. It decodes nothing:
// each argument is handed back as written.
namespace Licensing.StringDecoder
{
	public class ProtectionGuard
	{
		public static string DecodeBase64(string text)
		{
			return text;
		}
	}
}

namespace Licensing
{
	/// <summary>
	/// The same stand-in under the name that ProjectApplication and MSProject use.
	/// </summary>
	public class ProtectionGuard : StringDecoder.ProtectionGuard
	{
	}
}
