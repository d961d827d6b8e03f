/*
 * Declares the provider calls KNmPigce forwards over WCF; except AS_Execute, each rebuilds the
 * channel and retries once after a lost connection.
 */
namespace Midas {

    #pragma warning disable 1591

    public interface IAppServer { // {44FC36E8-97F7-11D5-8097-00C04763916F}

        object  AS_ApplyUpdates(string ProviderName, object Delta,
                                int MaxErrors, out int ErrorCount,
                                ref object OwnerData);

        /// <summary>
        /// KNmPigce sends a non-array Params as a one-element array, DBNull as an empty string, and
        /// sets Params to an empty string after each successful call.
        /// </summary>
        object  AS_GetRecords(string ProviderName, int Count,
                                out int RecsOut, int Options,
                                string CommandText, ref object Params,
                                ref object OwnerData);

        object  AS_DataRequest(string ProviderName,
                               object Data);

        object  AS_GetProviderNames();

        object  AS_GetParams(string ProviderName, ref object OwnerData);

        object  AS_RowRequest(string ProviderName, object Row,
                              int RequestType, ref object OwnerData);

        void    AS_Execute(string ProviderName, string CommandText,
                           ref object Params, ref object OwnerData);
    }

    #pragma warning restore 1591

}
