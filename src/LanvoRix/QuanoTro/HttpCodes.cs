/*
 * Holds status 200, which ApiRequest compares each reply's code against.
 */
namespace LanvoRix.QuanoTro
{
	public static class HttpCodes
	{
		public const int HTTP_OK = 200;
	}
}
