/*
 * Answers the LD services' questions about blocks, pins and operands. Every block question first
 * tries GetOperatorInformation, which uses the static operator table and then a scan for a type
 * conversion; only a name that is no operator is looked up as a signature of the locus' project.
 * Operand and pin questions end in a declared variable: FindVariable looks for it among the
 * variables of the locus' own POU, and FindPinVariable follows a ladder path to a pin and then to
 * its block's signature. The class has no instance state, so one instance can serve all calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.LanguageModel;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.POUImage;

namespace PELTELOR.ELREVIA.LadderObjectAP.LanguageModel
{
    /// <summary>
    /// Answers the LD services' questions about blocks and operands from the operators of the
    /// language and from the signatures the IDE compiler holds for the locus' project.
    /// </summary>
    public sealed class SymbolInformationService : ISymbolInformationService4
    {
        /// <summary>
        /// Upper bound for operators with extensible inputs, so the check in CanAddPinForBlock does
        /// not stop adding pins to them.
        /// </summary>
        private const int Extensible = int.MaxValue;

        /// <summary>
        /// Keyed case-insensitively; each entry holds the operator, the minimum input count and the
        /// maximum input count. For example, SUB takes exactly 2 inputs, and MUX takes at least 3
        /// with no upper limit.
        /// </summary>
        private static readonly Dictionary<string, Tuple<Operator, int, int>> s_operators =
            new Dictionary<string, Tuple<Operator, int, int>>(StringComparer.OrdinalIgnoreCase)
            {
                ["AND"] = Tuple.Create(Operator.And, 2, Extensible),
                ["OR"] = Tuple.Create(Operator.Or, 2, Extensible),
                ["XOR"] = Tuple.Create(Operator.Xor, 2, Extensible),
                ["ADD"] = Tuple.Create(Operator.Add, 2, Extensible),
                ["MUL"] = Tuple.Create(Operator.Mul, 2, Extensible),
                ["SUB"] = Tuple.Create(Operator.Sub, 2, 2),
                ["DIV"] = Tuple.Create(Operator.Div, 2, 2),
                ["GT"] = Tuple.Create(Operator.Gt, 2, Extensible),
                ["GE"] = Tuple.Create(Operator.Ge, 2, Extensible),
                ["EQ"] = Tuple.Create(Operator.Eq, 2, Extensible),
                ["LE"] = Tuple.Create(Operator.Le, 2, Extensible),
                ["LT"] = Tuple.Create(Operator.Lt, 2, Extensible),
                ["NE"] = Tuple.Create(Operator.Ne, 2, 2),
                ["SEL"] = Tuple.Create(Operator.Sel, 3, 3),
                ["LIMIT"] = Tuple.Create(Operator.Limit, 3, 3),
                ["MUX"] = Tuple.Create(Operator.Mux, 3, Extensible),
            };

        /// <summary>
        /// The answer of GetBlockSymbolInformation: the call type and the typed input and output
        /// parameters.
        /// </summary>
        private sealed class BlockSymbolInformation : IBlockSymbolInformation
        {
            public Operator CallType { get; set; }

            public IParameter[] Inputs { get; set; }

            public IParameter[] Outputs { get; set; }
        }

        /// <summary>
        /// The answer of GetOperandSymbolInformation; both strings are empty, not null, for an
        /// undeclared operand.
        /// </summary>
        private sealed class OperandSymbolInformation : IOperandSymbolInformation
        {
            public string Comment { get; set; }

            public string Address { get; set; }
        }

        public IOperatorInformation GetOperatorInformation(string op)
        {
            if (op == null)
                return null;
            // The name is trimmed first, so " and " finds AND.
            if (s_operators.TryGetValue(op.Trim(), out var entry))
                return new OperatorInformation(entry.Item1, entry.Item2, entry.Item3);
            var scanner = APEnvironment.LanguageModelMgr.CreateScanner(op, false, false, false, false);
            // A name that is not in the table counts as an operator only when the scanner reads
            // exactly one token and that token is a conversion. The calls short-circuit, so text
            // of two tokens fails on the last check.
            return scanner.GetNext(out var token) && scanner.GetConversion(token, out _, out _) && !scanner.GetNext(out _)
                ? new OperatorInformation(op.Trim())
                : null;
        }

        /// <summary>
        /// An operator gets its default pins, a declared POU the pins of its variables, and any other
        /// type two placeholder inputs and one output.
        /// </summary>
        public Block GetPrototypeBlock(string blockType, ILocus locus)
        {
            var operatorInformation = GetOperatorInformation(blockType);
            // Operators take precedence over a POU of the same name.
            if (operatorInformation != null)
                return new Block(blockType, BlockHelper.CreateEmptyOperand(), CallType.None,
                    BlockHelper.CreateOperatorInputs(operatorInformation, out _), BlockHelper.CreateDefaultOutputs(), false, false);

            var signature = LanguageModelUtil.FindSignatureByName(blockType, locus, matchValueStatus: false);
            // An unknown type still gets a block, with placeholder pins, so the user can place it
            // before it is declared.
            if (signature == null)
                return new Block(blockType, BlockHelper.CreateEmptyOperand(), CallType.None,
                    BlockHelper.CreateTwoDefaultInputs(), BlockHelper.CreateDefaultOutputs(), false, false);

            var outputs = BlockHelper.CreateOutputsFromVariables(signature.Variables);
            // Functions and methods return a value, so the default output goes first, ahead of the
            // outputs taken from the declared variables.
            if (signature.Kind == SignatureKind.Function || signature.Kind == SignatureKind.Method)
                outputs = BlockHelper.CreateDefaultOutputs().Concat(outputs).ToArray();
            // Only a function block needs an instance, shown as a question operand until the user
            // names one.
            var instance = signature.Kind == SignatureKind.FunctionBlock ? BlockHelper.CreateQuestionOperand() : BlockHelper.CreateEmptyOperand();
            return new Block(signature.Name, instance, GetCallType(signature.Kind),
                BlockHelper.CreateInputsFromVariables(signature.Variables), outputs, false, false);
        }

        public Operator GetBlockCallType(string blockType, ILocus locus)
        {
            var operatorInformation = GetOperatorInformation(blockType);
            if (operatorInformation != null)
                return operatorInformation.Operator;
            var signature = LanguageModelUtil.FindSignatureByName(blockType, locus, matchValueStatus: false);
            // A function block maps to Instantiation and a method to MethodCall; any other kind,
            // and an unknown name, map to Call.
            if (signature?.Kind == SignatureKind.FunctionBlock)
                return Operator.Instantiation;
            return signature?.Kind == SignatureKind.Method ? Operator.MethodCall : Operator.Call;
        }

        public IImageContent GetBlockImage(string blockType, bool outCommented, ILocus locus)
        {
            var operatorInformation = GetOperatorInformation(blockType);
            if (operatorInformation != null)
                return ImageContent.GetImageContentForOperator(operatorInformation, outCommented);
            // An image is given only when the signature also implements IPOUImageProperty2;
            // otherwise the result is null.
            return LanguageModelUtil.FindSignatureByName(blockType, locus, matchValueStatus: false) is IPOUImageProperty2 image
                ? ImageContent.GetImageContentFromImageProperty(image, outCommented)
                : null;
        }

        public IBlockSymbolInformation GetBlockSymbolInformation(string blockType, ILocus locus)
        {
            var operatorInformation = GetOperatorInformation(blockType);
            if (operatorInformation != null)
            {
                // The inputTypes array lines up with the returned inputs by index, and the Select
                // pairs them by that index. Operators report no outputs here.
                var inputs = BlockHelper.CreateOperatorInputs(operatorInformation, out var inputTypes);
                return new BlockSymbolInformation
                {
                    CallType = operatorInformation.Operator,
                    Inputs = inputs.Select((input, i) => (IParameter)new Parameter { Name = input.Pin.Name, Type = inputTypes[i] }).ToArray(),
                    Outputs = new IParameter[0],
                };
            }
            var signature = LanguageModelUtil.FindSignatureByName(blockType, locus, matchValueStatus: false);
            if (signature == null)
                return null;
            // GetBlockCallType repeats the operator check and the signature lookup to find the
            // call type.
            return new BlockSymbolInformation
            {
                CallType = GetBlockCallType(blockType, locus),
                Inputs = BlockHelper.CreateInputParametersFromVariables(signature.Variables),
                Outputs = BlockHelper.CreateOutputParametersFromVariables(signature.Variables),
            };
        }

        /// <summary>
        /// The comment and address of a variable declared in the locus' POU; an undeclared operand has
        /// neither.
        /// </summary>
        public IOperandSymbolInformation GetOperandSymbolInformation(string operandExpression, ILocus locus)
        {
            var variable = FindVariable(operandExpression, locus);
            // Always returns an object; a missing variable gives empty strings.
            return new OperandSymbolInformation { Comment = variable?.Comment ?? string.Empty, Address = variable?.Address ?? string.Empty };
        }

        /// <summary>
        /// The type of the variable an operand names, else the type of the pin the path points to.
        /// </summary>
        public string GetTypeOfItem(string operandExpression, ILadderPath path, IIdentificationModel identModel, ILocus locus)
        {
            // The operand's own name is tried first, and the pin path only when that name is not
            // declared in the POU.
            var variable = FindVariable(operandExpression, locus) ?? FindPinVariable(path, identModel, locus);
            return variable == null ? string.Empty : LanguageModelUtil.GetVariableType(variable);
        }

        /// <summary>
        /// Only operators with extensible inputs take another pin.
        /// </summary>
        public bool CanAddPinForBlock(Block targetBlock, int indexOfPin)
        {
            var operatorInformation = GetOperatorInformation(targetBlock.BlockType);
            // OperatorInputCount leaves out the EN pin. For example, an AND block with EN and 3
            // inputs counts 3, and 3 < Extensible allows a new pin, while a SUB block with 2
            // inputs gives 2 < 2, which is false.
            return operatorInformation != null && OperatorInputCount(targetBlock) < operatorInformation.MaxInputPinCount;
        }

        /// <summary>
        /// Pins of an operator may go as long as its minimum of inputs stays.
        /// </summary>
        public bool CanRemovePinsForBlock(Block targetBlock, int[] indicesOfPins)
        {
            var operatorInformation = GetOperatorInformation(targetBlock.BlockType);
            var count = OperatorInputCount(targetBlock);
            // Duplicates are dropped so that an index listed twice counts once.
            var indices = indicesOfPins.Distinct().ToArray();
            // Every index must point at an input other than EN. For example, an ADD block with 3
            // inputs and indices {0, 0, 2} gives {0, 2}, and 3 - 2 = 1 is below the minimum of 2,
            // so the answer is false.
            return operatorInformation != null && indices.All(i => i >= 0 && i < count) &&
                count - indices.Length >= operatorInformation.MinInputPinCount;
        }

        /// <summary>
        /// The default name with the first number that no variable of the locus' POU has yet.
        /// </summary>
        public string GetAutoname(string defaultName, ILadderPath[] itemPaths, IIdentificationModel identModel, ILocus locus)
        {
            var number = 1;
            // The match ignores case. For example, with Var1 and Var2 declared, "Var" gives
            // "Var3". Without a locus, no variable is found, so the answer is "Var1".
            while (FindVariable(defaultName + number, locus) != null)
                number++;
            return defaultName + number;
        }

        public string BuildSymbolInfoTooltip(string symbol, ILocus locus)
        {
            var variable = FindVariable(symbol, locus);
            // A declared variable takes precedence over a POU of the same name.
            if (variable != null)
                return Describe(variable);
            var signature = LanguageModelUtil.FindSignatureByName(symbol, locus, matchValueStatus: false);
            // The enum name comes before the POU name, as in "FunctionBlock TON"; an unknown
            // symbol gives an empty string.
            return signature == null ? string.Empty : $"{signature.Kind} {signature.Name}";
        }

        public string BuildToolTipForParameter(ILadderPath path, IIdentificationModel identModel, ILocus locus)
        {
            var variable = FindPinVariable(path, identModel, locus);
            return variable == null ? string.Empty : Describe(variable);
        }

        private static string Describe(IVariable variable)
        {
            // Address and Comment are expected to be non-null, because their Length is read. For
            // example, Start of type BOOL with the comment "start button" and no address gives
            // "Start : BOOL // start button".
            var text = $"{variable.OrgName} : {LanguageModelUtil.GetVariableType(variable)}";
            if (variable.Address.Length > 0)
                text += $" AT {variable.Address}";
            return variable.Comment.Length > 0 ? $"{text} // {variable.Comment}" : text;
        }

        private static CallType GetCallType(SignatureKind kind)
        {
            // Any kind other than function block, program or method maps to Function.
            switch (kind)
            {
                case SignatureKind.FunctionBlock: return CallType.FunctionBlock;
                case SignatureKind.Program: return CallType.Program;
                case SignatureKind.Method: return CallType.Method;
                default: return CallType.Function;
            }
        }

        private static int OperatorInputCount(Block block)
        {
            // EN sits in Inputs but does not count toward the operator's input limits.
            return block.Inputs.Length - (block.En ? 1 : 0);
        }

        private static IVariable FindVariable(string name, ILocus locus)
        {
            // The locus' own POU is found by its object guid rather than by name; a null locus or
            // an unknown object gives null.
            var pou = locus == null ? null : APEnvironment.LanguageModelMgr.FindSignature(locus.ProjectHandle, locus.ObjectGuid);
            // The name is trimmed and compared case-insensitively, and the first matching variable
            // wins.
            return pou?.Variables.FirstOrDefault(v => string.Equals(v.OrgName, name?.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The declared variable of the block's POU that a pin path (or a path into a pin) stands for.
        /// </summary>
        private static IVariable FindPinVariable(ILadderPath path, IIdentificationModel identModel, ILocus locus)
        {
            // WithoutPart lets a path that points into a pin resolve to the pin itself.
            var pinPath = path?.WithoutPart();
            var pin = identModel?.GetObject(pinPath);
            // Only Input and Output objects have a pin name; any other object ends the lookup with
            // null.
            var name = (pin as Input)?.Pin.Name ?? (pin as Output)?.Pin.Name;
            // The parent of the pin path is taken as the block that holds the pin.
            var block = name == null ? null : identModel.GetObject(pinPath.GetParent()) as Block;
            var signature = block == null ? null : LanguageModelUtil.FindSignatureByName(block.BlockType, locus, matchValueStatus: false);
            // The pin name is compared case-insensitively with the variables of the block's
            // signature, without trimming.
            return signature?.Variables.FirstOrDefault(v => string.Equals(v.OrgName, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
