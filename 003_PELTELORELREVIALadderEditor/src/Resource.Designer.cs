using System.Drawing;
using System.Globalization;
using System.Resources;

namespace PELTELOR.ELREVIA.LadderEditor
{
    /// <summary>
    /// The editor's strings, from Resource.resx, and its icons. The art of the icons is missing,
    /// so each is a blank placeholder.
    /// </summary>
    internal static class Resource
    {
        private static ResourceManager s_resourceManager;

        internal static ResourceManager ResourceManager =>
            s_resourceManager ?? (s_resourceManager = new ResourceManager("PELTELOR.ELREVIA.LadderEditor.Resource", typeof(Resource).Assembly));

        internal static CultureInfo Culture { get; set; }

        private static string GetString(string name) => ResourceManager.GetString(name, Culture);

        private static Icon Blank(int size)
        {
            using (var bitmap = new Bitmap(size, size))
            {
                return Icon.FromHandle(bitmap.GetHicon());
            }
        }

        internal static Icon LD2Small { get; } = Blank(16);

        internal static Icon LDUpdateParamSmall { get; } = Blank(16);

        internal static Icon LDRemoveUnusedParamSmall { get; } = Blank(16);

        internal static Icon PossibleBreakpoint { get; } = Blank(16);

        internal static string CommandName_SwitchEdgeDetection => GetString("CommandName_SwitchEdgeDetection");

        internal static string CommandName_SwitchStorageModifier => GetString("CommandName_SwitchStorageModifier");

        internal static string CommandName_UpdateParameters => GetString("CommandName_UpdateParameters");

        internal static string CommandName_RemoveUnusedPins => GetString("CommandName_RemoveUnusedPins");

        internal static string CommandName_LegacyConversion => GetString("CommandName_LegacyConversion");

        internal static string ToolBoxCategory_Name => GetString("ToolBoxCategory_Name");

        internal static string ToolBoxCategory_Description => GetString("ToolBoxCategory_Description");

        internal static string LegacyConversion_Success => GetString("LegacyConversion_Success");

        internal static string LegacyConversion_Error => GetString("LegacyConversion_Error");

        internal static string Monitoring_Unforce => GetString("Monitoring_Unforce");

        internal static string Monitoring_UnforceAndRestore => GetString("Monitoring_UnforceAndRestore");

        internal static string Error_CouldNotPrepareOrForceConstants => GetString("Error_CouldNotPrepareOrForceConstants");

        internal static string Error_CouldNotForceEnum => GetString("Error_CouldNotForceEnum");

        internal static string Error_CouldNotForceInvalid => GetString("Error_CouldNotForceInvalid");

        internal static string Error_WrongValueType_0 => GetString("Error_WrongValueType_0");
    }
}
