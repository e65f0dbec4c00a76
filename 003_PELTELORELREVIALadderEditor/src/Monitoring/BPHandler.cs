/*
 * Picks the breakpoint image and a layer number for a ladder element while monitoring.
 * BPImageForElement asks the breakpoint manager for the breakpoints of the online application and
 * of the object named by the project locus. It resolves the element through
 * GetEffectiveObjectForBreakpointPath and matches breakpoints by the id part of their position.
 * The shared possible-breakpoint image is returned when the element exists but no breakpoint
 * matches.
 */
using System.Drawing;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObjectAP;
using PELTELOR.ElreVia.Breakpoints;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ELREVIA.LadderEditor.Monitoring
{
    /// <summary>
    /// Handles the breakpoints in the ladder editor.
    /// </summary>
    public sealed class BPHandler
    {
        /// <summary>
        /// Built once when the type is initialized, and the same instance goes to every caller of
        /// BPImageForElement that finds no matching breakpoint.
        /// </summary>
        public static readonly Image IMAGE_POSSIBLEBP = InitImages();
        private readonly IIdentificationModel _identModel;
        private readonly Locus _projectLocus;
        private OnlineState _onlineState;

        private static Image InitImages()
        {
            return Bitmap.FromHicon(Resource.PossibleBreakpoint.Handle);
        }
        
        public BPHandler(OnlineState onlineState, IIdentificationModel identModel, Locus projectLocus)
        {
            _onlineState = onlineState;
            _identModel = identModel;
            _projectLocus = projectLocus;
        }

        internal Image BPImageForElement(ILadderPath path, out int imageLayer)
        {
            var image = IMAGE_POSSIBLEBP;
            // The layer ends in the range 0..3: it stays 0 with no breakpoint, gets +1 when one is
            // found, +1 if it is enabled and +1 if it is hit. For example, an enabled breakpoint
            // that is hit gives 3, and a disabled one that is not hit gives 1.
            imageLayer = 0;
            IBPManager7 manager = APEnvironment.BPMgr;
            IBP[] breakpoints = manager.GetBreakpoints(_onlineState.OnlineApplication, _projectLocus.ProjectHandle, _projectLocus.ObjectGuid);
            IBP foundBreakpoint = null;

            long elementId;
            var obj = GetEffectiveObjectForBreakpointPath(path, out elementId);
            // With no object at the resolved path the result is null, not the possible-breakpoint
            // image that is returned when the object exists but has no breakpoint.
            if (obj == null) {
                return null;
            }

            if (breakpoints != null)
            {
                foreach (IBP bp in breakpoints) {
                    long id;
                    short offset;
                    // Only the id half of the split position is compared and the offset is
                    // ignored, so the first breakpoint carrying the element's id wins.
                    PositionHelper.SplitPosition(bp.Position, out id, out offset);
                    if (id == elementId)
                    {
                        foundBreakpoint = bp;
                        break;
                    }
                }
            }

            if (foundBreakpoint != null)
            {
                image = ((IBPManager3)manager).CreateBreakpointHelper().GetBreakpointImage(foundBreakpoint);
                imageLayer++;
                if (foundBreakpoint.IsEnabled)
                {
                    imageLayer++;
                }
                if (foundBreakpoint.IsHit)
                {
                    imageLayer++;
                }
            }
            return image;
        }

        internal object GetEffectiveObjectForBreakpointPath(ILadderPath path, out long positionId)
        {
            // The object is looked up at path.WithoutPart() rather than at path itself. positionId
            // is 0 when no object is found.
            ILadderPath parent = path.WithoutPart();
            var obj = _identModel.GetObject(parent);
            positionId = obj != null ? _identModel.GetPositionId(obj) : 0;
            return obj;
        }
    }
}
