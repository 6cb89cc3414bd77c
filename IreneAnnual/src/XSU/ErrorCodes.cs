/*
 * Holds numeric server response codes and string error codes as constants. Each string equals its
 * constant's name split at capitals, upper-cased and joined by underscores. Because these are
 * const, their values are copied into calling code at compile time, so a changed value reaches
 * callers only when they are recompiled.
 */
namespace XSU
{
    static class ErrorCodes
    {
        // Server error responses
        internal const int Code4417 = 4417;
        internal const int Code3140 = 3140;
        internal const int Code5811 = 5811;
        internal const int Code1763 = 1763;
        internal const int Code6071 = 6071;
        internal const int Code8316 = 8316;

        // Client error codes
        internal const string NoFoundError = "NO_FOUND_ERROR";
        internal const string ArgumentsError = "ARGUMENTS_ERROR";
        internal const string BlockedError = "BLOCKED_ERROR";
        internal const string ExpiredError = "EXPIRED_ERROR";
        internal const string MaxActError = "MAX_ACT_ERROR";
        internal const string TrialUsedError = "TRIAL_USED_ERROR";
        internal const string InternalError = "INTERNAL_ERROR";
        internal const string ServerError = "SERVER_ERROR";

        // Other
        internal const string DatesMatchError = "DATES_MATCH_ERROR";
        internal const string AlreadyVerifiedError = "ALREADY_VERIFIED_ERROR";
        internal const string NoSfidfError = "NO_SFIDF_ERROR";
    }
}
