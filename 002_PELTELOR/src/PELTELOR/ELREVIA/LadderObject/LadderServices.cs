/*
 * Holds process-wide services in static settable properties that ladder object code reads. The
 * three external services have no initializer, so they stay null until
 * LadderObjectExternalServiceRegistry assigns them. The internal services get default
 * implementations before first use, and any of them can be replaced by assignment.
 */
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.LanguageModel;
using PELTELOR.ELREVIA.LadderObject.Diff;
using PELTELOR.ELREVIA.LadderObject.Modification;
using PELTELOR.ELREVIA.LadderObject.PlcOpenXml;
using PELTELOR.ELREVIA.LadderObject.Serialization;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject
{
    /// <summary>
    /// These are plain static auto-properties with no synchronization. An assignment replaces the
    /// service for every caller in the process.
    /// </summary>
    public static class LadderServices
    {
        // all 'external' services:

        public static ISymbolInformationService SymbolInformation { get; set; }
        public static IBreakpointInformationService BreakpointInformation { get; set; }
        public static ILanguageModelBuilderFactory LanguageModelBuilderFactory { get; set; }

        // all 'internal' services:

        public static ILadderVisitorService Visitor { get; set; } = new VisitorService();
        public static IIdentificationService Identification { get; set; } = new IdentificationService();
        public static ISerializationService Serialization { get; set; } = new JsonSerializationService();
        public static IDiffService Diff { get; set; } = new DiffService();
        public static IPlcOpenXmlService PlcOpenXml { get; set; } = new PlcOpenXmlService();
        public static INormalizationService Normalization { get; set; } = new NormalizationService();
        /// <summary>
        /// This property is typed as the concrete class rather than an interface, so a replacement
        /// must be this class or a subclass of it.
        /// </summary>
        public static BlockSequentializationService Sequentializing { get; set; } = new BlockSequentializationService();
    }
}
