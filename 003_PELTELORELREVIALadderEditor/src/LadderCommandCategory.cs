using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderEditor
{
    /// <summary>
    /// The command category under which the IDE lists the LD editor's commands.
    /// </summary>
    [TypeGuid("{5C0B1E7A-8F3D-4A52-9B6E-2D4C7A1F9E30}")]
    public static class LadderCommandCategory
    {
        public static readonly Guid TypeGuid = new Guid("{5C0B1E7A-8F3D-4A52-9B6E-2D4C7A1F9E30}");
    }
}
