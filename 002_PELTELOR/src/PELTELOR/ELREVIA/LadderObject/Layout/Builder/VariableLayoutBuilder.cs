/*
 * Lays out a variable operand and records its navigation. Build takes a pre-built operand or runs
 * the nested OperandLayoutBuilder. Without the up/down stack option it returns the operand alone
 * with one navigation entry. With the option it places the operand after an insertion stack of
 * Before and Below positions and links those positions to the operand. Navigation is written only
 * when the operand has a path and the registry has been assigned.
 */
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObject.Layout.ModelNavigation;
using PELTELOR.ELREVIA.LadderObject.Layout.Options;
using System;
using System.Collections.Generic;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Builder
{
    public sealed class VariableLayoutBuilder : ILayoutBuilder<VariableLayoutBuilder, VariableLayoutBuilder.ISetup, LayoutElementBase>
    {
        private readonly SetupData _setup;

        /// <summary>
        /// Stays null unless assigned from elsewhere in the assembly; while null, both Register
        /// methods skip all work. Dictionary.Add throws on an existing key, so registering the same
        /// paths twice into one dictionary fails, for example when Build is called twice.
        /// </summary>
        internal Dictionary<ILadderPath, PathNavigationItem> _registeredPathNavs = null;

        public VariableLayoutBuilder(LayoutOptions options)
        {
            _setup = new(options);
        }

        #region public API

        public VariableLayoutBuilder Setup(Action<ISetup> action)
        {
            action(_setup);
            return this;
        }

        public LayoutElementBase Build()
        {
            // A pre-built operand set through WithOperand(LayoutElementBase) wins; the operand
            // builder is only run when none was given.
            LayoutElementBase lbeOperand = _setup.PreBuiltOperand ?? _setup.OperandBuilder.Build();

            if (!_setup.WithUpDownStack)
            {
                // we need to register the navigation here, otherwise it will not be added
                RegisterNavigation(lbeOperand.Path);

                return lbeOperand;
            }

            // The node path is the operand path with its part removed, then its parent; an operand
            // without a path gives null paths here, and stack navigation is then skipped.
            var pathNode = lbeOperand.Path?.WithoutPart()
                                     .GetParent();
            var pathVarInsert = pathNode?.WithPart(LadderPathPart.Before);
            var pathVarDown   = pathNode?.WithPart(LadderPathPart.Below);
            StackElement stackInsert = LayoutHelper.BuildInsertionStack(null,
                                                                        LayoutHelper.BuildPlainPositionElement(pathVarInsert), 
                                                                        pathVarDown, 
                                                                        true, 
                                                                        _setup.IsOnlineLayout);

            // The shelf takes the operand's path as its own.
            var result = new AxisShelfElement(new LayoutElementBase[] { stackInsert, lbeOperand}, 
                                              null, 
                                              null, 
                                              lbeOperand.Path);
            
            RegisterStackNavigation(lbeOperand.Path);

            return result;
        }
        #endregion

        #region helper methods

        /// <summary>
        /// Registers only the parent node: its default element is the node itself, its current
        /// element is the operand expression path, and it has no neighbours.
        /// </summary>
        private void RegisterNavigation(ILadderPath? path)
        {
            if (path is not null && _registeredPathNavs is not null)
            {
                var parentNodePath = path.WithoutPart()
                                         .GetParent();

                _registeredPathNavs.Add(parentNodePath, new PathNavigationItem(parentNodePath,                                           // defaultElementPath
                                                                               path.WithoutPart().WithPart(LadderPathPart.OperandExpression), // current
                                                                               nextLeft: null, nextRight: null, nextUp: null, nextDown: null));
            }
        }

        /// <summary>
        /// Links four entries. Above, Before and Below form a vertical chain through their up and
        /// down neighbours, and the right neighbour of each is the operand expression. Left from
        /// the parent node leads to Before. Above, Below and the parent node default to the operand
        /// expression, while Before defaults to itself. Example: from Above, down goes to Before
        /// and then Below, and right from any of them reaches the operand.
        /// </summary>
        private void RegisterStackNavigation(ILadderPath? path)
        {
            if (path is not null && _registeredPathNavs is not null)
            {
                var parentNodePath = path.WithoutPart()
                                         .GetParent();
                var pathVarUp      = parentNodePath.WithPart(LadderPathPart.Above);
                var pathVarInsert  = parentNodePath.WithPart(LadderPathPart.Before);
                var pathVarDown    = parentNodePath.WithPart(LadderPathPart.Below);
                var pathOperand    = path.WithoutPart().WithPart(LadderPathPart.OperandExpression);
                var pathOperandIns = pathOperand;

                _registeredPathNavs.Add(pathVarUp,      new PathNavigationItem(pathOperandIns, pathVarUp     , nextLeft: null, nextRight: pathOperand, nextUp: null         , nextDown: pathVarInsert));
                _registeredPathNavs.Add(pathVarInsert,  new PathNavigationItem(pathVarInsert , pathVarInsert , nextLeft: null, nextRight: pathOperand, nextUp: pathVarUp    , nextDown: pathVarDown));
                _registeredPathNavs.Add(pathVarDown,    new PathNavigationItem(pathOperandIns, pathVarDown   , nextLeft: null, nextRight: pathOperand, nextUp: pathVarInsert, nextDown: null));
                _registeredPathNavs.Add(parentNodePath, new PathNavigationItem(pathOperandIns, parentNodePath, nextLeft: pathVarInsert, nextRight: null, nextUp: null, nextDown: null));
                
                // An existing operand entry is replaced with a copy whose left neighbour is the
                // Before position, keeping its default, current, right, up and down values; when
                // no entry exists, none is created for the operand.
                if (_registeredPathNavs.TryGetValue(pathOperand, out var item))
                {
                    _registeredPathNavs[pathOperand] = new PathNavigationItem(item.DefaultElementPath, item.Current(out _, out _), 
                                                                              nextLeft:  pathVarInsert, 
                                                                              nextRight: item.Right(out _, out _), 
                                                                              nextUp:    item.Up(out _, out _), 
                                                                              nextDown:  item.Down(out _, out _));
                }
            }
        }

        #endregion

        #region interfaces

        #region "ISetup"

        public interface ISetup
        {
            VariableLayoutBuilder.ISetup WithOperand(Action<OperandLayoutBuilder.ISetup> setup);

            VariableLayoutBuilder.ISetup WithOperand(LayoutElementBase prebuiltElement);

            VariableLayoutBuilder.ISetup WithUpDownStackIf(bool condition);

            VariableLayoutBuilder.ISetup WithOnlineLayoutIf(bool condition);
        }
        #endregion

        #endregion

        #region helper class

        /// <summary>
        /// Configuration read by Build; the operand builder is created once and shared by every
        /// WithOperand(Action) call.
        /// </summary>
        private sealed class SetupData : ISetup
        {
            public SetupData(LayoutOptions options)
            {
                OperandBuilder = new OperandLayoutBuilder(options);
                PreBuiltOperand = null;
                WithUpDownStack = false;
            }
            public OperandLayoutBuilder OperandBuilder { get; private set; }

            public LayoutElementBase? PreBuiltOperand { get; private set; }

            public bool WithUpDownStack { get; private set; }

            public bool IsOnlineLayout { get; private set; }

            #region ISetup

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

            /// <summary>
            /// Both flags can only be switched on; passing false later leaves an earlier true in
            /// place.
            /// </summary>
            public ISetup WithUpDownStackIf(bool condition)
            {
                if (condition)
                {
                    WithUpDownStack = true;
                }

                return this;
            }

            public ISetup WithOnlineLayoutIf(bool condition)
            {
                if (condition)    
                {
                    IsOnlineLayout = true;
                }

                return this;
            }

            #endregion
        }

        #endregion
    }
}
