/*
 * Builds the layout for a contact-like ladder element. The result is an axis shelf that holds two
 * parts: an insertion stack around a network-position element, and a stack of the operand and a
 * symbol carrying the subclass's Glyph. Options are recorded through fluent ISetup calls on a
 * private SetupData, which Build later reads, so Setup must run before Build. When both a path and
 * the internal _registeredPathNavs dictionary are present, building also adds four
 * keyboard-navigation entries keyed by paths derived from the element path.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.Collections;
using PELTELOR.ELREVIA.LadderObject.Layout.ModelNavigation;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObject.Layout.Options;
using static PELTELOR.ELREVIA.LadderObject.Layout.RenderingAttributes;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Builder
{
    /// <summary>
    /// The self-referencing constraint lets Setup return the concrete subclass, so chained calls
    /// keep the derived type.
    /// </summary>
    public abstract class ContactLikeLayoutBuilder<TLayoutBuilder> : ILayoutBuilder<TLayoutBuilder, ContactLikeLayoutBuilder<TLayoutBuilder>.ISetup, ContainerElementBase>
      where TLayoutBuilder : ContactLikeLayoutBuilder<TLayoutBuilder>
    {
        /// <summary>
        /// Created in each constructor and changed only through ISetup calls; Build and
        /// Build_GlyphAndOperand read it.
        /// </summary>
        private readonly SetupData _setup;

        /// <summary>
        /// Stays null when the options-only constructor is used; every derived path is then null
        /// too, and navigation registration is skipped.
        /// </summary>
        private readonly ILadderPath _path;

        /// <summary>
        /// Assigned from outside this class; while it is null, RegisterNavigation returns early and
        /// nothing is recorded.
        /// </summary>
        internal Dictionary<ILadderPath, PathNavigationItem> _registeredPathNavs;

        /// <summary>
        /// Supplied by each subclass and written into the symbol's rendering attributes, so it is
        /// the only visual difference between subclasses here.
        /// </summary>
        protected abstract Glyph Glyph { get; }

        protected ContactLikeLayoutBuilder(LayoutOptions options)
        {
            _setup = new SetupData(options);
        }

        protected ContactLikeLayoutBuilder(LayoutOptions options, ILadderPath path)
        {
            _setup = new SetupData(options);
            _path = path;
        }

        public TLayoutBuilder Setup(Action<ISetup> action)
        {
            // The action receives the shared SetupData, so its effects persist until Build.
            action(_setup);
            // This cast succeeds because of the class constraint, provided the subclass passes
            // itself as TLayoutBuilder.
            return (TLayoutBuilder) this;
        }

        public ContainerElementBase Build()
        {
            // The null-conditional operator keeps these paths null for a builder created without a
            // path.
            var networkPositionPath = _path?.WithPart(LadderPathPart.Before);
            var glyphAndOperandPath = _path?.WithPart(LadderPathPart.Below);
            var networkPositionElement = networkPositionPath.BuildPlainPositionElement();

            // The up arrow is always hidden; the down arrow, which points at the glyph-and-operand
            // path, is hidden only in online layout.
            var insertionStack = LayoutHelper.BuildInsertionStack(
              path_Up: null,
              centerElement: networkPositionElement,
              path_Down: glyphAndOperandPath,
              hideUpArrow: true,
              hideDownArrow: _setup.IsOnlineLayout);

            // The insertion stack comes first and the glyph stack second, so the position marker
            // sits before the symbol in the shelf.
            var axisShelfElement = new AxisShelfElement(new LayoutElementBase[]
            {
                insertionStack,
                Build_GlyphAndOperand()
            }, new[] { 0 });

            return axisShelfElement;
        }

        /// <summary>
        /// Public so callers can get the symbol stack alone; it registers navigation either way, so
        /// Build and a direct call each register once.
        /// </summary>
        public StackElement Build_GlyphAndOperand()
        {
            // A pre-built operand takes precedence regardless of call order, and the operand
            // builder is then never built.
            var operand = _setup.PreBuiltOperand ?? _setup.OperandBuilder.Build();

            var pathGlyph = _path?.WithPart(LadderPathPart.None);

            // The symbol has a fixed size and the bare element path (part None), which is also the
            // key of the symbol's navigation entry.
            var symbolElement = new PlainElement(7, 1.5f, path: pathGlyph);
            symbolElement.RenderingAttributes.Add(GraphicalElement.Glyph, Glyph);
            // Each modifier mirrors one setup flag; because SetupData keeps set/reset and
            // rising/falling mutually exclusive, at most one of each pair is requested.
            symbolElement.RenderingAttributes.AddIf(GraphicalElement.ModifierNegated, _setup.Negated);
            symbolElement.RenderingAttributes.AddIf(GraphicalElement.ModifierSet, _setup.StorageClassSet);
            symbolElement.RenderingAttributes.AddIf(GraphicalElement.ModifierReset, _setup.StorageClassReset);
            symbolElement.RenderingAttributes.AddIf(GraphicalElement.ModifierEdgeRising, _setup.EdgeDetectionRising);
            symbolElement.RenderingAttributes.AddIf(GraphicalElement.ModifierEdgeFalling, _setup.EdgeDetectionFalling);
            symbolElement.RenderingAttributes.Add(GraphicalElement.ContainerSelectable);
            symbolElement.RenderingAttributes.AddIf(GraphicalElement.LineMonitoring, _setup.LineMonitoring);

            // The operand comes first and the symbol second; the stack is tagged with the
            // unmodified element path.
            var symbolStack = new StackElement(new[] { operand, symbolElement }, 1, 1, 0f, 0.5f, null, _path);
            // Registration runs after the elements exist, so navigation is only recorded for a
            // layout that was actually built.
            RegisterNavigation();

            return symbolStack;
        }

        #region Mounting Dict

        /// <summary>
        /// Records four entries that all use the glyph path as their layout path. Network stack,
        /// network position and the below stack form a vertical chain (down: stack to position to
        /// below; up reverses it), and right from each of them leads to the glyph. The glyph leads
        /// left back to the position and up to the operand expression.
        /// </summary>
        private void RegisterNavigation()
        {
            if (_path == null || _registeredPathNavs == null)
                return;

            var networkStackPath = _path.WithPart(LadderPathPart.NetworkStack);
            var networkPositionPath = _path.WithPart(LadderPathPart.Before);
            var stackPath = _path.WithPart(LadderPathPart.Below);
            var glyphPath = _path.WithPart(LadderPathPart.None);

            ILadderPath layoutPath = glyphPath;
            var networkStackNav = new PathNavigationItem(
                layoutPath,
                current: networkStackPath,
                nextLeft: null,
                nextRight: glyphPath,
                nextUp: null,
                nextDown: networkPositionPath);

            var networkPositionNav = new PathNavigationItem(
                layoutPath,
                current: networkPositionPath,
                nextLeft: null,
                nextRight: glyphPath,
                nextUp: networkStackPath,
                nextDown: stackPath);

            var stackNav = new PathNavigationItem(
                layoutPath,
                current: stackPath,
                nextLeft: null,
                nextRight: glyphPath,
                nextUp: networkPositionPath,
                nextDown: null);

            // The up target from the glyph is child 0 of this element's path, qualified with the
            // OperandExpression part.
            var navCursor = _path.Descend(0).WithPart(LadderPathPart.OperandExpression);
            var symbolNav = new PathNavigationItem(
                layoutPath,
                current: glyphPath,
                nextLeft: networkPositionPath,
                nextRight: null,
                nextUp: navCursor,
                nextDown: null);

            // Dictionary.Add throws if a key already exists, so each path may be registered only
            // once per dictionary; building the same instance twice with registration active would
            // fail here.
            _registeredPathNavs.Add(networkStackPath, networkStackNav);
            _registeredPathNavs.Add(networkPositionPath, networkPositionNav);
            _registeredPathNavs.Add(stackPath, stackNav);
            _registeredPathNavs.Add(glyphPath, symbolNav);
        }

        #endregion

        #region SetupData

        /// <summary>
        /// All flags start false and no pre-built operand is set; the operand builder is created
        /// from the same layout options as the outer builder.
        /// </summary>
        private sealed class SetupData : ISetup
        {
            public SetupData(LayoutOptions options)
            {
                OperandBuilder = new OperandLayoutBuilder(options);
                PreBuiltOperand = null;
            }

            public OperandLayoutBuilder OperandBuilder { get; private set; }

            public LayoutElementBase PreBuiltOperand { get; private set; }

            public bool Negated { get; private set; }

            public bool StorageClassSet { get; private set; }

            public bool StorageClassReset { get; private set; }

            public bool EdgeDetectionRising { get; private set; }

            public bool EdgeDetectionFalling { get; private set; }

            public bool LineMonitoring { get; private set; }

            public bool IsOnlineLayout { get; private set; }

            #region ISetup

            /// <summary>
            /// Configures the operand builder, but a pre-built operand set at any point still
            /// replaces its output in Build_GlyphAndOperand.
            /// </summary>
            public ISetup WithOperand(Action<OperandLayoutBuilder.ISetup> setup)
            {
                OperandBuilder.Setup(setup);
                return this;
            }

            public ISetup WithOperand(LayoutElementBase prebuiltElement)
            {
                PreBuiltOperand = prebuiltElement;
                return this;
            }

            public ISetup Negate()
            {
                return NegateIf(true);
            }

            /// <summary>
            /// This only ever sets the flag; passing false leaves any earlier Negate in place, so
            /// negation cannot be cleared.
            /// </summary>
            public ISetup NegateIf(bool condition)
            {
                if (condition) Negated = true;
                return this;
            }

            public ISetup WithSet()
            {
                return WithSetIf(true);
            }

            /// <summary>
            /// Set and reset are kept mutually exclusive, and the last effective call wins:
            /// WithReset().WithSet() gives set only, while WithSet().WithResetIf(false) keeps set.
            /// </summary>
            public ISetup WithSetIf(bool condition)
            {
                if (condition)
                {
                    StorageClassSet = true;
                    StorageClassReset = false;
                }
                return this;
            }

            public ISetup WithReset()
            {
                return WithResetIf(true);
            }

            public ISetup WithResetIf(bool condition)
            {
                if (condition)
                {
                    StorageClassSet = false;
                    StorageClassReset = true;
                }
                return this;
            }

            public ISetup WithRisingEdge()
            {
                return WithRisingEdgeIf(true);
            }

            /// <summary>
            /// The edge flags follow the same last-call-wins exclusivity as set/reset.
            /// </summary>
            public ISetup WithRisingEdgeIf(bool condition)
            {
                if (condition)
                {
                    EdgeDetectionRising = true;
                    EdgeDetectionFalling = false;
                }
                return this;
            }

            public ISetup WithFallingEdge()
            {
                return WithFallingEdgeIf(true);
            }

            public ISetup WithFallingEdgeIf(bool condition)
            {
                if (condition)
                {
                    EdgeDetectionRising = false;
                    EdgeDetectionFalling = true;
                }
                return this;
            }

            /// <summary>
            /// One-way switch: false never clears a previous true.
            /// </summary>
            public ISetup WithLineMonitoringIf(bool condition)
            {
                if (condition) LineMonitoring = true;
                return this;
            }

            /// <summary>
            /// Only affects whether the insertion stack's down arrow is hidden.
            /// </summary>
            public ISetup WithOnlineLayoutIf(bool condition)
            {
                if (condition) IsOnlineLayout = true;
                return this;
            }
            #endregion

        }
        #endregion

        #region ISetup

        /// <summary>
        /// Every method returns ISetup so calls can be chained inside a single Setup action.
        /// </summary>
        public interface ISetup
        {
            ISetup WithOperand(Action<OperandLayoutBuilder.ISetup> setup);

            ISetup WithOperand(LayoutElementBase prebuiltElement);

            ISetup Negate();

            ISetup NegateIf(bool condition);

            ISetup WithSet();

            ISetup WithSetIf(bool condition);

            ISetup WithReset();

            ISetup WithResetIf(bool condition);
            
            ISetup WithRisingEdge();

            ISetup WithRisingEdgeIf(bool condition);
                                    
            ISetup WithFallingEdge();

            ISetup WithFallingEdgeIf(bool condition);

            ISetup WithLineMonitoringIf(bool condition);

            ISetup WithOnlineLayoutIf(bool condition);

        }
        #endregion
    }
}
