namespace PELTELOR.ELREVIA.LadderEditor
{
    /// <summary>
    /// The options of the LD editor, as the IDE's option pages set them. A change is announced
    /// through the IDE's option storage under OptionKey.Name.
    /// </summary>
    public static class OptionsHelper
    {
        public static class OptionKey
        {
            public const string Name = "LadderEditor";
        }

        public static bool ShowOperandAddresses { get; set; } = true;

        public static bool ShowOperandComments { get; set; } = true;

        public static bool ShowOperandSymbolComments { get; set; } = true;

        public static int OperandMaxAvgCharsPerLine { get; set; } = 20;

        public static int OperandMaxLineCount { get; set; } = 3;

        public static bool ShowNetworkTitle { get; set; } = true;

        public static bool ShowNetworkComment { get; set; } = true;

        public static bool ShowNetworkSeparators { get; set; } = true;

        public static bool ShowIcon { get; set; } = true;

        public static bool InsertBlocksWithEnEno { get; set; }

        public static int MonitoringFloatPrecision { get; set; } = 6;

        public static int MonitoringStringLength { get; set; } = 40;
    }

    /// <summary>
    /// The IDE's online options: how monitored integers are shown (0 binary, 2 hexadecimal,
    /// anything else decimal).
    /// </summary>
    public static class OnlineOptionsHelper
    {
        public static int DisplayMode { get; set; } = 1;
    }

    /// <summary>
    /// The IDE's smart coding options.
    /// </summary>
    public static class SmartCodingOptionsHelper
    {
        public static bool EnableAutoDeclare { get; set; } = true;
    }
}
