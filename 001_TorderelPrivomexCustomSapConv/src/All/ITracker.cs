/*
 * Contract for the protocol writer that MainEnvironment exposes as tracker.
 */
using Torderel.Privomex.Custom.CuteBase;

namespace Torderel.Privomex.Custom.SapConv.All
{
    public interface ITracker
    {
        int SessionId { get; set; }
        string Bereich { get; set; }
        int BeraterNr { get; set; }
        int MandantNr { get; set; }
        int PersonalNr { get; set; }
        string GueltigAbYmd { get; set; }
        string HerkunftSatzId { get; set; }
        string HerkunftTabelle { get; set; }
        string HerkunftSpalte { get; set; }
        string HerkunftXmlElement { get; set; }
        string HerkunftXmlPfad { get; set; }

        /// <summary>
        /// setTrack sets the context copied into every following entry; setEmpty clears it and, in
        /// Tracker, also resets CountWarnings and CountErrors.
        /// </summary>
        void setEmpty();
        void setTrack(int sessionId, string bereich, int beraterNr, int mandantNr, int persNr, string gueltigAbYmd);
        /// <summary>
        /// Overloads without a Facility use the implementation's default facility, the one taking
        /// only msg also its default severity; the errVal overloads add either database or XML
        /// origin details.
        /// </summary>
        void addTrack(string msg);
        void addAudit(string msg);
        void addTrack(Severity grad, string msg);
        void addTrack(Facility ziel, Severity grad, string msg);
        void addTrack(Severity grad, string msg, string errVal, int recId, string srcTbl, string srcCol);
        void addTrack(Facility ziel, Severity grad, string msg, string errVal, int recId, string srcTbl, string srcCol);
        void addTrack(Severity grad, string msg, string errVal, string xmlNode, string xmlPath);
        void addTrack(Facility ziel, Severity grad, string msg, string errVal, string xmlNode, string xmlPath);

        /// <summary>
        /// Count only stored entries of severity WARNING and ERROR.
        /// </summary>
        int CountWarnings { get; }
        int CountErrors { get; }
    }
}
