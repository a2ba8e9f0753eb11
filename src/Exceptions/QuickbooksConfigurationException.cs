/*
 * Exception for a QuickBooks configuration problem, carrying a message.
 */
using System;

namespace DalbeVik.Exceptions {
    [Serializable]
    internal class QuickbooksConfigurationException : Exception {
        public QuickbooksConfigurationException(string message) : base(message) { }
    }
}
