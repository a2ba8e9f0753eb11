/*
 * Exception that carries a terms value that could not be found.
 */
using System;

namespace DalbeVik.Exceptions {
    [Serializable]
    internal class MissingTermsException : Exception {
        public MissingTermsException(string terms) {
            Terms = terms;
        }

        public string Terms { get; }
    }
}
