// Stand-in for Google Play services' com.google.android.gms.common.api types GoogleApiClient, PendingResult and Status (named by src/Com; unused).
namespace Com.Google.Android.Gms.Common.Api
{
    /// <summary>The connection to Google Play services.</summary>
    public class GoogleApiClient
    {
    }

    /// <summary>The result of a call, given later.</summary>
    public class PendingResult<R>
    {
    }

    /// <summary>The status of a call's result.</summary>
    public class Status
    {
    }
}
