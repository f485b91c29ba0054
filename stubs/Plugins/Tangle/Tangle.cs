// Stand-in for Unity IAP's generated GooglePlayTangle/AppleTangle: the store keys are hidden data, so Data() returns an empty byte[]; nothing decodes or replaces them.
namespace UnityEngine.Purchasing.Security
{
	public class GooglePlayTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}

	public class AppleTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}
}
