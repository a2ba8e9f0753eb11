using QBFC13Lib;

namespace DalbeVik.DalbeVikQB
{
    /// <summary>
    ///     Reading QuickBooks answers: a response that failed carries no detail.
    /// </summary>
    internal static class QuickbooksResponses
    {
        /// <summary>
        ///     The detail of the first response of the given type that did not fail, or null.
        /// </summary>
        public static object FirstDetail(IMsgSetResponse responseMsgSet, ENResponseType responseType)
        {
            IResponseList responseList = responseMsgSet?.ResponseList;
            if (responseList == null) return null;
            for (int i = 0; i < responseList.Count; i++)
            {
                IResponse response = responseList.GetAt(i);
                if (response.StatusCode < 0 || response.Detail == null) continue;
                if ((ENResponseType)response.Type.GetValue() == responseType) return response.Detail;
            }
            return null;
        }
    }
}
