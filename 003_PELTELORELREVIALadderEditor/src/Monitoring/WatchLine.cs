/*
 * Builds and paints the highlighted wire of a monitored boolean ladder variable. Activate seeds a
 * start rectangle. RegisterPathIfNew then appends each drawn GraphicsPath segment whose first
 * point lies in the current end area or in a parallel-branch area, and records a small area around
 * its last point. Activate must run before segments are registered or painted; while inactive,
 * both are ignored. Suspend disposes the accumulated path and clears all areas.
 * PaintMonitoringLine strokes the collected path with the true or false pen from the current
 * value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ELREVIA.LadderObject.Identification;
using System.Linq;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ELREVIA.LadderEditor.Monitoring;

namespace PELTELOR.ELREVIA.LadderEditor.Monitoring
{
    /// <summary>
    /// Used for monitoring.
    /// </summary>
    public class WatchLine
    {
        #region Attributes

        private readonly ILadderPath _ladderPath = null;
        private readonly IVarRef _varRef = null;
        private readonly IOnlineVarRef _onlineVarRef = null;
        private MonitoringVariableParams _monParams;
        private GraphicsPath _totalPath;
        private readonly List<RectangleF> _endAreas = new List<RectangleF>();
        private readonly List<RectangleF> _parallelEndAreas = new List<RectangleF>();
        private readonly List<RectangleF> _parallelStartAreas = new List<RectangleF>();
        private readonly IConverterToIEC _converter = null;
        /// <summary>
        /// Half-size of the 2x2 area placed around each segment end, so a following segment may
        /// start up to about one unit away.
        /// </summary>
        private const int PATH_END_TOLERANCE = 1;
        private bool _isActive;

        #endregion

        #region Constructors

        /// <summary>
        /// Offline form: no online reference and no converter are stored.
        /// </summary>
        public WatchLine(ILadderPath path, IVarRef varRef, MonitoringVariableParams wbParams)
        {
            _ladderPath = path ?? throw new ArgumentNullException("path");
            _varRef = varRef ?? throw new ArgumentNullException("varRef");
            _monParams = wbParams;
        }

        public WatchLine(ILadderPath path, IVarRef varRef, IOnlineVarRef onlineVarRef, MonitoringVariableParams monParams, DisplayMode displayMode)
        {
            _ladderPath = path ?? throw new ArgumentNullException("path");
            _varRef = varRef ?? throw new ArgumentNullException("varRef");
            _onlineVarRef = onlineVarRef ?? throw new ArgumentNullException("onlineVarRef");
            _monParams = monParams;
            DisplayMode mode = MonitoringHelper.GetEffectiveDisplayMode(displayMode, VarRef);
            _converter = MonitoringHelper.GetConverter(mode);
        }

        #endregion

        #region public

        /// <summary>
        /// The path and area lists are rebuilt only when the line is inactive or forceReinit is
        /// set. Otherwise segments collected earlier are kept. Monitoring of the online reference
        /// resumes in either case.
        /// </summary>
        public void Activate(RectangleF startRect, bool forceReinit)
        {
            if (!_isActive || forceReinit)
            {
                _totalPath = new GraphicsPath();
                _endAreas.Clear();
                _parallelEndAreas.Clear();
                _parallelStartAreas.Clear();
                CurrentEndArea = startRect;
                _endAreas.Add(CurrentEndArea);
            }
            if (OnlineVarRef != null)
            {
                OnlineVarRef.ResumeMonitoring();
            }
            _isActive = true;
        }

        /// <summary>
        /// skipOnlineVarRef lets the caller clear the drawn line while leaving online monitoring
        /// running. The disposed path is replaced on the next Activate, because _isActive is now
        /// false.
        /// </summary>
        public void Suspend(bool skipOnlineVarRef)
        {
            if (!skipOnlineVarRef)
            {
                if (OnlineVarRef != null)
                {
                    OnlineVarRef.SuspendMonitoring();
                }
            }
            CurrentEndArea = RectangleF.Empty;
            if (_totalPath != null)
            {
                _totalPath.Dispose();
            }
            _parallelEndAreas.Clear();
            _parallelStartAreas.Clear();
            _endAreas.Clear();
            _isActive = false;
        }
        
        private RectangleF CurrentEndArea
        {
            get;
            set;
        }
        
        /// <summary>
        /// Hit test only against the small end areas recorded for segment ends and the start
        /// rectangle, not along the segments themselves.
        /// </summary>
        internal bool IsPartOfMonitoredLine(PointF pointToCheck)
        {
            if (_endAreas.Any(area => area.Contains(pointToCheck)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Property, returns the LadderPath.
        /// </summary>
        public ILadderPath Path
        {
            get { return _ladderPath; }
        }

        public IOnlineVarRef OnlineVarRef
        {
            get { return _onlineVarRef; }
        }

        internal IVarRef VarRef
        {
            get { return _varRef; }
        }

        #region Path

        internal void RegisterPathIfNew(GraphicsPath path, bool isParallel)
        {
            // The path must contain at least one point; it is read before the active check.
            PointF firstPoint = path.PathPoints[0];
            if (!_isActive)
            {
                return;
            }
            // Every parallel segment adds a 2x2 start area around its first point unless one
            // already contains that point.
            if (isParallel && !_parallelStartAreas.Any(x => x.Contains(firstPoint)))
            {
                _parallelStartAreas.Add(new RectangleF(firstPoint.X - 1, firstPoint.Y - 1, 2, 2));
            }
            // Continues the main chain. Example: a segment ending at (50, 20) gives area (49, 19,
            // 2, 2). A next segment starting at (50.5, 20) is appended; one starting at (51, 20)
            // is not, because RectangleF.Contains excludes the right edge.
            if (CurrentEndArea.Contains(firstPoint))
            {
                PointF lastPoint = path.PathPoints[path.PointCount - 1];
                _totalPath.AddPath(path, false);
                CurrentEndArea = new RectangleF(lastPoint.X - PATH_END_TOLERANCE, lastPoint.Y - PATH_END_TOLERANCE, 2, 2);
                _endAreas.Add(CurrentEndArea);
            }
            HandleParelells(path, firstPoint);
        }
        
        /// <summary>
        /// The first loop starts a branch from any parallel start area holding the segment's first
        /// point and records its end as a parallel end. The second loop extends a branch whose
        /// current end holds that point, replacing the stored end with the new one.
        /// </summary>
        private void HandleParelells(GraphicsPath path, PointF firstPoint)
        {
            for (int i = 0; i < _parallelStartAreas.Count; i++)
            {
                RectangleF startArea = _parallelStartAreas[i];
                if (startArea.Contains(firstPoint))
                {
                    PointF lastPoint = path.PathPoints[path.PointCount - 1];
                    _totalPath.AddPath(path, false);
                    RectangleF rect = new RectangleF(lastPoint.X - PATH_END_TOLERANCE, lastPoint.Y - PATH_END_TOLERANCE, 2, 2);
                    _endAreas.Add(rect);
                    _parallelEndAreas.Add(rect);
                }
            }
            for (int i = 0; i < _parallelEndAreas.Count; i++)
            {
                if (_parallelEndAreas[i].Contains(firstPoint))
                {
                    PointF lastPoint = path.PathPoints[path.PointCount - 1];
                    _totalPath.AddPath(path, false);
                    RectangleF rect = new RectangleF(lastPoint.X - PATH_END_TOLERANCE, lastPoint.Y - PATH_END_TOLERANCE, 2, 2);
                    _endAreas.Add(rect);
                    _parallelEndAreas[i] = rect;
                }
            }
        }

        #endregion

        public bool PaintMonitoringLine(Graphics gfx, MonitoringPaintParams watchParams)
        {
            if (gfx == null)
            {
                throw new ArgumentNullException("gfx");
            }
            if (!_isActive)
            {
                return false;
            }
            
            if (!MonitoringHelper.GetMonitoringDetails(VarRef, OnlineVarRef, _converter, ref _monParams))
            {
                return false;
            }

            // Only boolean values are drawn; any other value returns false without painting.
            if (!MonitoringHelper.IsBoolMonValue(_monParams.MonitoringValue, out bool isTrue))
            {
                return false;
            }

            Pen p = isTrue ? watchParams.BoolTruePen : watchParams.BoolFalsePen;

            gfx.DrawPath(p, _totalPath);

            return true;
        }
        
        #endregion
    }

    /// <summary>
    /// Represents watch of a link on a line element (empty cell).
    /// </summary>
    public class LiteralWatchLine : WatchLine
    {
        /// <summary>
        /// Only the offline constructor is offered, so a literal watch line has no online reference
        /// and no converter.
        /// </summary>
        public LiteralWatchLine(ILadderPath path, IVarRef varRef, MonitoringVariableParams wbParams) : 
            base(path, varRef, wbParams)
        {
        }
    }
}
