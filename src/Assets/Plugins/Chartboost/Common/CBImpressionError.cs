/*
 * Enumerates impression error codes; explicit 10 and 8 make NoHostActivity equal 9.
 */
namespace ChartboostSDK
{
	public enum CBImpressionError
	{
		Internal = 0,
		InternetUnavailable,
		TooManyConnections,
		WrongOrientation,
		FirstSessionInterstitialsDisabled,
		NetworkFailure,
		NoAdFound,
		UserCancellation = 10,
		ImpressionAlreadyVisible = 8,
		NoHostActivity,
	}
}
