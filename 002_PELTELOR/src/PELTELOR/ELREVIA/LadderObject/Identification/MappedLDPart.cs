/*
 * Each enum lists the parts of one kind of ladder object that can be mapped, such as pins, text
 * areas or the regions before, above and below it. Every enum is stored as ushort and starts with
 * None as its zero default.
 */
namespace PELTELOR.ELREVIA.LadderObject.Identification
{
    /// <summary>
    /// Block parts include its type, inner area, bitmap, surrounding regions and a monitoring
    /// breakpoint.
    /// </summary>
    public enum BlockMappedLDPart : ushort
    {
        None,
        BlockType,
        BlockInner,
        BlockBitmap,
        Above,
        Below,
        MonitoringBreakpoint
    }

    public enum ContactLikeMappedLDPart : ushort
    {
        None,
        Before,
        Above,
        Below
    }

    /// <summary>
    /// Input variables expose no part besides None.
    /// </summary>
    public enum InVariableMappedLDPart : ushort
    {
        None
    }

    public enum InputMappedLDPart : ushort
    {
        None,
        BlockInput,
        BlockInputPinName,
        Before
    }

    public enum JumpMappedLDPart : ushort
    {
        None,
        JumpTarget,
        Before,
        Above,
        Below
    }

    /// <summary>
    /// The data model and sequences share the same two values, None and Last.
    /// </summary>
    public enum LadderDataModelMappedLDPart : ushort
    {
        None,
        Last
    }

    /// <summary>
    /// Network parts cover its number, title, comment, label, symbol area, power rail and a
    /// monitoring breakpoint.
    /// </summary>
    public enum NetworkMappedLDPart : ushort
    {
        None,
        NetworkNumber,
        NetworkTitle,
        NetworkComment,
        NetworkLabel,
        NetworkSymbolArea,
        NetworkPowerRail,
        Before,
        MonitoringBreakpoint
    }

    public enum OperandMappedLDPart : ushort
    {
        None,
        OperandSymbol,
        OperandExpression,
        OperandComment,
        OperandSymbolComment,
        OperandAddress,
        MonitoringText,
        MonitoringBreakpoint
    }

    public enum OutVariableMappedLDPart : ushort
    {
        None,
        Before,
        Above,
        Below
    }

    public enum OutputMappedLDPart : ushort
    {
        None,
        BlockOutput,
        BlockOutputPinName,
        Before
    }

    public enum ParallelsMappedLDPart : ushort
    {
        None,
        Before,
        MonitoringBreakpoint
    }

    public enum ReturnMappedLDPart : ushort
    {
        None,
        ReturnText,
        Before,
        Above,
        Below
    }

    public enum SequenceMappedLDPart : ushort
    {
        None,
        Last
    }

    public enum StructuredTextBlockMappedLDPart : ushort
    {
        None,
        BlockSTCode,
        Above,
        Below
    }
} // namespace PELTELOR.ELREVIA.LadderObject.Identification
