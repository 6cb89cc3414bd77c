/*
 * Holds fixed numeric status codes and error code strings as compile-time constants for the
 * licensing code.
 */
namespace Licensing
{
	/// <summary>
	/// SuperUpdater constants.
	/// </summary>
	internal static class ErrorConstants
	{
		/// <summary>
		/// Each const is copied into the code that uses it at compile time, so a changed value only
		/// takes effect once that code is rebuilt.
		/// </summary>
		internal const int FirstStatusCode = 4417;
		internal const int SecondStatusCode = 3140;
		internal const int ThirdStatusCode = 5811;
		internal const int FourthStatusCode = 1763;

		internal const int FifthStatusCode = 6071;

		internal const int SixthStatusCode = 8316;

		// Error constants values
		internal const string NotFoundError = "NO_FOUND_ERROR";
		/// <summary>
		/// Every error code here is a distinct upper-case token ending in _ERROR.
		/// </summary>
		internal const string ArgumentsError = "ARGUMENTS_ERROR";
		internal const string BlockedError = "BLOCKED_ERROR";
		internal const string ExpiredError = "EXPIRED_ERROR";
		internal const string MaxActivationsError = "MAX_ACT_ERROR";
		internal const string TrialUsedError = "TRIAL_USED_ERROR";
		internal const string InternalError = "INTERNAL_ERROR";
		internal const string ServerError = "SERVER_ERROR";
		internal const string DatesMatchError = "DATES_MATCH_ERROR";
		internal const string AlreadyVerifiedError = "ALREADY_VERIFIED_ERROR";
		internal const string NoSfidfError = "NO_SFIDF_ERROR";
	}
}
