/*
 * Applies one ModificationCommand to the element whose path equals the target path. It returns a
 * newly built replacement, or null when the command does not fit that element or would change
 * nothing. Contacts, coils, in-variables and out-variables pass the command on to the Operand
 * overload, and inputs and outputs pass it to the Pin overload. Networks, blocks, jumps and
 * returns handle the command themselves. Negation, edge and storage commands each replace one
 * field of a Modifier and copy the other two. Block commands add or remove the EN input and the
 * ENO output, shifting the other pins so that the first real pin takes over EN's or ENO's wiring.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;

using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Modification.Visitors
{
    /// <summary>
    ///     This class checks the validity of a single command and in the validated case creates the new
    ///     resulting object.
    /// </summary>
    internal sealed class ExecuteCommandVisitor : ModificationVisitorBase
    {
        /// <summary>
        /// The one command applied at the target path; set in the constructor and never changed.
        /// </summary>
        private readonly ModificationCommand _command;

        #region C-tor
        /// <summary>
        ///     Constructor for ExecuteCommandVisitor.
        /// </summary>
        /// <param name="identificationModel">Reference to the <see cref="LadderDataModel" />.</param>
        /// <param name="targetPath">The targeted path.</param>
        /// <param name="command">The desired ModificationCommand</param>
        /// <param name="lvs">
        ///     This parameter represents the correct <see cref="AbstractLadderVisitorService" /> containing all
        ///     necessary objects for the visiting process.
        /// </param>
        /// <param name="dryRun">A flag indicating, whether this is a dry run or not.</param>
        public ExecuteCommandVisitor(IIdentificationModel identificationModel, ILadderPath targetPath, ModificationCommand command, ILadderVisitorService lvs, bool dryRun)
            : base(identificationModel, targetPath, lvs, dryRun)
        {
            this._command = command;
        }

        #endregion

        #region BaseFunctions
        /// <summary>
        /// No precondition is checked before traversal, so every visit goes on to
        /// ShouldPerformOperation.
        /// </summary>
        protected override bool CheckBeforeTraversal()
        {
            return true;
        }

        /// <summary>
        /// Only the element at exactly the target path is rebuilt; its ancestors and descendants
        /// are left as they are.
        /// </summary>
        protected override bool ShouldPerformOperation(ILadderPath path, object obj)
        {
            return path.Equals(this._targetPath);
        }

        /// <summary>
        /// The model, Sequence, ParallelOpen and ParallelClosed overloads always return null, so no
        /// command changes those levels.
        /// </summary>
        [ExcludeFromCodeCoverage]
        protected override LadderDataModel PerformOperation(LadderDataModel existingModel)
        {
            return null;
        }

        protected override Network PerformOperation(Network existingNetwork)
        {
            switch (this._command)
            {
                case ModificationCommand.SetOutCommented:
                    // Builds a copy with OutCommented true that keeps Id, Title, Comment, Label
                    // and the same Sequence; returns null if the network is already out-commented.
                    return existingNetwork.OutCommented
                        ? null
                        : new Network(existingNetwork.Id, existingNetwork.Title, existingNetwork.Comment,
                            existingNetwork.Label, true, existingNetwork.Sequence);

                case ModificationCommand.UnsetOutCommented:
                    // The reverse of SetOutCommented: a copy is built only if the network is
                    // currently out-commented.
                    return existingNetwork.OutCommented
                        ? new Network(existingNetwork.Id, existingNetwork.Title, existingNetwork.Comment,
                            existingNetwork.Label, false, existingNetwork.Sequence)
                        : null;

                // Every other command leaves a network unchanged.
                default:
                    return null;
            }
        }

        [ExcludeFromCodeCoverage]
        protected override Sequence PerformOperation(Sequence existingSequence)
        {
            return null;
        }

        protected override ILadderElement PerformOperation(Contact existingContact)
        {
            // Rejects edge commands on coils and storage commands on contacts before the operand
            // is looked at.
            if (!CheckCommandApplyableForElement(existingContact)) 
            { 
                return null;
            }

            // A null operand means the command either matches the current modifier or is not an
            // operand command, so no new Contact is built.
            Operand operand = PerformOperation(existingContact.Operand);

            if (operand != null)
            {
                return new Contact(operand);
            }

            return null;
        }

        protected override ILadderElement PerformOperation(Coil existingCoil)
        {
            if (!CheckCommandApplyableForElement(existingCoil))
            {
                return null;
            }

            // Same flow as for Contact: a new Coil is built only from a changed operand.
            Operand operand = PerformOperation(existingCoil.Operand);

            if (operand != null)
            {
                return new Coil(operand);
            }

            return null;
        }

        protected override ILadderElement PerformOperation(Block existingBlock)
        {
            switch (this._command)
            {
                case ModificationCommand.SetEn:
                    // EN is added only if it is missing.
                    return !existingBlock.En ? CreateBlockWithEN(existingBlock) : null;

                case ModificationCommand.SetEno:
                    // ENO needs EN to be set already. Since UnsetEn clears both, these commands
                    // never leave ENO set without EN.
                    return (!existingBlock.Eno && existingBlock.En) ? CreateBlockWithENO(existingBlock) : null;

                case ModificationCommand.UnsetEn:
                    // Removing EN also removes an ENO that is present, so the parent check looks
                    // at both pins.
                    return (existingBlock.En && !CheckParentForbiddsExecution(existingBlock, ModificationCommand.UnsetEn)) ? CreateBlockRemoveEN(existingBlock) : null;

                case ModificationCommand.UnsetEno:
                    // ENO can be removed only if it exists and the block's place in its parent
                    // Sequence allows it.
                    return (existingBlock.Eno && !CheckParentForbiddsExecution(existingBlock, ModificationCommand.UnsetEno)) ? CreateBlockRemoveENO(existingBlock) : null;

                default:
                    return null;
            }
        }

        protected override ILadderElement PerformOperation(StructuredTextBlock existingStructuredTextBlock)
        {
            // Structured text blocks accept no command.
            return null;
        }

        protected override ILadderElement PerformOperation(Jump existingJump)
        {
            switch (this._command)
            {
                case ModificationCommand.SetNegation:
                    // Builds a new Jump with the same Target and negation set; returns null if the
                    // jump is already negated.
                    return existingJump.Negation ? null : new Jump(existingJump.Target, true);

                case ModificationCommand.UnsetNegation:
                    return existingJump.Negation ? new Jump(existingJump.Target, false) : null;

                default:
                    return null;
            }
        }

        protected override ILadderElement PerformOperation(Return existingReturn)
        {
            switch (this._command)
            {
                case ModificationCommand.SetNegation:
                    // Same toggle as for Jump; a Return carries only its negation flag.
                    return existingReturn.Negation ? null : new Return(true);

                case ModificationCommand.UnsetNegation:
                    return existingReturn.Negation ? new Return(false) : null;

                default:
                    return null;
            }
        }

        protected override ILadderElement PerformOperation(InVariable existingInVariable)
        {
            // Accepts negation, edge commands and both "none" commands. Because IsSetToNoneCommand
            // includes SetStorageNone, an InVariable accepts that command but returns null for
            // SetStorageSet and SetStorageReset.
            if (!IsNegationCommand() && !IsEdgeDetectionCommand() && !IsSetToNoneCommand())
            {
                return null;
            }

            Operand operand = PerformOperation(existingInVariable.Operand);
            return operand != null ? new InVariable(operand) : null;
        }

        protected override ILadderElement PerformOperation(OutVariable existingOutVariable)
        {
            // Mirrors the InVariable rule: negation, storage commands and SetEdgeNone pass, while
            // SetEdgeRising and SetEdgeFalling return null.
            if (!IsNegationCommand() && !IsStorageCommand() && !IsSetToNoneCommand())
            {
                return null;
            }

            Operand operand = PerformOperation(existingOutVariable.Operand);
            return operand != null ? new OutVariable(operand) : null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(ParallelOpen existingParallelOpen)
        {
            return null;
        }

        [ExcludeFromCodeCoverage]
        protected override ILadderElement PerformOperation(ParallelClosed existingParallelClosed)
        {
            return null;
        }

        protected override Operand PerformOperation(Operand existingOperand)
        {
            // Dispatches by command group; each handler returns null if the modifier already holds
            // the requested value.
            switch (this._command)
            {
                case ModificationCommand.SetNegation:
                case ModificationCommand.UnsetNegation:
                    return HandleOperandNegationCommands(existingOperand);

                case ModificationCommand.SetEdgeNone:
                case ModificationCommand.SetEdgeRising:
                case ModificationCommand.SetEdgeFalling:
                    return HandleOperandEdgeCommands(existingOperand);

                case ModificationCommand.SetStorageNone:
                case ModificationCommand.SetStorageSet:
                case ModificationCommand.SetStorageReset:
                    return HandleOperandStorageCommands(existingOperand);

                default:
                    return null;
            }
        }

        /// <summary>
        /// isInput and isMainOutput come from the Input and Output overloads and limit which edge
        /// and storage commands a pin accepts.
        /// </summary>
        private Pin PerformOperation(Pin existingPin, bool isInput, bool isMainOutput)
        {
            switch (this._command)
            {
                case ModificationCommand.SetNegation:
                case ModificationCommand.UnsetNegation:

                    return HandlePinNegationCommands(existingPin);

                case ModificationCommand.SetEdgeNone:
                case ModificationCommand.SetEdgeRising:
                case ModificationCommand.SetEdgeFalling:
                    return HandlePinEdgeCommands(existingPin, isInput);

                case ModificationCommand.SetStorageNone:
                case ModificationCommand.SetStorageSet:
                case ModificationCommand.SetStorageReset:

                    return HandlePinStorageCommands(existingPin, isInput, isMainOutput);

                default:
                    return null;
            }
        }

        protected override Input PerformOperation(Input existingInput)
        {
            Pin pin = PerformOperation(existingInput.Pin, true, false);

            if (pin != null)
            {
                // Only the pin is replaced; the Input keeps the Sequence that feeds it.
                return new Input(pin, existingInput.Sequence);
            }

            return null;
        }

        protected override Output PerformOperation(Output existingOutput)
        {
            // An output without an OutVariable counts as the main output, which refuses
            // SetStorageSet and SetStorageReset.
            Pin pin = PerformOperation(existingOutput.Pin, false, existingOutput.OutVariable == null);

            if (pin != null)
            {
                // Only the pin is replaced; the Output keeps its OutVariable.
                return new Output(pin, existingOutput.OutVariable);
            }
            return null;
        }

        #endregion BaseFunctions

        #region Detail-Methodes

        private Operand HandleOperandNegationCommands(Operand existingOperand)
        {
            // Only SetNegation and UnsetNegation reach this method, so the final return handles
            // UnsetNegation.
            if (this._command == ModificationCommand.SetNegation)
            {
                return existingOperand.Modifier.Negation
                    ? null
                    : new Operand(existingOperand.Expression, existingOperand.Comment,
                        new Modifier(true, existingOperand.Modifier.Edge, existingOperand.Modifier.Storage));
            }

            return existingOperand.Modifier.Negation
                ? new Operand(existingOperand.Expression, existingOperand.Comment,
                    new Modifier(false, existingOperand.Modifier.Edge, existingOperand.Modifier.Storage))
                : null;
        }

        private Operand HandleOperandEdgeCommands(Operand existingOperand)
        {
            // Edge and Storage are copied from the old modifier. Example: Negation true, Edge
            // None, Storage Set under SetEdgeRising becomes Negation true, Edge Rising, Storage
            // Set.
            if (this._command == ModificationCommand.SetEdgeRising)
            {
                return existingOperand.Modifier.Edge == Edge.Rising
                    ? null
                    : new Operand(existingOperand.Expression, existingOperand.Comment,
                        new Modifier(existingOperand.Modifier.Negation, Edge.Rising,
                            existingOperand.Modifier.Storage));
            }

            if (this._command == ModificationCommand.SetEdgeFalling)
            {
                return existingOperand.Modifier.Edge == Edge.Falling
                    ? null
                    : new Operand(existingOperand.Expression, existingOperand.Comment,
                        new Modifier(existingOperand.Modifier.Negation, Edge.Falling,
                            existingOperand.Modifier.Storage));
            }

            // SetEdgeNone reaches this last return.
            return existingOperand.Modifier.Edge == Edge.None
                ? null
                : new Operand(existingOperand.Expression, existingOperand.Comment,
                    new Modifier(existingOperand.Modifier.Negation, Edge.None, existingOperand.Modifier.Storage));
        }

        private Operand HandleOperandStorageCommands(Operand existingOperand)
        {
            // Same pattern as the edge handler; SetStorageNone reaches the last return.
            if (this._command == ModificationCommand.SetStorageSet)
            {
                return existingOperand.Modifier.Storage == Storage.Set
                    ? null
                    : new Operand(existingOperand.Expression, existingOperand.Comment,
                        new Modifier(existingOperand.Modifier.Negation, existingOperand.Modifier.Edge, Storage.Set));
            }

            if (this._command == ModificationCommand.SetStorageReset)
            {
                return existingOperand.Modifier.Storage == Storage.Reset
                    ? null
                    : new Operand(existingOperand.Expression, existingOperand.Comment,
                        new Modifier(existingOperand.Modifier.Negation, existingOperand.Modifier.Edge, Storage.Reset));
            }

            return existingOperand.Modifier.Storage == Storage.None
                ? null
                : new Operand(existingOperand.Expression, existingOperand.Comment,
                    new Modifier(existingOperand.Modifier.Negation, existingOperand.Modifier.Edge, Storage.None));
        }

        private Pin HandlePinNegationCommands(Pin existingPin)
        {
            // Keeps the pin name and swaps only the negation flag; returns null if the flag
            // already has the requested value.
            if (this._command == ModificationCommand.SetNegation)
            {
                return existingPin.Modifier.Negation
                    ? null
                    : new Pin(existingPin.Name,
                        new Modifier(true, existingPin.Modifier.Edge, existingPin.Modifier.Storage));
            }

            return existingPin.Modifier.Negation
                ? new Pin(existingPin.Name, new Modifier(false, existingPin.Modifier.Edge, existingPin.Modifier.Storage))
                : null;
        }

        private Pin HandlePinEdgeCommands(Pin existingPin, bool isInput)
        {
            // Rising and falling edges are allowed only on input pins, while SetEdgeNone may reset
            // any pin.
            if (this._command == ModificationCommand.SetEdgeRising)
            {
                return (existingPin.Modifier.Edge == Edge.Rising || !isInput) ? null
                    : new Pin(existingPin.Name,
                        new Modifier(existingPin.Modifier.Negation, Edge.Rising, existingPin.Modifier.Storage));
            }

            if (this._command == ModificationCommand.SetEdgeFalling)
            {
                return (existingPin.Modifier.Edge == Edge.Falling || !isInput) ? null
                    : new Pin(existingPin.Name,
                        new Modifier(existingPin.Modifier.Negation, Edge.Falling, existingPin.Modifier.Storage));
            }

            return existingPin.Modifier.Edge == Edge.None
                ? null
                : new Pin(existingPin.Name,
                    new Modifier(existingPin.Modifier.Negation, Edge.None, existingPin.Modifier.Storage));
        }

        private Pin HandlePinStorageCommands(Pin existingPin, bool isInput, bool isMainOutput = false)
        {
            // Set and Reset storage are allowed only on output pins that have an OutVariable,
            // while SetStorageNone may clear any pin.
            if (this._command == ModificationCommand.SetStorageSet)
            {
                return (existingPin.Modifier.Storage == Storage.Set || isInput || isMainOutput) ? null
                    : new Pin(existingPin.Name,
                        new Modifier(existingPin.Modifier.Negation, existingPin.Modifier.Edge, Storage.Set));
            }

            if (this._command == ModificationCommand.SetStorageReset)
            {
                return ((existingPin.Modifier.Storage == Storage.Reset) | isInput | isMainOutput) ? null
                    : new Pin(existingPin.Name,
                        new Modifier(existingPin.Modifier.Negation, existingPin.Modifier.Edge, Storage.Reset));
            }

            return existingPin.Modifier.Storage == Storage.None
                ? null
                : new Pin(existingPin.Name,
                    new Modifier(existingPin.Modifier.Negation, existingPin.Modifier.Edge, Storage.None));
        }

        /// <summary>
        /// Inserts EN as input 0. EN takes the first input's Sequence, or Sequence.Void if the
        /// block has no inputs. The first pin is then rebuilt with the same name and modifier but
        /// fed by a new InVariable whose operand is "???". Later inputs shift up by one. Example:
        /// [IN1←A, IN2←B] becomes [EN←A, IN1←"???", IN2←B]. InputsWithoutEn undoes this.
        /// </summary>
        private Block CreateBlockWithEN(Block existingBlock)
        {
            var newInputs = new Input[existingBlock.Inputs.Length + 1];
            var firstInput = existingBlock.Inputs.Length > 0 ? existingBlock.Inputs[0] : null;
            var newEN = new Pin("EN", Modifier.None);
            Sequence input = firstInput?.Sequence ?? Sequence.Void;
            newInputs[0] = new Input(newEN, input);

            if (firstInput != null)
            {
                var secondInput = new Input(new Pin(firstInput.Pin.Name, firstInput.Pin.Modifier), Sequence.Single(new InVariable(new Operand("???", null, Modifier.None))));
                newInputs[1] = secondInput;
                for (int i = 1; i < existingBlock.Inputs.Length; i ++)
                {
                    newInputs[i + 1] = existingBlock.Inputs[i];
                }
            }
            
            return new Block(existingBlock.BlockType, existingBlock.Instance, existingBlock.CallType, newInputs, existingBlock.Outputs, true, existingBlock.Eno);
        }

        /// <summary>
        /// Inserts ENO as output 0 with no OutVariable and shifts the existing outputs up by one.
        /// Example: [Q without a variable] becomes [ENO, Q→"???"]. OutputsWithoutEno hands ENO's
        /// variable back to the first real output.
        /// </summary>
        private Block CreateBlockWithENO(Block existingBlock)
        {
            var newOutputs = new Output[existingBlock.Outputs.Length + 1];

            var newENO = new Pin("ENO", Modifier.None);

            newOutputs[0] = new Output(newENO, null);

            for (int i = 0; i < existingBlock.Outputs.Length; i++ )
            {
                //If there is an existing output that has no OutVar set yet, we give it one to avoid an INVALID Ladder Graf
                if (existingBlock.Outputs[i].OutVariable == null)
                {
                    newOutputs[i + 1] = new Output(new Pin(existingBlock.Outputs[i].Pin.Name, existingBlock.Outputs[i].Pin.Modifier),
                        new OutVariable(new Operand("???", null, Modifier.None)));
                }
                else
                {
                    newOutputs[i + 1] = existingBlock.Outputs[i];
                }
            }

            return new Block(existingBlock.BlockType, existingBlock.Instance, existingBlock.CallType, existingBlock.Inputs, newOutputs, existingBlock.En, true);
        }

        /// <summary>
        /// Eno is passed as false in every case, and an ENO output is stripped first if present, so
        /// the result never holds ENO without EN.
        /// </summary>
        private Block CreateBlockRemoveEN(Block existingBlock)
        {

            var newInputs = InputsWithoutEn(existingBlock.Inputs);

            var newOutputs = existingBlock.Outputs;
            if (existingBlock.Eno)
            {
                newOutputs = OutputsWithoutEno(existingBlock.Outputs);
            }
            return new Block(existingBlock.BlockType, existingBlock.Instance, existingBlock.CallType, newInputs, newOutputs, false, false);
        }

        private Block CreateBlockRemoveENO(Block existingBlock)
        {
            var newOutputs = OutputsWithoutEno(existingBlock.Outputs);


            return new Block(existingBlock.BlockType, existingBlock.Instance, existingBlock.CallType, existingBlock.Inputs, newOutputs, existingBlock.En, false);
        }

        /// <summary>
        /// Expects ENO at index 0. The pin at index 1 is rebuilt with ENO's OutVariable, and the
        /// remaining outputs shift down by one. Example: [ENO→X, Q→"???", R→Y] becomes [Q→X, R→Y].
        /// When ENO is the only output, an empty array is returned.
        /// </summary>
        private Output[] OutputsWithoutEno(Output[] existingOutputs)
        {
            var newOutputs = new Output[existingOutputs.Length -1];

            var enoOutput = existingOutputs[0];
            var secondOutput = existingOutputs.Length > 1 ? existingOutputs[1] : null;
            if (secondOutput != null)
            {
                newOutputs[0] = new Output(new Pin(secondOutput.Pin.Name, secondOutput.Pin.Modifier), enoOutput.OutVariable);
            } 
            else
            {
                return Array.Empty<Output>();
            }

            for (int i = 1; i < newOutputs.Length; i ++)
            {
                newOutputs[i] = existingOutputs[i + 1];
            }

            return newOutputs;
        }

        /// <summary>
        /// Expects EN at index 0. The former first real input gets EN's Sequence, and later inputs
        /// shift down by one. Example: [EN←A, IN1←"???", IN2←B] becomes [IN1←A, IN2←B]. A block
        /// whose only input is EN ends up with no inputs.
        /// </summary>
        private Input[] InputsWithoutEn(Input[] existingInputs)
        {
            var newInputs = new Input[existingInputs.Length - 1];

            var en = existingInputs[0];
            var firstInput = existingInputs.Length > 1 ? existingInputs[1] : null;

            if (firstInput != null)
            {
                newInputs[0] = new Input(new Pin(firstInput.Pin.Name, firstInput.Pin.Modifier), en.Sequence);
            }
            else
            {
                return Array.Empty<Input>();
            }

            for (int i = 1; i < newInputs.Length; i ++)
            {
                newInputs[i] = existingInputs[i + 1];
            }

            return newInputs;
        }

        /// <summary>
        /// Returns true when the block's place in its parent Sequence forbids removing EN or ENO.
        /// </summary>
        private bool CheckParentForbiddsExecution(Block existingBlock, ModificationCommand commandToCheck)
        {
            // The block sits at _targetPath, so the parent path gives the Sequence that holds it.
            var parentpath = _targetPath.GetParent();
            Sequence parent = this._identificationModel.GetObject(parentpath) as Sequence;
            Debug.Assert(parent != null, "A Block always has to be Part of a Sequence!");

            // isFirst is true when the block is not the Sequence's first element and has exactly
            // one input, which is EN when En is set, so removing EN would leave it with no inputs.
            // isLast applies the same test to the last element and a single output, which is ENO.
            bool isFirst = !existingBlock.Equals(parent.Elements[0]) && existingBlock.Inputs.Length == 1;
            bool isLast  = !existingBlock.Equals(parent.Elements[parent.Elements.Length - 1]) && existingBlock.Outputs.Length == 1;


            if (commandToCheck == ModificationCommand.UnsetEn)
            {
                // With ENO set, removing EN also removes ENO, so the output-side test applies too.
                return isFirst || ((existingBlock.Eno) && isLast);
            }
            if (commandToCheck == ModificationCommand.UnsetEno)
            {
                return isLast;
            }

            return true; // false positives for forbidden == fine
        }

        /// <summary>
        /// Only coils and contacts are restricted here; every other element type passes.
        /// </summary>
        private bool CheckCommandApplyableForElement(ILadderElement element)
        {
            if (element is Coil && IsEdgeDetectionCommand()) 
            { 
                return false; 
            }
            if (element is Contact && IsStorageCommand())
            {
                return false;
            }
            return true;
        }

        #endregion  DetailFunctions

        #region Helper Functions
        private bool IsNegationCommand() => this._command == ModificationCommand.SetNegation || this._command == ModificationCommand.UnsetNegation;
        /// <summary>
        /// Covers the "none" command of both the storage group and the edge group.
        /// </summary>
        private bool IsSetToNoneCommand() => this._command == ModificationCommand.SetStorageNone || this._command == ModificationCommand.SetEdgeNone;
        private bool IsStorageCommand() => this._command == ModificationCommand.SetStorageNone || this._command == ModificationCommand.SetStorageSet || this._command == ModificationCommand.SetStorageReset;
        private bool IsEdgeDetectionCommand() => this._command == ModificationCommand.SetEdgeNone || this._command == ModificationCommand.SetEdgeFalling || this._command == ModificationCommand.SetEdgeRising;
        #endregion HelperFunctions
    }
}
