/*
 * Builds the input pins, output pins and parameter lists for ladder blocks. Operator blocks get
 * their inputs from CreateOperatorInputs, which uses fixed named pins for SEL, LIMIT and MUX and
 * placeholder inputs for every other operator. Blocks backed by declared variables get pins and
 * parameters from the variable list. Both kinds are filtered by the same two private relevance
 * checks and keep the variables' order, so a pin and a parameter built for the same variable share
 * its name and position.
 */
using System;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.LanguageModel;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ELREVIA.LadderObjectAP.LanguageModel
{
    public static class BlockHelper
    {
        /// <summary>
        /// Returns the inputs and, through inputTypes, one type name for the input at the same
        /// index. SEL, LIMIT and MUX always get three pins whatever opInfo's pin counts say, and
        /// MUX's two data pins have empty names after the K selector.
        /// </summary>
        public static Input[] CreateOperatorInputs(IOperatorInformation opInfo, out string[] inputTypes)
        {
            Input[] inputs;
            if (opInfo.Operator == Operator.Sel)
            {
                inputs = new Input[3]
                {
                    new Input(new Pin("G", Modifier.None), Sequence.Void),
                    new Input(new Pin("IN0", Modifier.None), Sequence.Void),
                    new Input(new Pin("IN1", Modifier.None), Sequence.Void)
                };

                inputTypes = new string[3] { "BOOL", "ANY", "ANY" };
            }
            else if (opInfo.Operator == Operator.Limit)
            {
                inputs = new Input[3]
                {
                    new Input(new Pin("MN", Modifier.None), Sequence.Void),
                    new Input(new Pin("IN", Modifier.None), Sequence.Void),
                    new Input(new Pin("MX", Modifier.None), Sequence.Void)
                };

                inputTypes = new string[3] { "ANY", "ANY", "ANY" };
            }
            else if (opInfo.Operator == Operator.Mux)
            {
                inputs = new Input[3]
                {
                    new Input(new Pin("K", Modifier.None), Sequence.Void),
                    new Input(new Pin(string.Empty, Modifier.None), Sequence.Void),
                    new Input(new Pin(string.Empty, Modifier.None), Sequence.Void)
                };

                inputTypes = new string[3] { "ANY", "ANY", "ANY" };
            }
            else
            {
                // Every other operator gets MinInputPinCount unnamed inputs holding a "???"
                // operand, each paired with an empty type string; a count of 2 yields two
                // placeholder inputs and two empty types.
                inputs = Enumerable.Repeat(new Input(Pin.Empty,
                    Sequence.Single(new InVariable(CreateQuestionOperand()))), opInfo.MinInputPinCount).ToArray();

                inputTypes = Enumerable.Repeat(string.Empty, opInfo.MinInputPinCount).ToArray();
            }

            return inputs;
        }

        /// <summary>
        /// Two placeholder inputs of the same form as the default operator inputs, each built with
        /// its own operand.
        /// </summary>
        internal static Input[] CreateTwoDefaultInputs()
        {
            return new Input[2]
            {
                new Input(Pin.Empty, Sequence.Single(new InVariable(CreateQuestionOperand()))),
                new Input(Pin.Empty, Sequence.Single(new InVariable(CreateQuestionOperand())))
            };
        }

        internal static Output[] CreateDefaultOutputs()
        {
            // A single unnamed output with no sequence attached.
            return new Output[1] { new Output(Pin.Empty, null) };
        }

        internal static Input[] CreateInputsFromVariables(IVariable[] variables)
        {
            // One pin per relevant input variable, named after its OrgName and holding an empty
            // operand, in the order the variables are given.
            return variables.Where(v => IsRelevantInput(v))
                .Select(v => new Input(new Pin(v.OrgName, Modifier.None),
                Sequence.Single(new InVariable(Operand.Void)))).ToArray();
        }

        internal static Output[] CreateOutputsFromVariables(IVariable[] variables)
        {
            return variables.Where(v => IsRelevantOutput(v))
                .Select(v => new Output(new Pin(v.OrgName, Modifier.None), null)).ToArray();
        }

        internal static Operand CreateEmptyOperand() { return Operand.Void; }

        internal static Operand CreateQuestionOperand() { return new Operand("???", string.Empty, Modifier.None); }

        internal static PELTELOR.ELREVIA.LadderObject.LanguageModel.IParameter[] CreateInputParametersFromVariables(IVariable[] variables)
        {
            // Each parameter takes the variable's OrgName and the type reported by
            // LanguageModelUtil, so it matches the pin built for the same variable.
            PELTELOR.ELREVIA.LadderObject.LanguageModel.IParameter[] parameters = variables.Where(v => IsRelevantInput(v))
                .Select(v => new Parameter { Name = v.OrgName, Type = LanguageModelUtil.GetVariableType(v) }).ToArray();
            return parameters;
        }

        internal static PELTELOR.ELREVIA.LadderObject.LanguageModel.IParameter[] CreateOutputParametersFromVariables(IVariable[] variables)
        {
            PELTELOR.ELREVIA.LadderObject.LanguageModel.IParameter[] parameters = variables.Where(v => IsRelevantOutput(v))
                .Select(v => new Parameter { Name = v.OrgName, Type = LanguageModelUtil.GetVariableType(v) }).ToArray();
            return parameters;
        }

        private static bool IsRelevantInput(IVariable v)
        {
            // Only variables with the input flag are relevant. Hidden variables and
            // "input_constant" variables are excluded.
            return v.HasFlag(VarFlag.VarInput) && !v.HasAttribute(CompileAttributes.ATTRIBUTE_HIDE) &&
                !v.HasAttribute("input_constant");
        }

        private static bool IsRelevantOutput(IVariable v)
        {
            // Variables flagged as both input and output are rejected here, so an in-out variable
            // appears only among the inputs; hidden variables are excluded just as they are for
            // inputs.
            return v.HasFlag(VarFlag.VarOutput) && !v.HasFlag(VarFlag.VarInput) &&
                !v.HasAttribute(CompileAttributes.ATTRIBUTE_HIDE);
        }
    }
}
