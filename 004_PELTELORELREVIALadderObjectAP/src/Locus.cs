using System;
using PELTELOR.ELREVIA.LadderObject;

namespace PELTELOR.ELREVIA
{
    /// <summary>
    /// Names an object of a project, or an application of a project, for the services that resolve
    /// symbols, breakpoints and monitoring in it.
    /// </summary>
    public sealed class Locus : ILocus
    {
        public Locus(int projectHandle, Guid objectGuid)
        {
            ProjectHandle = projectHandle;
            ObjectGuid = objectGuid;
        }

        public int ProjectHandle { get; }

        public Guid ObjectGuid { get; }
    }
}
