using UnityEngine;

namespace Com.Google.Android.Gms.Common.Api
{
    //Java 1.5+ generic (interface, comparable, comparator)
    // Class (ClassTypeBuilder), nested classes = true, package = com.google.android.gms.common.api
    public interface ResultCallback<R> where R : Result
    {
        /// <summary>
        /// The constraint ties R to Result, so a callback can always read R's status.
        /// </summary>
        void onResult(R arg_Result_1);
    }
}
