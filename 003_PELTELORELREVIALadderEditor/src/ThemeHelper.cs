namespace PELTELOR.ELREVIA.LadderEditor
{
    /// <summary>
    /// The editor's link to the IDE's colour themes. The editor paints with its fixed colours, so
    /// there is nothing to hold yet.
    /// </summary>
    internal sealed class ThemeHelper
    {
    }
}
