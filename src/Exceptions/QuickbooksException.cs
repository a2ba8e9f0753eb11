using System;

namespace DalbeVik.Exceptions {
    /// <summary>
    /// A request that QuickBooks answered with an error status.
    /// </summary>
    [Serializable]
    internal class QuickbooksException : Exception {
        public QuickbooksException(int statusCode, string statusMessage) : base(statusMessage) {
            StatusCode = statusCode;
            StatusMessage = statusMessage;
        }

        public int StatusCode { get; }
        public string StatusMessage { get; }
    }
}
