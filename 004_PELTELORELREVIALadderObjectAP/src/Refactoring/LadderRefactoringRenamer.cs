/*
 * Carries out rename refactorings inside a ladder data model. PerformOperation gathers the rename
 * operations of each affected object, ordered by LadderObjectsToRenameRefactorComparer with inputs
 * and outputs first and each object's occurrences taken from the end of its text backwards. Each
 * occurrence becomes either a plain text edit (ChangeTextsParameters) or a block edit
 * (ReplaceBlockTextsParameters). GetNodeText and IsRelatedToBlockType decide which text an
 * occurrence belongs to, and they may narrow its range to one part of a dotted block type. Plain
 * text edits are applied as one batch before all block edits, and each batch gets its own
 * EditorState and modification promise.
 */
namespace PELTELOR.ELREVIA.LadderObjectAP.Refactoring
{
    using System.Collections.Generic;
    using System.Linq;
    using PELTELOR.ELREVIA.LadderObject;
    using PELTELOR.ELREVIA.LadderObject.Identification;
    using PELTELOR.ELREVIA.LadderObject.Modification;
    using PELTELOR.ELREVIA.LadderObjectAP.Util;
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.LanguageModel;
    using PELTELOR.ElreVia.LanguageModelUtilities;
    using PELTELOR.ElreVia.Refactoring;

    /// <summary>
    /// Pairs a block path with the full set of block texts to write. GetBlockTexts splits a list
    /// into two arrays with matching indexes for the batched block replacement.
    /// </summary>
    internal sealed class ReplaceBlockTextsParameters
    {
        internal ILadderPath Path { get; }
        internal BlockTexts BlockTexts { get; }

        public ReplaceBlockTextsParameters(ILadderPath path, BlockTexts blockTexts)
        {
            Path = path;
            BlockTexts = blockTexts;
        }

        public static BlockTexts[] GetBlockTexts(List<ReplaceBlockTextsParameters> parameters, out ILadderPath[] paths)
        {
            paths = parameters.Select(p => p.Path).ToArray();
            return parameters.Select(p => p.BlockTexts).ToArray();
        }
    }

    /// <summary>
    /// Describes one text edit: replace Length characters at Offset of the text at Path with Text.
    /// GetArrays splits a list into four index-aligned arrays, which is the form the batched
    /// ChangeTexts call takes.
    /// </summary>
    internal sealed class ChangeTextsParameters
    {
        internal ILadderPath Path { get; }
        internal string Text { get; }
        internal int Offset { get; }
        internal int Length { get; }

        public ChangeTextsParameters(ILadderPath path, string text, int offset, int length)
        {
            Path = path;
            Text = text;
            Offset = offset;
            Length = length;
        }

        public static void GetArrays(List<ChangeTextsParameters> parameters, out ILadderPath[] paths, out string[] texts, out int[] offsets, out int[] lengths)
        {
            paths = parameters.Select(p => p.Path).ToArray();
            texts = parameters.Select(p => p.Text).ToArray();
            offsets = parameters.Select(p => p.Offset).ToArray();
            lengths = parameters.Select(p => p.Length).ToArray();
        }
    }

    internal sealed class LadderObjectsToRenameRefactorComparer : IComparer<object>
    {
        private readonly IIdentificationModel IdentificationModel;

        public LadderObjectsToRenameRefactorComparer(IIdentificationModel identificationModel)
        {
            IdentificationModel = identificationModel;
        }

        /// <summary>
        /// This compare methode brings the objects in the order which is required for the renaming, because an input and output 
        /// may contain name changes which need to be propagated to the whole placeholder generating new ICrossRefContexts, but
        /// if the item at one index still contains the same ICrossRefContext the offset changes of the items than it might cause 
        /// issues with the replaceBlockText and the stored cross reference element positions. So the assumption is to put the replacement of the
        /// block after the placeholders, to ensure the renaming of placeholders and afterwards the renaming of the machine text including all blocks.
        /// </summary>
        public int Compare(object x, object y)
        {
            var ladderPathX = this.IdentificationModel.GetPath(x);
            var ladderPathY = this.IdentificationModel.GetPath(y);

            // Inputs and outputs sort before every other object, and among themselves they sort by
            // ladder path. Any two other objects compare equal, so their relative order is left to
            // the sort.
            if (x is Output || x is Input)
            {
                if (y is Output || y is Input)
                {
                    return ladderPathX.CompareTo(ladderPathY);
                }

                return -1;
            }

            if (y is Output || y is Input)
            {
                return 1;
            }

            return 0;
        }
    }

    internal class LadderRefactoringRenamer : AbstractLadderRefactorer
    {
        public LadderRefactoringRenamer(LadderDataModel dataModel, IIdentificationModel identificationModel, Locus locus)
            : base(dataModel, identificationModel, locus)
        {
        }

        public override void PerformOperation(IDictionary<long, ICrossRefCollection> dict)
        {
            // Occurrences inside a block become block edits and all others become plain text
            // edits; both lists keep the order from PrepareOperations.
            List<PathOperation> filteredElements = PrepareOperations(dict);
            ModificationPromise promise;
            var textsToChange = new List<ReplaceBlockTextsParameters>();
            var renameParameters = new List<ChangeTextsParameters>();
            ILadderPath[] paths;
            EditorState oldState;

            foreach (var po in filteredElements)
            {
                ILadderPath path;
                int nStart, nLength;
                string stOldName;
                string stNewName;

                string pathText = GetNodeText(po, out path, out nStart, out nLength, out stOldName, out stNewName);
                // The range must lie inside the text and still read the old name, or the
                // occurrence is skipped. This also drops occurrences for which GetNodeText
                // returned empty text. Example: text Counter with nStart 0, nLength 7 and old name
                // Counter passes.
                if (nStart + nLength > pathText.Length || pathText.Length == 0 || pathText.Substring(nStart, nLength) != stOldName)
                {
                    continue;
                }

                var block = GetBlockAtPath(path);
                if (block != null)
                {
                    var replaceParameters = CreateReplaceBlockTextsParameters(block, path, nStart, nLength, stNewName);

                    if (replaceParameters != null)
                    {
                        textsToChange.Add(replaceParameters);
                    }
                }
                else
                {
                    renameParameters.Add(new ChangeTextsParameters(path, stNewName, nStart, nLength));
                }
            }

            // Plain text edits run first as one ChangeTexts batch. The block edits follow as a
            // second batch with a new EditorState built from DataModel.
            if (renameParameters.Any())
            {
                ILadderPath[] arPath; string[] arNames; int[] arStart; int[] arLength;
                ChangeTextsParameters.GetArrays(renameParameters, out arPath, out arNames, out arStart, out arLength);
                oldState = new EditorState(DataModel, IdentificationModel, _locus, arPath, null);
                promise = APEnvironment.Modification.ChangeTexts(arNames, arStart, arLength, oldState);
                ExecuteAndUpdateModels(promise);
            }

            if (textsToChange.Any())
            {
                var blockTexts = ReplaceBlockTextsParameters.GetBlockTexts(textsToChange, out paths);
                oldState = new EditorState(DataModel, this.IdentificationModel, _locus, paths, null);
                promise = APEnvironment.Modification.ReplaceBlockTexts(blockTexts, oldState);
                ExecuteAndUpdateModels(promise);
            }
        }

        /// <summary>
        /// Builds the block edit for one occurrence, choosing the case in this order: block type,
        /// instance assignment, input pin, output pin. It returns null when none applies, and the
        /// caller then drops the occurrence.
        /// </summary>
        private ReplaceBlockTextsParameters CreateReplaceBlockTextsParameters(Block block, ILadderPath path, int nStart, int nLength, string stNewName)
        {
            bool bIsAssignment;
            int nInputNr = -1;
            int nOutputNr = -1;

            bool bIsBlock = path.Part == LadderPathPart.BlockType;
            bIsAssignment = path.Part == LadderPathPart.OperandExpression;
            var obj = IdentificationModel.GetObject(path.WithoutPart());

            // Pin numbers are counted from the block's first input or output, using the last path
            // element. Example: the first input ends in 5 and the renamed one ends in 7, so
            // nInputNr is 2.
            if (obj is Input)
            {
                int nFirstInput = IdentificationModel.GetPath(block.Inputs.First()).ElementPath.Last();
                nInputNr = path.ElementPath.Last() - nFirstInput;
            }
            else if (obj is Output)
            {
                int nFirstOutput = IdentificationModel.GetPath(block.Outputs.First()).ElementPath.Last();
                nOutputNr = path.ElementPath.Last() - nFirstOutput;
            }

            // From here the edit targets the block itself, not the pin or operand where the
            // occurrence was found.
            path = IdentificationModel.GetPath(block);
            string stBlockType = null;
            string stAssignment = null;
            string stComment = null;
            string[] arInputNames = null;
            string[] arOutputNames = null;

            if (bIsBlock)
            {
                var stOldBlockType = block.BlockType;
                // Output names are recomputed only when the renamed range reaches the end of the
                // block type. Example: Lib.Counter with nStart 4, nLength 7 and new name Timer
                // becomes Lib.Timer, and outputs named Counter get the name Timer.
                arOutputNames = nStart + nLength == stOldBlockType.Length ? GetNewOutputs(block, stNewName) : null;
                // Only the range at nStart is replaced in the block type.
                stBlockType = stOldBlockType.Remove(nStart, nLength).Insert(nStart, stNewName);
                return new ReplaceBlockTextsParameters(path, new BlockTexts(stBlockType, stAssignment, stComment, arInputNames, arOutputNames));
            }

            if (bIsAssignment)
            {
                var stOldAss = block.Instance.Expression;
                stAssignment = stOldAss.Remove(nStart, nLength).Insert(nStart, stNewName);
                return new ReplaceBlockTextsParameters(path, new BlockTexts(stBlockType, stAssignment, stComment, arInputNames, arOutputNames));
            }

            if (nInputNr >= 0)
            {
                // Only the renamed pin's slot carries a name and every other slot stays null. The
                // first slot is dropped when En is set, so the array lines up with the pins after
                // EN.
                var arNewInputs = Enumerable.Repeat((string)null, block.Inputs.Length).ToList();
                arNewInputs[nInputNr] = stNewName;
                arInputNames = arNewInputs.Skip(block.En ? 1 : 0).ToArray();
                return new ReplaceBlockTextsParameters(path, new BlockTexts(stBlockType, stAssignment, stComment, arInputNames, arOutputNames));
            }
            else if (nOutputNr >= 0)
            {
                // The same alignment applies to outputs, dropping the first slot when Eno is set.
                var arNewOutputs = Enumerable.Repeat((string)null, block.Outputs.Length).ToList();
                arNewOutputs[nOutputNr] = stNewName;
                arOutputNames = arNewOutputs.Skip(block.Eno ? 1 : 0).ToArray();
                return new ReplaceBlockTextsParameters(path, new BlockTexts(stBlockType, stAssignment, stComment, arInputNames, arOutputNames));
            }

            return null;
        }

        /// <summary>
        /// Returns one entry per output after ENO: the new name for an output whose name equals the
        /// block type's last dotted segment, or the whole type when LastDot finds no usable dot,
        /// and null for every other output.
        /// </summary>
        private static string[] GetNewOutputs(Block block, string stNewName)
        {
            string stOldBlockType = block.BlockType;

            if (LastDot(block, out string _, out string strRight) >= 0)
            {
                stOldBlockType = strRight;
            }

            return block.Outputs.Skip(block.Eno ? 1 : 0).Select(o =>
            {
                if (o.Pin.Name != stOldBlockType)
                {
                    return null;
                }

                return o.Pin.Name.Replace(o.Pin.Name, stNewName);
            }).ToArray();
        }

        /// <summary>
        /// Returns the text that the occurrence's offsets index into and sets path to the part
        /// holding it. That is the pin name for an input or output inside a block, the block type
        /// when the renamed signature is the block's type, and otherwise an operand's expression.
        /// Empty text means there is nothing to edit.
        /// </summary>
        private string GetNodeText(PathOperation po, out ILadderPath path, out int nStart, out int nLength, out string stOldName, out string stNewName)
        {
            path = po.Path;
            nStart = po.Node.PositionOffset;
            nLength = po.Node.Length;
            stOldName = (po.Operation as IRefactoringRenameOperation).OldName;
            stNewName = (po.Operation as IRefactoringRenameOperation).NewName;
            var obj = IdentificationModel.GetObject(po.Path);

            ISignature signToRename = null;
            var block = GetBlockAtPath(po.Path);

            var op = po.Operation as IRefactoringRenameSignatureOperation;
            if (op != null)
            {
                signToRename = op.Signature;
                block = GetBlockAtPath(po.Path);
            }

            if (obj is Output || obj is Input)
            {
                if (block == null)
                {
                    return string.Empty;
                }

                var input = obj as Input;
                if (input == null)
                {
                    return (obj as Output).Pin.Name;
                }

                return input.Pin.Name;
            }

            var operand = obj as Operand;
            if (operand != null)
            {
                // For an operand tied to the block type, the path moves to the parent block with
                // the BlockType part, and nStart and nLength now point into the block type.
                if (this.IsRelatedToBlockType(block, signToRename, ref nStart, ref nLength))
                {
                    path = path.GetParent().WithPart(LadderPathPart.BlockType);
                    return block.BlockType;
                }

                path = path.WithPart(LadderPathPart.OperandExpression);
                return operand.Expression;
            }

            if (this.IsRelatedToBlockType(block, signToRename, ref nStart, ref nLength))
            {
                path = path.WithPart(LadderPathPart.BlockType);
                return block.BlockType;
            }

            return string.Empty;
        }

        /// <summary>
        /// Checks whether the renamed signature is the block's type, first by the whole type name
        /// and then by the part before the last dot, and narrows nStart and nLength to the matching
        /// part. Example: for Lib.Counter, a match on the full name gives nStart 4 and nLength 7,
        /// and a match on Lib gives nStart 0 and nLength 3.
        /// </summary>
        private bool IsRelatedToBlockType(Block block, ISignature signToRename, ref int nStart, ref int nLength)
        {
            if (block == null || signToRename == null)
            {
                return false;
            }

            var nLastDot = LastDot(block, out string stLeft, out string stRight);

            var signatureByTypeName = LanguageModelUtil.FindSignatureByName(block.BlockType, _locus, matchValueStatus: false);

            if (this.AreEqual(signatureByTypeName, signToRename))
            {
                if (nLastDot > 0)
                {
                    nStart = nLastDot + 1;
                    nLength = stRight.Length;
                }
                else
                {
                    nStart = 0;
                    nLength = block.BlockType.Length;
                }

                return true;
            }

            if (nLastDot > 0)
            {
                var signatureByBlockName = LanguageModelUtil.FindSignatureByName(stLeft, _locus, matchValueStatus: false);

                if (this.AreEqual(signatureByBlockName, signToRename))
                {
                    nStart = 0;
                    nLength = stLeft.Length;
                    return true;
                }
            }

            return false;
        }

        private bool AreEqual(ISignature sign1, ISignature sign2)
        {
            // Two signatures match when both ObjectGuid and LibraryPath are equal, read through
            // null-conditional access.
            return sign1?.ObjectGuid == sign2?.ObjectGuid &&
                sign1?.LibraryPath == sign2?.LibraryPath;
        }

        /// <summary>
        /// Returns the index of the last dot even when Left and Right stay empty, which happens if
        /// there is no dot or the dot is first or last. For Lib.Counter the result is 3, with Left
        /// Lib and Right Counter.
        /// </summary>
        private static int LastDot(Block block, out string Left, out string Right)
        {
            Left = Right = string.Empty;
            int nDot = block.BlockType.LastIndexOf('.');
            if (nDot > 0 && nDot < block.BlockType.Length - 1)
            {
                Left = block.BlockType.Substring(0, nDot);
                Right = block.BlockType.Substring(nDot + 1);
            }

            return nDot;
        }

        private List<PathOperation> PrepareOperations(IDictionary<long, ICrossRefCollection> dict)
        {
            // Keys are position ids, and ids that no longer resolve to an object are dropped. Only
            // rename operations are kept, each as a PathOperation holding the object's path, the
            // operation and its cross-reference node.
            var objToRenameRefactor = dict.Keys
                .Where(o => IdentificationModel.GetObject(o) != null)
                .Select(e => IdentificationModel.GetObject(e));

            var toBeSorted = objToRenameRefactor.ToList();
            var comparer = new LadderObjectsToRenameRefactorComparer(IdentificationModel);
            toBeSorted.Sort(comparer);

            var filteredElements = new List<PathOperation>();
            foreach (var item in toBeSorted)
            {
                // The object's position id leads back to its collection of occurrences.
                var xRefCollection = dict[IdentificationModel.GetPositionId(item)];

                var xRefNodes = xRefCollection.ToList();
                // An object's occurrences are taken from the highest offset down, so replacing a
                // later one never moves the start of an earlier one. Example: with the name at
                // offsets 2 and 10, offset 10 is edited first.
                xRefNodes.Sort((n1, n2) => n2.PositionOffset.CompareTo(n1.PositionOffset));

                foreach (var node in xRefNodes)
                {
                    var path = IdentificationModel.GetPath(item);
                    var operation = xRefCollection[node];

                    if (operation is IRefactoringRenameOperation)
                    {
                        filteredElements.Add(new PathOperation(path, operation, node));
                    }
                }
            }

            return filteredElements;
        }
    }
}
