/*
 * Draws a live monitoring box for one ladder variable and handles the user's request to prepare a
 * new value for it. Paint, PaintEnEno and GetBooleanMonitoringValue each call
 * MonitoringHelper.GetMonitoringDetails first, which refreshes the shared _monParams; they use its
 * value, forced and constant flags only when that call succeeds. PrepareValue runs a chain of
 * checks, then picks one of two paths. Bool and Bit variables toggle the prepared value directly.
 * Other types go through the change/force value service, which may be called again until it
 * returns a value that can be assigned.
 */
using System;
using System.Drawing;
using PELTELOR.ElreVia;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ELREVIA.LadderEditor.Monitoring;

namespace PELTELOR.ELREVIA.LadderEditor.Monitoring
{
    public class WatchBox
    {
        #region attributes 

        private readonly ILadderPath _ladderPath = null;
        private readonly IVarRef _varRef = null;
        private readonly IOnlineVarRef _onlineVarRef = null;
        private readonly IConverterToIEC _converter = null;
        private MonitoringVariableParams _monParams;
        private readonly OnlineState _onlineState = null;
        /// <summary>
        /// Width of the "F"/"C" flag cell drawn to the left of the value text. Paint reserves this
        /// width only when the variable is forced or constant.
        /// </summary>
        const int flagwidth = 13;

        #endregion

        #region Constructors
        public WatchBox()
        {
        }
        /// <summary>
        /// Offline form: no online reference is stored and _converter stays null, so the helper
        /// receives a null converter.
        /// </summary>
        public WatchBox(ILadderPath path, IVarRef varRef, OnlineState onlineState, MonitoringVariableParams wbParams)
        {
            _ladderPath = path ?? throw new ArgumentNullException("path");
            _varRef = varRef ?? throw new ArgumentNullException("varRef");
            _onlineState = onlineState;
            _monParams = wbParams;
        }

        /// <summary>
        /// Online form. It chains to the offline constructor for path and varRef checks, then
        /// stores the online reference. It also chooses the value converter from the display mode
        /// after MonitoringHelper adjusts that mode for this variable.
        /// </summary>
        public WatchBox(ILadderPath path, IVarRef varRef, OnlineState onlineState, IOnlineVarRef onlineVarRef, DisplayMode displayMode, MonitoringVariableParams monParams)
            : this(path, varRef, onlineState, monParams)
        {
            _onlineVarRef = onlineVarRef ?? throw new ArgumentNullException("onlineVarRef");
            DisplayMode mode = MonitoringHelper.GetEffectiveDisplayMode(displayMode, VarRef);
            _converter = MonitoringHelper.GetConverter(mode);
        }

        #endregion

        #region public

        /// <summary>
        /// Property, returns the LadderPath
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

        public void Release()
        {
            // Marks the shared parameter object as released; IsReleased reads the same flag back.
            _monParams.Released = true;
        }

        public bool IsReleased()
        {
            return _monParams.Released;
        }

        /// <summary>
        /// Paints the Ladder WatchBox
        /// </summary>
        /// <param name="gfx">Graphics to paint into</param>
        /// <param name="rect">The rectangle, where the label of the WatchBox should be painted</param>
        public void Paint(Graphics gfx, RectangleF? rect, MonitoringPaintParams watchParams)
        {
            if (gfx == null)
            {
                throw new ArgumentNullException("gfx");
            }

            var sf = new StringFormat()
            {
                Alignment = StringAlignment.Near,
                LineAlignment = watchParams.StringFormat.LineAlignment,
                FormatFlags = StringFormatFlags.NoWrap
            };

            // When no monitoring details are available, nothing is drawn. This check comes before
            // rect.Value is read, so a null rect only throws once details exist.
            if (!MonitoringHelper.GetMonitoringDetails(VarRef, OnlineVarRef, _converter, ref _monParams))
            {
                return;
            }

            // The flag cell starts at the left edge of rect, is flagwidth wide and is as tall as
            // rect.
            RectangleF frect = new RectangleF(rect.Value.X, rect.Value.Y, flagwidth, rect.Value.Height);

            bool isBool = MonitoringHelper.IsBoolMonValue(_monParams.MonitoringValue, out bool isTrue);
            bool flagNeeded = _monParams.Forced || _monParams.Constant;
            int flagsize = flagNeeded ? flagwidth : 0;

            // The prepared value, and then "...", are appended before the text is measured. The
            // box width therefore covers the full displayed text.
            if (!string.IsNullOrEmpty(_monParams.PreparedValue))
            {
                _monParams.MonitoringValue = _monParams.MonitoringValue + _monParams.PreparedValue;
            }
            if (_monParams.MonitoringValueShortened || _monParams.PreparedValueShortened)
            {
                _monParams.MonitoringValue += "...";
            }
            SizeF textSize = gfx.MeasureString(_monParams.MonitoringValue, watchParams.MonitoringFont, -1, sf);
            PointF paintPoint = new PointF(flagNeeded ? frect.Right : frect.Left, frect.Y);
            // Flag and text are centred as one block when they fit. Example: rect width 100, text
            // width 40, flag 13 gives offset (100 - 53) / 2 = 23.5. The flag moves to X + 23.5 and
            // the text starts at X + 36.5. If they don't fit, both stay left-aligned.
            if (rect.Value.Width > textSize.Width + flagsize)
            {
                float offset = (rect.Value.Width - (textSize.Width + flagsize)) / 2;
                paintPoint.X += offset;
                frect.Offset(offset, 0);
            }
            // Forced takes precedence over constant, so only one flag is drawn even when both are
            // set.
            if (_monParams.Forced)
            {
                gfx.FillRectangle(Brushes.DarkRed, frect);
                gfx.DrawString("F", watchParams.MonitoringFont, Brushes.White, frect, watchParams.StringFormat);
            }
            else if (_monParams.Constant)
            {
                gfx.FillRectangle(Brushes.DarkGreen, frect);
                gfx.DrawString("C", watchParams.MonitoringFont, Brushes.White, frect, watchParams.StringFormat);
            }
            // Boolean values get a filled background in the true or false brush with white text.
            // Other values get a bordered outline in the text brush.
            if (isBool)
            {
                Brush b = isTrue ? watchParams.BoolTrueBrush : watchParams.BoolFalseBrush;
                gfx.FillRectangle(b, paintPoint.X, paintPoint.Y, textSize.Width, rect.Value.Height);
                gfx.DrawString(_monParams.MonitoringValue, watchParams.MonitoringFont, Brushes.White, paintPoint, sf);
            }
            else
            {
                gfx.DrawRectangle(Pens.PeachPuff, paintPoint.X, paintPoint.Y, textSize.Width, rect.Value.Height);
                gfx.DrawString(_monParams.MonitoringValue, watchParams.MonitoringFont, watchParams.TextBrush, paintPoint, sf);
            }
        }

        /// <summary>
        /// Fills the whole rect and draws the given text only when the variable currently monitors
        /// as boolean TRUE. It returns false, without drawing, for unavailable, non-boolean or
        /// FALSE values.
        /// </summary>
        public bool PaintEnEno(Graphics gfx, RectangleF? rect, MonitoringPaintParams watchParams, string text)
        {
            if (gfx == null)
            {
                throw new ArgumentNullException("gfx");
            }

            

            if (!MonitoringHelper.GetMonitoringDetails(VarRef, OnlineVarRef, _converter, ref _monParams))
            {
                return false;
            }

            if (!MonitoringHelper.IsBoolMonValue(_monParams.MonitoringValue, out bool isTrue) || !isTrue)
            {
                return false;
            }

            Brush b = watchParams.BoolTrueBrush;

            gfx.FillRectangle(b, rect.Value.X, rect.Value.Y, rect.Value.Width, rect.Value.Height);
            gfx.DrawString(text, watchParams.MonitoringFont, Brushes.White, rect.Value, watchParams.StringFormat);

            return true;            
        }
    
        /// <summary>
        /// This method gets the visual monitoring value if it is boolean
        /// </summary>
        /// <param name="value">monitoring value</param>
        /// <returns>
        /// Returns true or false to indicate if the monitoring value is boolean
        /// In this case, <paramref name="value"/> contains even the boolean value
        /// </returns>
        internal bool GetBooleanMonitoringValue(out bool? value)
        {
            value = null;
            // Any exception from the helper calls is swallowed and reported as "not boolean", with
            // value left null.
            try
            {
                if (!MonitoringHelper.GetMonitoringDetails(VarRef, OnlineVarRef, _converter, ref _monParams))
                {
                    return false;
                }
                
                bool isBool = MonitoringHelper.IsBoolMonValue(_monParams.MonitoringValue, out bool isTrue);
                if (isBool)
                {
                    value = isTrue;
                    return true;
                }
            }
            catch
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Order matters here. Preconditions run first, then the bool/bit path.
        /// PreparedValues_Others runs only when the variable passed the checks and is not
        /// bool-like.
        /// </summary>
        public void PrepareValue()
        {
            if (!PreparedValues_CheckPreconditions(_varRef, _onlineVarRef))
            {
                return;
            }

            if (PreparedValues_BoolLike(_onlineVarRef))
            {
                return;
            }

            PreparedValues_Others(_onlineVarRef);
        }

        /// <summary>
        /// Returns false to stop preparation. Complex addresses, a missing varRef and a missing
        /// expression or type stop silently. Constants or aliases, enum expressions whose
        /// monitoring VarRef has a constant value, and references whose state is not Valid stop
        /// with a message to the user.
        /// </summary>
        private bool PreparedValues_CheckPreconditions(IVarRef varRef, IOnlineVarRef onlineVarRef)
        {
            if (varRef == null)
            {
                return false;
            }
            // Complex address info is rejected without telling the user.
            if (varRef.AddressInfo is IComplexAddressInfo)
            {
                return false;
            }
            if (varRef.GetFlag(VarRefFlag.ConstantOrAlias))
            {
                APEnvironment.MessageService.Error(Resource.Error_CouldNotPrepareOrForceConstants, "LD_Monitoring_CouldNotPrepareOrForceConstants");
                return false;
            }
            if (onlineVarRef == null || onlineVarRef.Expression == null || onlineVarRef.Expression.Type == null)
            {
                return false;
            }
            // The enum check applies only when the online reference also implements IOnlineVarRef6
            // and provides a monitoring expression.
            if (onlineVarRef.Expression.Type.Class == TypeClass.Enum)
            {
                IOnlineVarRef6 onlineVarRef6 = onlineVarRef as IOnlineVarRef6;
                if (onlineVarRef6 != null)
                {
                    IMonitoringExpression monExpr = onlineVarRef6.GetMonitoringExpression();
                    if (monExpr != null)
                    {
                        if (monExpr.VarRef != null && monExpr.VarRef.ConstantValue != null)
                        {
                            APEnvironment.MessageService.Information(Resource.Error_CouldNotForceEnum, "LD_Monitoring_CouldNotForceEnum");
                            return false;
                        }
                    }
                }
            }
            if (onlineVarRef.State != VarRefState.Valid)
            {
                APEnvironment.MessageService.Information(Resource.Error_CouldNotForceInvalid, "LD_Monitoring_CouldNotForceInvalid");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true for every Bool or Bit variable, even when the service leaves the prepared
        /// value unchanged, so the generic value path is never run for them.
        /// </summary>
        private bool PreparedValues_BoolLike(IOnlineVarRef onlineVarRef)
        {
            if (!(onlineVarRef.Expression.Type.Class == TypeClass.Bool || onlineVarRef.Expression.Type.Class == TypeClass.Bit))
            {
                return false;
            }
            // A forced boolean goes through the change/force service, passing its current value as
            // text. The prepared value is written back only when the service returns true.
            if (onlineVarRef.Forced)
            {
                var cfs = APEnvironment.CreateChangeForceValueService();
                object preparedValue = onlineVarRef.PreparedValue;
                if (ChangeForceValueServiceInvoke(cfs, onlineVarRef.Expression.ToString(), onlineVarRef.Expression.Type,
                    onlineVarRef.Value.ToString(), ref preparedValue, onlineVarRef.Forced, _onlineState.OnlineApplication))
                {
                    onlineVarRef.PreparedValue = preparedValue;
                }
            }
            else
            {
                PreparedValues_BoolLikeNotForced(onlineVarRef);
            }
            return true;
        }

        /// <summary>
        /// Cycles the prepared value for an unforced boolean. The current value must be a bool, or
        /// the cast throws. Unforce markers and non-bool prepared values count as "no prepared
        /// value". With current TRUE: none becomes FALSE, TRUE becomes none, FALSE becomes TRUE.
        /// With current FALSE: none becomes TRUE, TRUE becomes FALSE, FALSE becomes none.
        /// </summary>
        private void PreparedValues_BoolLikeNotForced(IOnlineVarRef onlineVarRef)
        {
            bool valueIsTrue = (bool)onlineVarRef.Value;
            bool? value = null;
            if (onlineVarRef.PreparedValue != null)
            {
                if (onlineVarRef.PreparedValue == PreparedValues.Unforce || onlineVarRef.PreparedValue == PreparedValues.UnforceAndRestore)
                {
                    value = null;
                }
                else
                {
                    if (onlineVarRef.PreparedValue is bool)
                    {
                        value = (bool)(onlineVarRef.PreparedValue);
                    }
                }
            }
            if (valueIsTrue)
            {
                if (!value.HasValue)
                {
                    value = false;
                }
                else if (value.Value)
                {
                    value = null;
                }
                else
                {
                    value = true;
                }
            }
            else
            {
                if (!value.HasValue)
                {
                    value = true;
                }
                else if (value.Value)
                {
                    value = false;
                }
                else
                {
                    value = null;
                }
            }
            onlineVarRef.PreparedValue = value;
        }

        /// <summary>
        /// The service is called again after each failed assignment, starting from the value it
        /// last returned. The loop ends when the service returns false or when the assignment
        /// succeeds.
        /// </summary>
        private void PreparedValues_Others(IOnlineVarRef onlineVarRef)
        {
            var cfs = APEnvironment.CreateChangeForceValueService();
            object preparedValue = onlineVarRef.PreparedValue;
            while (ChangeForceValueServiceInvoke(cfs, onlineVarRef.Expression.ToString(),
                onlineVarRef.Expression.Type, onlineVarRef.Value.ToString(), ref preparedValue, onlineVarRef.Forced, _onlineState.OnlineApplication))
            {

                try
                {
                    onlineVarRef.PreparedValue = preparedValue;
                }
                catch
                {
                    // The assignment rejected the value's type. The error names the expected type,
                    // and the loop then reopens the service.
                    string msg = string.Format(Resource.Error_WrongValueType_0, onlineVarRef.Expression.Type);
                    APEnvironment.MessageService.Error(msg, "LD_Monitoring_WrongValueType");
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Uses IChangeForceValueService2 when the service supports it, passing the compiled type
        /// and the online application id. Otherwise it falls back to the base Invoke, which takes
        /// the type as a string and no application.
        /// </summary>
        private static bool ChangeForceValueServiceInvoke(IChangeForceValueService cfs, string stExpression, ICompiledType cType, string stCurrentValue,
        ref object oPreparedValue, bool bForced, Guid application)
        {
            IChangeForceValueService2 cfs2 = cfs as IChangeForceValueService2;
            if (cfs2 != null)
            {
                return cfs2.Invoke(stExpression, cType, stCurrentValue, ref oPreparedValue, bForced, application);
            }
            else
            {
                return cfs.Invoke(stExpression, cType.ToString(), stCurrentValue, ref oPreparedValue, bForced);
            }
        }

        #endregion
    }

    /// <summary>
    /// Represents a variable monitoring on a line element (empty cell).
    /// </summary>
    public class LiteralWatchBox : WatchBox
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LiteralWatchBox"/> class.
        /// </summary>
        public LiteralWatchBox() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LiteralWatchBox"/> class.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="varRef">The variable reference.</param>
        /// <param name="onlineState">State of the online.</param>
        /// <param name="wbParams">The wb parameters.</param>
        public LiteralWatchBox(ILadderPath path, IVarRef varRef, OnlineState onlineState, MonitoringVariableParams wbParams) : base(path, varRef, onlineState, wbParams)
        {
        }
    }
}
