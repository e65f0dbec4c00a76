/*
 * Holds the guids of six Edit menu commands: undo, redo, cut, copy and paste, plus delete.
 */
using System;

namespace PELTELOR.ELREVIA.LadderEditor
{
    /// <summary>
    /// The IDE's standard commands of the Edit menu that the editor answers.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Being static readonly rather than const, each Guid is parsed from its string once, when
        /// the class is first used, and callers compare it by value.
        /// </summary>
        public static readonly Guid GUID_EDITUNDO = new Guid("{9A3D1F26-3D1B-4C7E-9C44-0F1A7C8B2E01}");
        public static readonly Guid GUID_EDITREDO = new Guid("{9A3D1F26-3D1B-4C7E-9C44-0F1A7C8B2E02}");
        public static readonly Guid GUID_EDITCUT = new Guid("{9A3D1F26-3D1B-4C7E-9C44-0F1A7C8B2E03}");
        public static readonly Guid GUID_EDITCOPY = new Guid("{9A3D1F26-3D1B-4C7E-9C44-0F1A7C8B2E04}");
        public static readonly Guid GUID_EDITPASTE = new Guid("{9A3D1F26-3D1B-4C7E-9C44-0F1A7C8B2E05}");
        public static readonly Guid GUID_EDITDELETE = new Guid("{9A3D1F26-3D1B-4C7E-9C44-0F1A7C8B2E06}");
    }
}
