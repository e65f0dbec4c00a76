/*
 * Maintains live watches for a ladder editor. An operand or a stored watch expression is resolved
 * to a variable reference, the online manager is asked for a watch, and the result is wrapped in a
 * WatchBox or WatchLine, or in a literal variant when the expression is a constant. Boxes are
 * indexed both by ladder path and by online reference. Each real watch is suspended on creation
 * and subscribed to one shared handler, which maps a changed reference back to its box and raises
 * Changed. Dispose unsubscribes, releases and clears everything. MonitoringHelper turns raw values
 * into display text and fills MonitoringVariableParams.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using PELTELOR.ElreVia;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObjectAP;
using PELTELOR.ElreVia.Help;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.OnlineUI;

namespace PELTELOR.ELREVIA.LadderEditor.Monitoring
{
    #region InlineMonitoring
    /// <summary>
    /// Owns the watch objects it creates and the breakpoint handler. Create* methods register
    /// watches, Get* methods look them up for painting, and Dispose tears them down.
    /// </summary>
    public class InlineMonitoring : IDisposable
    {
        /// <summary>
        /// A single delegate instance is subscribed to every watch and removed again with -= in the
        /// Dispose helpers.
        /// </summary>
        private readonly OnlineVarRefEventHandler _handler;
        private readonly LadderDataModel _dataModel;
        private readonly IIdentificationModel _identModel;
        /// <summary>
        /// Operand boxes keyed by ladder path. One box can sit under two keys when
        /// CreateOperandWatchBox receives an additionalPath.
        /// </summary>
        private readonly Dictionary<ILadderPath, WatchBox> m_elementToWatchBox = new Dictionary<ILadderPath, WatchBox>();
        /// <summary>
        /// Reverse lookup used by OnOnlineVarRefChanged. Literal boxes get no entry because they
        /// have no watch.
        /// </summary>
        private readonly Dictionary<IOnlineVarRef, WatchBox> m_onlineVarRefToWatchBox = new Dictionary<IOnlineVarRef, WatchBox>();
        private OnlineState _onlineState;
        private readonly BPHandler _breakpointHandler;
        private readonly bool _bFlowControlEnabled;
        /// <summary>
        /// Expression boxes keyed by the path passed to CreateExpressionWatchBox, even when the
        /// expression was found under the alternative path.
        /// </summary>
        private readonly Dictionary<ILadderPath, WatchBox> m_elementToExpWatchBox = new Dictionary<ILadderPath, WatchBox>();
        /// <summary>
        /// Reverse lookup for expression boxes, checked by the change handler after the operand
        /// map.
        /// </summary>
        private readonly Dictionary<IOnlineVarRef, WatchBox> m_onlineVarRefToExpWatchBox = new Dictionary<IOnlineVarRef, WatchBox>();
        /// <summary>
        /// Expressions keyed by path without part. This class only reads and clears the map, and
        /// WatchExpressions hands out the live dictionary.
        /// </summary>
        private readonly Dictionary<ILadderPath, string> m_watchExpressions = new Dictionary<ILadderPath, string>();
        /// <summary>
        /// Watch lines keyed by the requesting path. When a path is requested again, the first line
        /// registered for it stays in the map.
        /// </summary>
        private readonly Dictionary<ILadderPath, WatchLine> m_watchLines = new Dictionary<ILadderPath, WatchLine>();

        #region InlineMonitoring - methods

        public InlineMonitoring(OnlineState onlineState, LadderDataModel dataModel, IIdentificationModel identModel, Locus projectLocus)
        {
            _handler = OnOnlineVarRefChanged;
            _onlineState = onlineState;
            _dataModel = dataModel;
            _identModel = identModel;
            // The breakpoint handler shares the same online state and identification model as the
            // watches.
            _breakpointHandler = new BPHandler(onlineState, identModel, projectLocus);
        }

        public BPHandler Breakpoints
        {
            get { return _breakpointHandler; }
        }

        internal Dictionary<ILadderPath, string> WatchExpressions
        {
            get { return m_watchExpressions; }
        }

        /// <summary>
        /// Standard dispose pattern: managed cleanup runs with disposing true and finalization is
        /// suppressed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion InlineMonitoring - methods

        #region Dispose

        /// <summary>
        /// Set after the first Dispose(bool) so that repeated calls return immediately.
        /// </summary>
        private bool m_bDisposed;

        /// <summary>
        /// All cleanup sits inside the disposing branch, so a call with false only marks the object
        /// disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (m_bDisposed)
                return;
            if (disposing)
            {
                DisposeWatchBoxes();
                DisposeExpWatchboxes();
                DisposeWatchLines();
                m_watchExpressions.Clear();
            }
            m_bDisposed = true;
        }

        /// <summary>
        /// Boxes are unsubscribed before their reference is released, so no change event reaches a
        /// released box. A box stored under both path and additionalPath is visited twice, and the
        /// IsReleased test guards that second visit. Both maps are cleared even for boxes that were
        /// skipped.
        /// </summary>
        private void DisposeWatchBoxes()
        {
            foreach (WatchBox actWatchBox in m_elementToWatchBox.Values)
                if (actWatchBox.IsReleased() == false)
                    if (actWatchBox.OnlineVarRef != null)
                    {
                        actWatchBox.OnlineVarRef.Changed -= _handler;
                        actWatchBox.OnlineVarRef.Release();
                        actWatchBox.Release();
                    }
            m_elementToWatchBox.Clear();
            m_onlineVarRefToWatchBox.Clear();
        }

        /// <summary>
        /// Same teardown as DisposeWatchBoxes, applied to the expression box maps.
        /// </summary>
        private void DisposeExpWatchboxes()
        {
            foreach (WatchBox actWatchBox in m_elementToExpWatchBox.Values)
                if (actWatchBox.IsReleased() == false)
                    if (actWatchBox.OnlineVarRef != null)
                    {
                        actWatchBox.OnlineVarRef.Changed -= _handler;
                        actWatchBox.OnlineVarRef.Release();
                        actWatchBox.Release();
                    }
            m_elementToExpWatchBox.Clear();
            m_onlineVarRefToExpWatchBox.Clear();
        }

        /// <summary>
        /// Unlike the box helpers, every line is suspended with Suspend(true), including literal
        /// lines, which have no reference to release.
        /// </summary>
        private void DisposeWatchLines()
        {
            foreach (WatchLine actWatchLine in m_watchLines.Values)
            {
                if (actWatchLine.OnlineVarRef != null)
                {
                    actWatchLine.OnlineVarRef.Changed -= _handler;
                    actWatchLine.OnlineVarRef.Release();
                }
                actWatchLine.Suspend(true);
            }
            m_watchLines.Clear();
        }

        #endregion Dispose

        #region Changed

        public event InlineMonitoringEventHandler Changed;

        /// <summary>
        /// Looks the reference up in the operand map and then in the expression map, raising
        /// Changed once for each map that holds it.
        /// </summary>
        private void OnOnlineVarRefChanged(IOnlineVarRef onlineVarRef)
        {
            WatchBox watchBox;
            m_onlineVarRefToWatchBox.TryGetValue(onlineVarRef, out watchBox);
            if (watchBox != null)
                OnChanged(new InlineMonitoringEventArgs(watchBox));

            WatchBox expWatchBox;
            m_onlineVarRefToExpWatchBox.TryGetValue(onlineVarRef, out expWatchBox);
            if (expWatchBox != null)
                OnChanged(new InlineMonitoringEventArgs(expWatchBox));
        }

        /// <summary>
        /// The null check skips raising when nobody is subscribed.
        /// </summary>
        protected virtual void OnChanged(InlineMonitoringEventArgs e)
        {
            if (Changed != null)
                Changed(this, e);
        }

        #endregion Changed

        #region CreateWatch

        /// <summary>
        /// Maps the numeric option onto a mode: 0 gives Binary, 2 gives Hexadecimal, and any other
        /// value, such as 1 or 7, gives Decimal.
        /// </summary>
        internal DisplayMode DisplayMode
        {
            get
            {
                switch (OnlineOptionsHelper.DisplayMode)
                {
                    case 0:
                        return DisplayMode.Binary;
                    case 2:
                        return DisplayMode.Hexadecimal;
                    default:
                        return DisplayMode.Decimal;
                }
            }
        }

        /// <summary>
        /// The operand is found via the path without part, but its expression is resolved against
        /// the full path. Returns null when there is no data model, no operand or no resolvable
        /// reference.
        /// </summary>
        public WatchBox CreateOperandWatchBox(ILadderPath path, ILadderPath additionalPath)
        {
            if (_dataModel == null)
                return null;

            Operand operand = _identModel.GetObject(path.WithoutPart()) as Operand;
            if (operand == null)
                return null;

            // Resolution tries an instance-scoped (or flow) reference first, then an
            // application-wide one, and yields null if both fail.
            IVarRef iVarRef = CreateWatchSubBoxGetVarRef(path, operand.Expression);

            if (iVarRef == null)
                return null;

            IOnlineVarRef watch;
            try
            {
                // A failing CreateWatch is turned into null instead of propagating, so the literal
                // check below can still succeed.
                watch = APEnvironment.OnlineMgr.CreateWatch(iVarRef);
            }
            catch (Exception)
            {
                watch = null;
            }

            string value;
            bool isLiteral = MonitoringHelper.CheckForLiterals(iVarRef, out value);
            // A missing watch is tolerated only for literals. For example, a constant 5 yields a
            // LiteralWatchBox with no online reference, while an unknown variable yields null.
            if (watch == null && !isLiteral)
                return null;
            MonitoringVariableParams wbParams = new MonitoringVariableParams { FlowControl = _bFlowControlEnabled };
            WatchBox newWatchBox;
            if (!isLiteral)
            {
                // Real watches are mapped by reference for the change handler, suspended, and only
                // then subscribed.
                newWatchBox = new WatchBox(path, iVarRef, _onlineState, watch, DisplayMode, wbParams);
                m_onlineVarRefToWatchBox[watch] = newWatchBox;
                watch.SuspendMonitoring();
                watch.Changed += _handler;
            }
            else
            {
                newWatchBox = new LiteralWatchBox(path, iVarRef, _onlineState, wbParams);
            }

            // The indexer replaces any earlier box stored for the same path. additionalPath shares
            // the very same box instance.
            m_elementToWatchBox[path] = newWatchBox;
            if (additionalPath != null)
                m_elementToWatchBox[additionalPath] = newWatchBox;
            return newWatchBox;
        }

        /// <summary>
        /// Looks the expression up under the path without part first. If that fails, it uses
        /// alternativePath exactly as given, without stripping its part.
        /// </summary>
        public WatchBox CreateExpressionWatchBox(ILadderPath path, ILadderPath alternativePath)
        {
            if (_dataModel == null || path == null)
                return null;

            MonitoringVariableParams wbParams = new MonitoringVariableParams { FlowControl = _bFlowControlEnabled };

            ILadderPath pureOrMasterPath = path.WithoutPart();
            string monitoringExpression;
            if (m_watchExpressions.TryGetValue(pureOrMasterPath, out monitoringExpression))
            {
                IVarRef varRef = CreateWatchSubBoxGetVarRef(pureOrMasterPath, monitoringExpression);
                // The reference is resolved against the key under which the expression was found,
                // but the box is registered under path.
                return InitExpWatchBox(path, wbParams, varRef);
            }
            if (alternativePath != null &&
                m_watchExpressions.TryGetValue(alternativePath, out monitoringExpression))
            {
                IVarRef varRef = CreateWatchSubBoxGetVarRef(alternativePath, monitoringExpression);
                return InitExpWatchBox(path, wbParams, varRef);
            }
            return null;
        }

        /// <summary>
        /// Shared tail of CreateExpressionWatchBox. It follows the same watch/literal decision as
        /// CreateOperandWatchBox but registers in the expression maps and has no second key.
        /// </summary>
        private WatchBox InitExpWatchBox(ILadderPath path, MonitoringVariableParams wbParams, IVarRef varRef)
        {
            if (varRef == null)
                return null;

            IOnlineVarRef watch;
            try
            {
                watch = APEnvironment.OnlineMgr.CreateWatch(varRef);
            }
            catch (Exception)
            {
                watch = null;
            }

            string value;
            bool isLiteral = MonitoringHelper.CheckForLiterals(varRef, out value);
            if (watch == null && !isLiteral)
                return null;

            WatchBox newWatchBox;
            if (!isLiteral)
            {
                newWatchBox = new WatchBox(path, varRef, _onlineState, watch, DisplayMode, wbParams);
                m_onlineVarRefToExpWatchBox[watch] = newWatchBox;
                watch.SuspendMonitoring();
                watch.Changed += _handler;
            }
            else
            {
                newWatchBox = new LiteralWatchBox(path, varRef, _onlineState, wbParams);
            }
            m_elementToExpWatchBox[path] = newWatchBox;

            return newWatchBox;
        }

        /// <summary>
        /// Like CreateExpressionWatchBox, except that the alternative path is also reduced with
        /// WithoutPart before lookup.
        /// </summary>
        public WatchLine CreateExpressionWatchLine(ILadderPath path, ILadderPath alternativePath)
        {
            if (_dataModel == null || path == null)
                return null;

            MonitoringVariableParams wbParams = new MonitoringVariableParams { FlowControl = _bFlowControlEnabled };

            ILadderPath pureOrMasterPath = path.WithoutPart();
            string monitoringExpression;
            if (m_watchExpressions.TryGetValue(pureOrMasterPath, out monitoringExpression))
                return TryToRegisterVarRef(path, wbParams, pureOrMasterPath, monitoringExpression);
            if (alternativePath != null)
            {
                ILadderPath altMasterPath = alternativePath.WithoutPart();
                if (m_watchExpressions.TryGetValue(altMasterPath, out monitoringExpression))
                    return TryToRegisterVarRef(path, wbParams, altMasterPath, monitoringExpression);
            }
            return null;
        }

        /// <summary>
        /// Resolves the expression against purePath and builds a WatchLine, or a LiteralWatchLine
        /// when the expression is a constant. If a line is already registered for path, the
        /// dictionary keeps the earlier one and the new line is only returned.
        /// </summary>
        private WatchLine TryToRegisterVarRef(ILadderPath path, MonitoringVariableParams wbParams, ILadderPath purePath,
            string monitoringExpression)
        {
            IVarRef varRef = CreateWatchSubBoxGetVarRef(purePath, monitoringExpression);
            if (varRef == null)
                return null;

            IOnlineVarRef watch;
            try
            {
                watch = APEnvironment.OnlineMgr.CreateWatch(varRef);
            }
            catch (Exception)
            {
                watch = null;
            }

            string value;
            bool isLiteral = MonitoringHelper.CheckForLiterals(varRef, out value);
            if (watch == null && !isLiteral)
                return null;

            WatchLine newWatchLine;
            if (!isLiteral)
            {
                // The watch is suspended and subscribed here, but watch lines are not entered in
                // either reference map.
                newWatchLine = new WatchLine(path, varRef, watch, wbParams, DisplayMode);
                watch.SuspendMonitoring();
                watch.Changed += _handler;
            }
            else
            {
                newWatchLine = new LiteralWatchLine(path, varRef, wbParams);
            }
            if (!m_watchLines.ContainsKey(path))
                m_watchLines.Add(path, newWatchLine);
            return newWatchLine;
        }

        /// <summary>
        /// Two attempts are made. First comes the flow reference when flow control is on, otherwise
        /// a reference scoped to the current instance path. Then comes a reference against the
        /// whole online application. A reference flagged Undefined counts as a failure, exceptions
        /// are swallowed, and null comes back only when both attempts fail.
        /// </summary>
        private IVarRef CreateWatchSubBoxGetVarRef(ILadderPath path, string stExpression)
        {
            IVarRef varRef = null;
            try
            {
                if (_bFlowControlEnabled)
                    varRef = CreateWatchSubBoxGetFlowVarRef(path, stExpression);
                else
                    varRef = APEnvironment.LanguageModelMgr.GetVarReference(stExpression, _onlineState.InstancePath);
                // An Undefined reference is discarded so that the application-wide fallback below
                // gets its chance.
                if (varRef != null && varRef.GetFlag(VarRefFlag.Undefined))
                    varRef = null;
            }
            catch
            { }

            if (varRef == null)
            {
                try
                {
                    varRef = APEnvironment.LanguageModelMgr.GetVarReference(_onlineState.OnlineApplication, stExpression);
                    if (varRef.GetFlag(VarRefFlag.Undefined))
                        varRef = null;
                }
                catch
                { }
            }
            return varRef;
        }

        #endregion CreateWatch

        #region GetWatchBox

        /// <summary>
        /// A null element path, or a path with no registered box, returns null.
        /// </summary>
        public WatchBox GetOperandWatchBox(ILayoutElementBase element)
        {
            WatchBox watchBox;
            if (element.Path != null && m_elementToWatchBox.TryGetValue(element.Path, out watchBox))
                return watchBox;
            return null;
        }

        public WatchBox GetExpWatchBox(ILayoutElementBase element)
        {
            WatchBox watchBox;
            if (element.Path != null && m_elementToExpWatchBox.TryGetValue(element.Path, out watchBox))
                return watchBox;
            return null;
        }

        /// <summary>
        /// Hit-tests the first point of the graphics path against each line and takes the first
        /// match in dictionary order. The matching line records the path, together with whether it
        /// is parallel.
        /// </summary>
        public WatchLine GetExpWatchLine(GraphicsPath path, bool isParallel)
        {
            PointF pathStart = path.PathPoints[0];
            WatchLine result = m_watchLines.Where(x => x.Value.IsPartOfMonitoredLine(pathStart))
                .Select(kvp => kvp.Value).FirstOrDefault();
            if (result != null)
                result.RegisterPathIfNew(path, isParallel);
            return result;
        }

        /// <summary>
        /// Only paths whose part is NetworkPowerRail or None are looked up. Any other part, or
        /// null, returns null.
        /// </summary>
        public WatchLine GetExpWatchLineStart(ILadderPath ladderPath)
        {
            if (ladderPath == null || (ladderPath.Part != LadderPathPart.NetworkPowerRail
                && ladderPath.Part != LadderPathPart.None && ladderPath.Part != LadderPathPart.None))
                return null;
            WatchLine watchLine;
            m_watchLines.TryGetValue(ladderPath, out watchLine);
            return watchLine;
        }

        /// <summary>
        /// An operand box takes precedence over an expression box for the same element.
        /// </summary>
        public WatchBox GetWatchBox(ILayoutElementBase element)
        {
            WatchBox watchBox = GetOperandWatchBox(element);
            if (watchBox == null)
                watchBox = GetExpWatchBox(element);
            return watchBox;
        }

        /// <summary>
        /// Converts the ladder path to a position id and resolves a flow-aware reference at that
        /// position. Any exception yields null.
        /// </summary>
        private IVarRef CreateWatchSubBoxGetFlowVarRef(ILadderPath path, string stExpression)
        {
            try
            {
                long positionId = _identModel.Convert(path, 0);
                return APEnvironment.LanguageModelMgr.GetFlowVarReference(stExpression,
                   _onlineState.InstancePath, positionId);
            }
            catch { }

            return null;
        }

        #endregion GetWatchBox

        #region Monitoring-Change-Workarounds

        /// <summary>
        /// Calls Suspend(false) on every registered line, the counterpart of the Suspend(true) call
        /// in DisposeWatchLines.
        /// </summary>
        internal void ReInitWatchLines()
        {
            foreach (var watchLine in m_watchLines.Values)
                watchLine.Suspend(false);
        }

        #endregion Monitoring-Change-Workarounds
    }
    #endregion InlineMonitoring

    #region MonitoringHelper

    /// <summary>
    /// Formatting helpers shared by watch boxes and lines. The three converters are created once,
    /// on first use of the class.
    /// </summary>
    internal static class MonitoringHelper
    {
        static readonly IConverterToIEC s_binaryConverter =
            APEnvironment.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Binary);
        static readonly IConverterToIEC s_decimalConverter = APEnvironment.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Decimal);
        static readonly IConverterToIEC s_hexadecimalConverter =
            APEnvironment.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);

        /// <summary>
        /// Any mode other than Binary or Hexadecimal gets the decimal converter.
        /// </summary>
        internal static IConverterToIEC GetConverter(DisplayMode currentDisplayMode)
        {
            switch (currentDisplayMode)
            {
                case DisplayMode.Binary:
                    return s_binaryConverter;
                case DisplayMode.Hexadecimal:
                    return s_hexadecimalConverter;
                default:
                    return s_decimalConverter;
            }
        }

        /// <summary>
        /// Produces the displayed text and reports through shortend whether it is incomplete. Any
        /// exception, such as a cast of a non-string value, yields "???".
        /// </summary>
        internal static string GetTextDisplay(object value, ICompiledType type,
            IConverterToIEC converter, out bool shortend)
        {
            shortend = false;
            string retVal;
            try
            {
                TypeClass typeClass = type.Class;
                // Subrange and reference types are formatted by the class of their underlying
                // type.
                if (typeClass == TypeClass.Subrange || typeClass == TypeClass.Reference)
                    typeClass = type.DeRefType.Class;

                if (typeClass == TypeClass.Real || typeClass == TypeClass.LReal)
                {
                    if (value is float)
                    {
                        float valueF = (float)value;
                        // Reals are formatted with the configured number of significant digits in
                        // invariant culture. shortend is set whenever this differs from the
                        // converter's full literal text.
                        retVal = valueF.ToString("G" + OptionsHelper.MonitoringFloatPrecision,
                            System.Globalization.NumberFormatInfo.InvariantInfo);
                    }
                    else
                    {
                        double valueF = (double)value;
                        retVal = valueF.ToString("G" + OptionsHelper.MonitoringFloatPrecision,
                            System.Globalization.NumberFormatInfo.InvariantInfo);
                    }
                    string retValConv = converter.GetLiteralText(value, typeClass);
                    shortend = retVal != retValConv;
                }
                else if (typeClass == TypeClass.String || typeClass == TypeClass.WString)
                {
                    string text = (string)value;
                    char quote = (typeClass == TypeClass.String ? '\'' : '"');
                    // Strings longer than the limit are cut. With a limit of 3, the String value
                    // abcdef shows as 'abc, without a closing quote, and shortend is true.
                    if (text.Length > OptionsHelper.MonitoringStringLength)
                    {
                        text = text.Substring(0, OptionsHelper.MonitoringStringLength);
                        shortend = true;
                    }
                    retVal = quote + text;
                    if (!shortend)
                        retVal += quote;
                }
                else
                {
                    retVal = converter.GetLiteralText(value, typeClass);
                }
            }
            catch { retVal = "???"; }

            return retVal;
        }

        /// <summary>
        /// Returns true only when the watch expression is a literal with a non-null constant value.
        /// Bool constants are upper-cased, so a value text of True becomes TRUE.
        /// </summary>
        internal static bool CheckForLiterals(IVarRef varRef, out string value)
        {
            value = null;
            if (varRef?.WatchExpression == null)
                return false;

            if (varRef.WatchExpression.IsLiteral)
            {
                value = varRef.ConstantValue?.ToString();
                if (value != null)
                {
                    if (varRef.WatchExpression.Type.Class == TypeClass.Bool)
                        value = value.ToUpper();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Compares case-insensitively. "true" gives true and true, "False" gives true and false,
        /// and "1" gives false and false.
        /// </summary>
        internal static bool IsBoolMonValue(string val, out bool isValueTrue)
        {
            isValueTrue = false;
            if (val.ToUpper() == "TRUE")
            {
                isValueTrue = true;
                return true;
            }
            if (val.ToUpper() == "FALSE")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// gets the display mode set via the "displaymode" attribute (with fallback to global setting)
        /// works for FB IOs and global variables
        /// </summary>
        internal static DisplayMode GetEffectiveDisplayMode(DisplayMode globalDisplayMode, IVarRef varRef)
        {
            // Any null along the chain, or an exception, falls back to the global mode.
            try
            {
                if (varRef == null)
                    return globalDisplayMode;
                IExpression3 exp3 = varRef.WatchExpression as IExpression3;
                if (exp3 == null)
                    return globalDisplayMode;
                ICompileContext compCtx = APEnvironment.LanguageModelMgr.GetCompileContext(varRef.ApplicationGuid);
                if (compCtx == null)
                    return globalDisplayMode;
                IScope global = compCtx.CreateGlobalIScope();
                if (global == null)
                    return globalDisplayMode;
                IVariable var = exp3.GetVariable(global);
                if (var == null)
                    return globalDisplayMode;
                string dmString = var.GetAttributeValue("displaymode");
                // With no attribute on the variable, the attribute is read from the signature of
                // its user-defined type, but only when that signature is a function block.
                if (dmString == null && var.OriginalType != null && var.OriginalType.Class == TypeClass.Userdef)
                {
                    IUserdefType ut = var.OriginalType as IUserdefType;
                    ISignature sig = global[ut.SignatureId];
                    if (sig != null && sig.GetFlag(SignatureFlag.IsFB))
                        dmString = sig.GetAttributeValue("displaymode");
                }
                if (dmString == null)
                    return globalDisplayMode;
                // Matching ignores case, so "HEX" and "hexadecimal" both give Hexadecimal. An
                // unrecognized spelling falls back to the global mode.
                switch (dmString.ToLowerInvariant())
                {
                    case "bin":
                    case "binary":
                        return DisplayMode.Binary;
                    case "dec":
                    case "decimal":
                        return DisplayMode.Decimal;
                    case "hex":
                    case "hexadecimal":
                        return DisplayMode.Hexadecimal;
                    default: return globalDisplayMode;
                }
            }
            catch { return globalDisplayMode; }
        }

        /// <summary>
        /// Resets the value fields first so that text from an earlier call never survives a
        /// failure. Returns true only when a value text was produced, either from a watch in state
        /// Ok or from a literal when there is no watch.
        /// </summary>
        internal static bool GetMonitoringDetails(IVarRef varRef, IOnlineVarRef onlineVarRef, IConverterToIEC converter, ref MonitoringVariableParams monParams)
        {
            monParams.MonitoringValue = "???";
            monParams.PreparedValue = "";
            monParams.Forced = false;
            monParams.Constant = false;
            try
            {
                monParams.Constant = varRef.GetFlag(VarRefFlag.Constant);
                if (onlineVarRef != null)
                {
                    if (onlineVarRef.State == VarRefState.Ok)
                    {
                        bool shortend;
                        monParams.MonitoringValue = GetTextDisplay(onlineVarRef.Value, onlineVarRef.Expression.Type, converter, out shortend);
                        monParams.MonitoringValueShortened = shortend;
                        monParams.Forced = onlineVarRef.Forced;
                        if (onlineVarRef.PreparedValue != null)
                        {
                            bool pvShortened;
                            // The prepared value is wrapped with a leading space and angle
                            // brackets, for example " <TRUE>".
                            monParams.PreparedValue = " <" + GetPreparedValueTextDetailed(onlineVarRef, converter, out pvShortened) + ">";
                            monParams.PreparedValueShortened = pvShortened;
                        }
                        return true;
                    }
                    // For these two states the watch is resumed, and the method still returns
                    // false with "???" as the value.
                    if (onlineVarRef.State == VarRefState.StateNotImplemented ||
                        onlineVarRef.State == VarRefState.NotInitialized)
                    {
                        onlineVarRef.ResumeMonitoring();
                    }
                }
                else
                {
                    string literal;
                    if (CheckForLiterals(varRef, out literal))
                    {
                        monParams.MonitoringValue = literal;
                        return true;
                    }
                }
            }
            catch { return false; }
            return false;
        }

        /// <summary>
        /// The two unforce markers map to resource texts. Any other prepared value is formatted
        /// like a monitored value, with its own shortened flag.
        /// </summary>
        private static string GetPreparedValueTextDetailed(IOnlineVarRef onlineVarRef, IConverterToIEC converter, out bool preparedValueShortened)
        {
            preparedValueShortened = false;
            string pvText;
            if (onlineVarRef.PreparedValue == PreparedValues.Unforce)
                pvText = Resource.Monitoring_Unforce;
            else if (onlineVarRef.PreparedValue == PreparedValues.UnforceAndRestore)
                pvText = Resource.Monitoring_UnforceAndRestore;
            else
                pvText = GetTextDisplay(onlineVarRef.PreparedValue, onlineVarRef.Expression.Type,
                    converter, out preparedValueShortened);
            return pvText;
        }
    }
    #endregion MonitoringHelper

    #region MonitoringVariableParams

    /// <summary>
    /// Carries display options and the current value texts for one watch. GetMonitoringDetails
    /// fills it, and its defaults match the values that method resets.
    /// </summary>
    public class MonitoringVariableParams
    {
        public MonitoringVariableParams()
        {
            MonitoringValue = "???";
            PreparedValue = "";
            MonitoringValueShortened = false;
            PreparedValueShortened = false;

            Released = false;
            FlowControl = false;
            Forced = false;
            Constant = false;
        }
        public bool Released { get; internal set; }
        /// <summary>
        /// Not set in the constructor, so it starts as false.
        /// </summary>
        public bool ShowPreparedValue { get; internal set; }
        public bool FlowControl { get; internal set; }
        public bool Forced { get; internal set; }
        public bool Constant { get; internal set; }
        public string MonitoringValue { get; internal set; }
        public string PreparedValue { get; internal set; }
        public bool MonitoringValueShortened { get; internal set; }
        public bool PreparedValueShortened { get; internal set; }
    }

    #endregion MonitoringVariableParams

    #region MonitoringPaintParams

    /// <summary>
    /// Holds the font, format, brushes and pens used to paint monitoring values, including separate
    /// brushes and pens for TRUE and FALSE bool states.
    /// </summary>
    public class MonitoringPaintParams
    {
        public Font MonitoringFont { get; set; }
        public StringFormat StringFormat { get; set; }
        public Brush TextBrush { get; set; }
        public Brush BackgroundBrush { get; set; }
        public Brush BoolTrueBrush { get; set; }
        public Brush BoolFalseBrush { get; set; }
        public Pen BoolTruePen { get; set; }
        public Pen BoolFalsePen { get; set; }
    }

    #endregion MonitoringPaintParams
}
