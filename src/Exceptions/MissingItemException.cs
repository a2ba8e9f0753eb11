/*
 * Exception that carries the id of an item that could not be found.
 */
using System;

namespace DalbeVik.Exceptions {
    [Serializable]
    internal class MissingItemException : Exception {
        public MissingItemException(string itemId) {
            ItemId = itemId;
        }

        public string ItemId { get; }
    }
}
