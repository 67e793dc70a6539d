/*
 * Holds two numbered sets of URL, user, password and token strings as static fields shared
 * process-wide, each null until assigned.
 */
namespace IxtaLia
{
	public class KaseyaAPIAuthentVars
	{
		public static string renvitecUrl1;
		public static string renvitecUser1;
		public static string renvitecPassword1;
		public static string renvitecUrl2;
		public static string renvitecUser2;
		public static string renvitecPassword2;
		public static string renvitecToken1;
		public static string renvitecTokenAuth1;
		public static string renvitecToken2;
		public static string renvitecTokenAuth2;
	}
}
