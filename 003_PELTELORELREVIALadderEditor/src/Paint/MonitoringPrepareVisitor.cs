/*
 * Walks a ladder layout tree to gather what inline monitoring needs before painting. Every element
 * goes through CommonVisit. For a network's root element it asks the monitoring expression service
 * for that network's expressions and writes them into the caller's watch dictionary; it also
 * creates watch lines for elements flagged for line monitoring, then recurses into the children.
 * Contact and coil elements are collected into one list. Text pins that match a block's or
 * structured text block's EN input or ENO output are collected into another. A stack of origins,
 * seeded with the scroll position, turns each element's relative X/Y into absolute coordinates as
 * the walk descends.
 */
using PELTELOR.ELREVIA.LadderEditor.Controls;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObject.LanguageModel;
using static PELTELOR.ELREVIA.LadderObject.Layout.RenderingAttributes;
using PELTELOR.ELREVIA.LadderObjectAP;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PELTELOR.ELREVIA.LadderEditor.Paint
{
    internal sealed class MonitoringPrepareVisitor : ILayoutElementVisitor, IDisposable
    {
        private readonly LadderDataModel _dataModel;
        /// <summary>
        /// The bottom entry is the scroll position. During a visit, the top entry is the absolute
        /// origin of the element's parent, and each element's X/Y is added to it.
        /// </summary>
        private readonly Stack<PointF> _positionStack = new Stack<PointF>();
        /// <summary>
        /// The dictionary is filled in place. A key already present is overwritten by a later
        /// network's expression for the same path.
        /// </summary>
        private readonly Dictionary<ILadderPath, string> _watchExpressions;
        private readonly LadderControl _parentControl;
        private readonly ILadderImplementationObject _impl;

        private readonly List<ILadderPath> _contactsAndCoilPaths = new List<ILadderPath>();
        private readonly List<ILadderPath> _enEnoPaths = new List<ILadderPath>();

        /// <summary>
        /// ToArray returns a new array, so later visits do not change an array a caller already
        /// holds.
        /// </summary>
        public ILadderPath[] MonitoringContactsAndCoilPaths
        {
            get
            {
                return _contactsAndCoilPaths.ToArray();
            }
        }

        public ILadderPath[] MonitoringENENOPaths
        {
            get
            {
                return _enEnoPaths.ToArray();
            }
        }

        public MonitoringPrepareVisitor(LadderDataModel dataModel, LadderControl parentControl, PointF scrollPosition, Dictionary<ILadderPath, string> watchExpressions)
        {
            _dataModel = dataModel;
            _positionStack.Push(scrollPosition);
            _watchExpressions = watchExpressions;
            _parentControl = parentControl;
            _impl = parentControl.MainEditor.GetImplementationObject(false);
        }

        //
        // Visitor methods
        //
        public void Visit(IConnectionElement element)
        {
            CommonVisit(element);
        }

        public void Visit(IContainerElement element)
        {
            CommonVisit(element);
        }

        public void Visit(IPlainElement element)
        {
            // Elements without a path are never collected. Among glyphs, only contacts and coils
            // are kept.
            if (element.Path != null)
            {
                switch (element.RenderingAttributes.Glyph())
                {
                    case Glyph.Contact:
                    case Glyph.Coil:
                        _contactsAndCoilPaths.Add(element.Path);
                        break;
                }
            }
            CommonVisit(element);
        }

        public void Visit(ISocketElement element)
        {
            CommonVisit(element);
        }

        public void Visit(IStaticTextElement element)
        {
            VisitTextElement(element, element.Lines);
        }

        public void Visit(IDynamicTextElement element)
        {
            // The dynamic text is evaluated against the data model at visit time and treated as a
            // single line.
            string currentTextContent = element.GetContent(_dataModel);
            string[] lines = new[] { currentTextContent };
            VisitTextElement(element, lines);
        }

        private void VisitTextElement(ILayoutElementBase element, string[] lines)
        {
            // CommonVisit runs before the EN/ENO test, so children and watch lines are handled
            // even for text that is not a pin label.
            CommonVisit(element);

            string enEnoText;
            if (!Common.IsEnEnoTextPin(lines, element.Path, out enEnoText))
            {
                return;
            }
            // Stripping the text part leaves the pin's path. Its parent resolves to the owning
            // block, or to something else, in which case nothing is added.
            var elementPathWithoutTextPart = element.Path.WithoutPart();
            var parentPath = elementPathWithoutTextPart.GetParent();
            var item = _impl.IdentificationModel.GetObject(parentPath);
            var blockItem = item as Block;
            if (blockItem != null)
            {
                HandleBlock(element, enEnoText, elementPathWithoutTextPart, blockItem);
                return;
            }
            var structuredTextBlockItem = item as StructuredTextBlock;
            if (structuredTextBlockItem != null)
            {
                HandleStructuredTextBlock(element, enEnoText, elementPathWithoutTextPart, structuredTextBlockItem);
            }
        }

        private void HandleBlock(ILayoutElementBase element, string enEnoText, ILadderPath elementPathWithoutPart,
            Block blockItem)
        {
            // EN counts only when the block has EN set and at least one input. The text element is
            // kept only when its pin path equals the first input's path, so a pin labelled EN in
            // any other position is ignored.
            if (enEnoText == "EN" && blockItem.En && blockItem.Inputs.Length > 0)
            {
                var enInput = blockItem.Inputs[0];
                var enInputPath = _impl.IdentificationModel.GetPath(enInput);
                if (elementPathWithoutPart.Equals(enInputPath))
                {
                    // The stored path is the text element's own path, still including its part,
                    // not the pin path.
                    _enEnoPaths.Add(element.Path);
                }
            }
            else if (enEnoText == "ENO" && blockItem.Eno && blockItem.Outputs.Length > 0)
            {
                var eno = blockItem.Outputs[0];
                var enoPath = _impl.IdentificationModel.GetPath(eno);
                if (elementPathWithoutPart.Equals(enoPath))
                {
                    _enEnoPaths.Add(element.Path);
                }
            }
        }

        private void HandleStructuredTextBlock(ILayoutElementBase element, string enEnoText,
            ILadderPath elementPathWithoutPart, StructuredTextBlock structuredTextBlockItem)
        {
            // A structured text block has a single Input and Output and no EN/ENO flags, so only
            // the label and the path comparison decide.
            if (enEnoText == "EN")
            {
                var enInput = structuredTextBlockItem.Input;
                var enInputPath = _impl.IdentificationModel.GetPath(enInput);
                if (elementPathWithoutPart.Equals(enInputPath))
                {
                    _enEnoPaths.Add(element.Path);
                }
            }
            else if (enEnoText == "ENO")
            {
                var eno = structuredTextBlockItem.Output;
                var enoPath = _impl.IdentificationModel.GetPath(eno);
                if (elementPathWithoutPart.Equals(enoPath))
                {
                    _enEnoPaths.Add(element.Path);
                }
            }
        }

        private void CommonVisit<T>(T element) where T : ILayoutElementBase
        {
            // A path with no element segments and no part is looked up as a network. A null path
            // fails both comparisons and skips this.
            if (element.Path?.ElementPath.Length == 0 && element.Path?.Part == LadderPathPart.None)
            {
                var network = _impl.IdentificationModel.GetObject(element.Path) as Network;
                if (network != null)
                {
                    // The parameters name the editor's project handle and object guid, plus the
                    // owner object's name.
                    var monitorParams =
                        APEnvironment.MonitoringExpressionService.CreateMonitoringServiceParams(
                            new Locus(_parentControl.MainEditor.ProjectHandle, _parentControl.MainEditor.ObjectGuid), 
                            LanguageModelParams.VirtualPathResolutionGenerateInitializationExpression,
                            _impl.OwnerObject.MetaObject.Name);
                    var forNetwork = APEnvironment.MonitoringExpressionService.GetExpressions(network, _impl.IdentificationModel, monitorParams);

                    foreach (var kvp in forNetwork)
                    {
                        // Null expression values are stored as null.
                        _watchExpressions[kvp.Key] = kvp.Value?.ToString();
                    }
                }
            }

            // For example, with a stack top of (10,20) and an element at X=5, Y=3, the rectangle
            // starts at (15,23).
            RectangleF elementRect = GetAbsoluteRect(element);

            if (element.RenderingAttributes.ContainsKey(GraphicalElement.LineMonitoring))
            {
                // Both ?. steps let a null path reach CreateExpressionWatchLine as null with a
                // null parent.
                ILadderPath parentPath = element.Path?.WithoutPart()?.GetParent();
                _parentControl.InlineMonitoring.CreateExpressionWatchLine(element.Path, parentPath);
            }

            VisitChildren(element, elementRect);
        }

        //
        // Helper methods
        //
        private RectangleF GetAbsoluteRect(ILayoutElementBase element)
        {
            var current = _positionStack.Peek();
            return new RectangleF(current.X + element.X, current.Y + element.Y, element.Width, element.Height);
        }

        private void VisitChildren(ILayoutElementBase element, RectangleF elementRect)
        {
            // Only elements that enumerate children are descended into; all others are leaves.
            IEnumerable<ILayoutElementBase> children = element as IEnumerable<ILayoutElementBase>;
            if (children != null)
            {
                // Children are placed relative to this element's absolute top-left. The push and
                // pop around the loop give every sibling the same origin and restore the parent's
                // origin afterwards.
                PointF cumulated = new PointF(elementRect.X, elementRect.Y);
                _positionStack.Push(cumulated);
                foreach (var child in children)
                {
                    child.Accept(this);
                }
                _positionStack.Pop();
            }
        }

        #region IDispose Support
        private bool _disposedValue = false;

        /// <summary>
        /// Only the origin stack and the contact/coil list are cleared here.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _positionStack.Clear();
                    _contactsAndCoilPaths.Clear();
                }

                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
