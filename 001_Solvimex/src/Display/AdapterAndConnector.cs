/*
 * Pairs an adapter ID with an output connector type, with operators that compare two pairs by both
 * fields.
 */
using Solvimex.Display;

namespace Solvimex.Display
{
    /// <summary>
    /// アダプタと出力コネクタ
    /// </summary>

    struct AdapterAndConnector
    {
        public uint AdapterID;
        public OutputTechnology OutputConnector;
        public AdapterAndConnector(uint a, OutputTechnology o)
        {
            AdapterID = a;
            OutputConnector = o;
        }

        /// <summary>
        /// Two pairs are equal only when both the adapter ID and the connector match; != is defined
        /// as the negation of this.
        /// </summary>
        public static bool operator ==(AdapterAndConnector a, AdapterAndConnector b)
        {
            if ((a.AdapterID == b.AdapterID) && (a.OutputConnector == b.OutputConnector))
            {
                return true;
            }
            return false;
        }

        public static bool operator !=(AdapterAndConnector a, AdapterAndConnector b)
        {
            return !(a == b);
        }
    }
}
