using UnityEngine;

namespace Com.Google.Android.Gms.Common.Api
{
    // Class (ClassTypeBuilder), nested classes = true, package = com.google.android.gms.common.api
    public interface Result
    {
        /// <summary>
        /// Every result exposes a status, so callers can check success before reading data.
        /// </summary>
        Status getStatus();
    }
}
