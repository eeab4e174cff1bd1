// Stands in for the ledger program's COM type library (aPALedger): the advLedger interface the
// ledger reader calls once COM has activated the running ledger program. Activation goes through the
// program's CLSID, which only a machine with the ledger program installed has registered; Mono has
// no COM activation at all, so there the caller's fallback runs.
namespace aPALedger
{
    public interface advLedger
    {
        /// <summary>
        /// Attaches to the ledger program; the path of the ledger file it has open is then read from
        /// ConnectedDB.
        /// </summary>
        void Connect(ref string lbRetVal);

        string ConnectedDB { get; }
    }
}
