/*
 * Exception that carries a QuickBooks code and its description when that code cannot be found.
 */
using System;

namespace DalbeVik.Exceptions {
    [Serializable]
    internal class MissingQuickbooksCodeException : Exception {
        public MissingQuickbooksCodeException(string quickbooksCode, string descriptionOfCode) {
            QuickbooksCode = quickbooksCode;
            DescriptionOfCode = descriptionOfCode;
        }

        public string QuickbooksCode { get; }
        public string DescriptionOfCode { get; }
    }
}
