/*
 * Immutable key/value pair, with both strings fixed when it is constructed.
 */
namespace DalbeVik.Http {
    public class NvPair {
        public NvPair(string pairKey, string pairValue) {
            PairKey = pairKey;
            PairValue = pairValue;
        }

        public string PairKey { get; }

        public string PairValue { get; }
    }
}
