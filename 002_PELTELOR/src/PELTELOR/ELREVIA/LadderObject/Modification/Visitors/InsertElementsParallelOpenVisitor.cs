/*
 * Builds a modified ladder model in which a new element sequence runs in parallel with a target
 * element and with everything after it in the target's sequence. The constructor resolves the
 * sequence that holds the target and decides whether to merge. If the target is the first element
 * of a parallel-open branch, the new sequence becomes an extra branch of that ParallelOpen.
 * Otherwise the tail of the sequence, from the target onward, is paired with the new sequence in a
 * fresh ParallelOpen. CheckBeforeTraversal rejects unsupported cases, ShouldPerformOperation picks
 * the single path to rewrite, and the Sequence or ParallelOpen overload builds its replacement;
 * block targets get their main input chain moved in front of the split.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Modification.Visitors;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;


namespace PELTELOR.ELREVIA.LadderObject.Modification.Visitors;

/// <summary>
/// A ladder visitor that inserts new element sequences before, between or after existing elements, creating new parallel open branches if needed.
/// </summary>
internal sealed class InsertElementsParallelOpenVisitor : ModificationVisitorBase
{
    /// <summary>
    /// The inserted sequence. The Sequence overload may first pass it through SplitBlock or
    /// SplitStructuredTextBlock, but the ParallelOpen overload always uses it unchanged.
    /// </summary>
    private readonly Sequence _newSequence;

    /// <summary>
    /// Path of the sequence that directly contains the target element; it is rewritten when no
    /// merge happens.
    /// </summary>
    private readonly ILadderPath _targetSequencePath;

    /// <summary>
    /// Set only when _merge is true, to the parent of the target sequence, which the ParallelOpen
    /// overload then rewrites.
    /// </summary>
    private readonly ILadderPath? _targetParallelOpenPath;

    /// <summary>
    /// Controls branch order: true places the new sequence before the target's branch, false places
    /// it after.
    /// </summary>
    private readonly bool _above;

    /// <summary>
    /// True when the target is the first element of a parallel-open branch, so a branch is added to
    /// the existing ParallelOpen instead of nesting a new one.
    /// </summary>
    private readonly bool _merge;

    /// <summary>
    /// Only the Sequence overload reads these two flags; when set, the new sequence is split before
    /// it becomes a branch.
    /// </summary>
    private readonly bool _insertBlock;

    private readonly bool _insertBlockST;

    /// <summary>
    /// Null when the target's parent path does not resolve to a Sequence; CheckBeforeTraversal then
    /// skips its kind test.
    /// </summary>
    private readonly KindOfSequence? _targetKindOfSequence;

    /// <summary>
    /// Initializes a new instance of the <see cref="InsertElementsParallelOpenVisitor"/> class.
    /// </summary>
    /// <param name="identificationModel">The original identification model.</param>
    /// <param name="targetPath">A path to the element before/after which the new element is inserted.</param>
    /// <param name="newSequence">The new element to be inserted.</param>
    /// <param name="above">Determines whether the elements should be inserted above the target path (<c>true</c>) or below it (<c>false</c>).</param>
    /// <param name="lvs">The ladder visitor service for processing.</param>
    /// <param name="dryRun">Determines whether the modification visitor will act independently of the global options or not.</param>
    /// <param name="multiSelection">Determines whether it is a multi-selection (copy).</param>
    public InsertElementsParallelOpenVisitor(IIdentificationModel identificationModel, ILadderPath targetPath, Sequence newSequence, bool above,
        ILadderVisitorService lvs, bool dryRun, bool multiSelection)
        : base(identificationModel, targetPath, lvs, dryRun)
    {
        ExceptionUtil.VerifyNotNull(newSequence, nameof(newSequence));
        _newSequence = newSequence;

        // The target path is assumed to have a parent, since the target element always lives
        // inside some sequence.
        this._targetSequencePath = this._targetPath.GetParent()!;
        this._above = above;
        // currently require multi selection only here, because of a problem with select texts
        this._insertBlock = !multiSelection && _newSequence.Elements.FirstOrDefault() is Block;

        this._insertBlockST = !multiSelection && _newSequence.Elements.FirstOrDefault() is StructuredTextBlock;
        Sequence? targetSequence = identificationModel.GetObject(this._targetSequencePath) as Sequence;
        this._targetKindOfSequence = targetSequence?.GetKind(identificationModel);

        // Example: for a branch [B, C] of a ParallelOpen with target B, the index is 0, so _merge
        // is true; with target C it is 1, and a new ParallelOpen is nested inside the branch
        // instead.
        this._merge = targetSequence is { } && this._targetKindOfSequence == KindOfSequence.ParallelOpenBranch && Array.IndexOf(targetSequence.Elements, TargetElement) == 0;
        if (this._merge)
        {
            this._targetParallelOpenPath = this._targetSequencePath.GetParent();
        }
    }

    /// <summary>
    /// Checks certain preconditions before traversing all the model nodes. If the return value is <c>false</c> the modification visitor will not traverse the model and will not have any effect.
    /// </summary>
    /// <returns><c>true</c> if the modification visitor should traverse all the model nodes, <c>false</c> otherwise.</returns>
    protected override bool CheckBeforeTraversal()
    {
        // A match from IsSourceOnlyElement on either the first inserted element or the target
        // cancels the whole modification.
        if (IsSourceOnlyElement(this._newSequence.Elements.FirstOrDefault()))
        {
            return false;
        }

        if (TargetElement is null)
        {
            return false;
        }

        if (IsSourceOnlyElement(TargetElement))
        {
            return false;
        }

        // Inserting above is allowed only when the kind is unknown or Network; any other known
        // kind stops here.
        if (this._above && this._targetKindOfSequence.HasValue && this._targetKindOfSequence != KindOfSequence.Network)
        {
            // not supported yet
            return false;
        }

        if (this._above && TargetElement is not (ParallelClosed or ParallelOpen))
        {
            // Insert above of blocks/coils/contacts/jumps is not supported yet
            return false;
        }

        return true;
    }

    /// <summary>
    /// Only one path is rewritten: the parent ParallelOpen when merging, otherwise the sequence
    /// that holds the target.
    /// </summary>
    protected override bool ShouldPerformOperation(ILadderPath path, object? obj)
    {
        if (this._merge)
        {
            return path.Equals(this._targetParallelOpenPath);
        }

        return path.Equals(this._targetSequencePath);
    }

    /// <summary>
    /// These overloads do nothing and return null, because ShouldPerformOperation selects only the
    /// target's sequence or, when merging, its parent, so the work happens in the Sequence and
    /// ParallelOpen overloads.
    /// </summary>
    [ExcludeFromCodeCoverage]
    protected override LadderDataModel? PerformOperation(LadderDataModel existingModel)
    {
        return null;
    }

    [ExcludeFromCodeCoverage]
    protected override Network? PerformOperation(Network existingNetwork)
    {
        return null;
    }

    protected override Sequence PerformOperation(Sequence existingSequence)
    {
        // Copied into a list so the original sequence's array is left untouched while the
        // replacement is built.
        List<ILadderElement> existingElements = new List<ILadderElement>(existingSequence.Elements);

        int index = existingElements.IndexOf(TargetElement);
        // The path check in ShouldPerformOperation means this sequence is the target's parent, so
        // the target should be present.
        Debug.Assert(index >= 0);

        // Example: for [A, T, C] with target T, newBranch is [T, C], and A stays in front of the
        // ParallelOpen that is inserted.
        Sequence newBranch = new Sequence(existingElements.Skip(index).ToArray());
        Sequence loopBranch = this._newSequence;
        if (this._insertBlock)
        {
            loopBranch = this.SplitBlock(this._newSequence, [], -1);
        }
        else if (this._insertBlockST)
        {
            loopBranch = this.SplitStructuredTextBlock(this._newSequence, [], -1);
        }

        // When the target is a block that needs sequentializing, its main input elements are moved
        // in front of the ParallelOpen instead of staying inside the block.
        if (newBranch.Elements.FirstOrDefault() is Block block &&  block.IsToSequentialize())
        {
            return new Sequence(existingElements.Take(index).Concat(this.InsertAtBlock(newBranch, loopBranch, block).Elements).ToArray());
        }
        else if(newBranch.Elements.FirstOrDefault() is StructuredTextBlock structuredTextBlock && structuredTextBlock.Input.Sequence.Elements.Any())
        {
            return new Sequence(existingElements.Take(index).Concat(this.InsertAtStructuredTextBlock(newBranch, loopBranch, structuredTextBlock).Elements).ToArray());
        }

        // Example below: [A, T, C] becomes [A, ParallelOpen([T, C], loopBranch)]; with _above the
        // two branches swap places.
        ParallelOpen newParallelOpen = new ParallelOpen(_above ? [loopBranch, newBranch] : [newBranch, loopBranch]);
        return new Sequence(existingElements.Take(index).Concat(new[] { newParallelOpen }).ToArray());
    }

    [ExcludeFromCodeCoverage]
    protected override ILadderElement? PerformOperation(Contact existingContact)
    {
        return null;
    }

    [ExcludeFromCodeCoverage]
    protected override ILadderElement? PerformOperation(Coil existingCoil)
    {
        return null;
    }

    [ExcludeFromCodeCoverage]
    protected override ILadderElement? PerformOperation(Block existingBlock)
    {
        return null;
    }

    [ExcludeFromCodeCoverage]
    protected override ILadderElement? PerformOperation(StructuredTextBlock existingStructuredTextBlock)
    {
        return null;
    }

    [ExcludeFromCodeCoverage]
    protected override ILadderElement? PerformOperation(Jump existingJump)
    {
        return null;
    }

    [ExcludeFromCodeCoverage]
    protected override ILadderElement? PerformOperation(Return existingReturn)
    {
        return null;
    }

    [ExcludeFromCodeCoverage]
    protected override ILadderElement? PerformOperation(InVariable existingInVariable)
    {
        return null;
    }

    [ExcludeFromCodeCoverage]
    protected override ILadderElement? PerformOperation(OutVariable existingOutVariable)
    {
        return null;
    }

    protected override ILadderElement? PerformOperation(ParallelOpen existingParallelOpen)
    {
        List<Sequence> branches = new List<Sequence>(existingParallelOpen.Branches);

        // In the merge case the target is the first element of exactly the branch being searched
        // for.
        var index = branches.FindIndex(branch => branch.Elements.FirstOrDefault() == TargetElement);
        Debug.Assert(index >= 0);

        var element = branches[index].Elements.FirstOrDefault();

        if (element is Block block && block.IsToSequentialize())
        {
            return this.InsertAtBlock(branches, index, block);
        }
        else if (element is StructuredTextBlock structuredTextBlock && structuredTextBlock.Input.Sequence.Elements.Any())
        {
            return this.InsertAtStructuredTextBlock(branches, index, structuredTextBlock);
        }

        // Example: branches [B0, B1] with the target starting B1 give index 1. Below inserts at 2,
        // giving [B0, B1, new]; above inserts at 1, giving [B0, new, B1].
        if (!_above) {
            index++;
        }

        branches.Insert(index, _newSequence);

        return new ParallelOpen(branches.ToArray());
    }

    [ExcludeFromCodeCoverage]
    protected override ILadderElement? PerformOperation(ParallelClosed existingParallelClosed)
    {
        return null;
    }

    [ExcludeFromCodeCoverage]
    protected override Operand? PerformOperation(Operand existingOperand)
    {
        return null;
    }

    [ExcludeFromCodeCoverage]
    protected override Input? PerformOperation(Input existingInput)
    {
        return null;
    }

    [ExcludeFromCodeCoverage]
    protected override Output? PerformOperation(Output existingOutput)
    {
        return null;
    }

    /// <summary>
    /// Returns the elements of the block's main input and outputs a copy of the block whose main
    /// input is emptied with Sequence.Void. All other inputs, outputs, EN and ENO are kept.
    /// </summary>
    private IEnumerable<ILadderElement> SplitBlockAndMainSequence(Block existingBlock, out Block splitBlock)
    {
        Debug.Assert(existingBlock != null);
        // Stays empty when the block has no inputs, so nothing is moved in front of the split.
        IEnumerable<ILadderElement> mainSequenceElements = [];

        List<Input> inputsWithoutMainInput = new List<Input>();

        if (existingBlock.Inputs.Any())
        {
            // Falls back to the first input when GetMainInputIndex yields no value.
            int indexOfMainInput = existingBlock.GetMainInputIndex() ?? 0;
            for (int i = 0; i < existingBlock.Inputs.Length; i++)
            {
                Pin pin = existingBlock.Inputs[i].Pin;
                Sequence sequence = existingBlock.Inputs[i].Sequence;

                if (i == indexOfMainInput)
                {
                    mainSequenceElements = sequence.Elements;
                    inputsWithoutMainInput.Add(new Input(pin, Sequence.Void));
                }
                else
                {
                    inputsWithoutMainInput.Add(new Input(pin, sequence));
                }
            }
        }

        // make new base block
        splitBlock = new Block(existingBlock.BlockType, existingBlock.Instance, existingBlock.CallType, inputsWithoutMainInput.ToArray(), existingBlock.Outputs, existingBlock.En, existingBlock.Eno);
        // Maps the original block to its copy in ReplacedObjects, so later processing of the model
        // can find the replacement.
        this.ReplacedObjects[existingBlock] = splitBlock;

        return mainSequenceElements;
    }

    /// <summary>
    /// Example: branch1 [Blk(main input [X, Y]), C] with the new sequence N below gives [X, Y,
    /// ParallelOpen([Blk', C], N)], where Blk' is Blk with an empty main input.
    /// </summary>
    private Sequence InsertAtBlock(Sequence branch1, Sequence branch2, Block bl)
    {
        var newTopBranch = GetSplitBlockAndSurroundingElements(bl, branch1, out var leadingElements);

        ParallelOpen newParallelOpen = new ParallelOpen(_above ? [branch2, newTopBranch] : [newTopBranch, branch2]);


        return new Sequence(leadingElements.Concat(new[] { newParallelOpen }).ToArray());
    }

    /// <summary>
    /// Same rewrite as the Sequence variant, applied in place to one branch of an existing
    /// ParallelOpen; the other branches keep their positions.
    /// </summary>
    private ILadderElement InsertAtBlock(List<Sequence> branches, int index, Block block)
    {
        var newTopBranch = GetSplitBlockAndSurroundingElements(block, branches[index], out var leadingElements);

        ParallelOpen newParallelOpen = new ParallelOpen(_above ? [_newSequence, newTopBranch] : [newTopBranch, _newSequence]);
        branches[index] = new Sequence(leadingElements.Concat(new[] { newParallelOpen }).ToArray());

        return new ParallelOpen(branches.ToArray());
    }

    /// <summary>
    /// Assumes the block is the first element of branchToHandle. That element is dropped and the
    /// split copy is put in its place, followed by the rest of the branch.
    /// </summary>
    private Sequence GetSplitBlockAndSurroundingElements(Block originalBlock, Sequence branchToHandle, out List<ILadderElement> leadingElements)
    {
        var mainSequenceElements = this.SplitBlockAndMainSequence(originalBlock, out var newBlock);
        List<ILadderElement> trailingElements = new List<ILadderElement>();
        if (branchToHandle.Elements.Length > 1)
        {
            trailingElements.AddRange(branchToHandle.Elements.Skip(1));
        }

        leadingElements = mainSequenceElements.ToList();
        return new Sequence([newBlock, .. trailingElements]);
    }

    /// <summary>
    /// A structured text block has a single input, so its whole input sequence is taken out and
    /// replaced by Sequence.Void in the copy, which is recorded in ReplacedObjects.
    /// </summary>
    private Sequence SplitSTBlockAndMainSequence(StructuredTextBlock existingSTBlock, out StructuredTextBlock splitSTBlock)
    {
        Debug.Assert(existingSTBlock != null);

        Sequence mainSequence = existingSTBlock.Input.Sequence;

        splitSTBlock = new StructuredTextBlock(existingSTBlock.Code, new Input(existingSTBlock.Input.Pin, Sequence.Void), existingSTBlock.Output);
        this.ReplacedObjects[existingSTBlock] = splitSTBlock;

        return mainSequence;
    }

    /// <summary>
    /// Works like the Block variant: the structured text block's input elements come first,
    /// followed by a ParallelOpen of the emptied block's branch and branch2.
    /// </summary>
    private Sequence InsertAtStructuredTextBlock(Sequence branch1, Sequence branch2, StructuredTextBlock structuredTextBlock)
    {
        var newTopBranch = GetSplitSTBlockAndSurroundingElements(structuredTextBlock, branch1, out var leadingElements);

        ParallelOpen newParallelOpen = new ParallelOpen(_above ? [branch2, newTopBranch] : [newTopBranch, branch2]);


        return new Sequence(leadingElements.Concat(new[] { newParallelOpen }).ToArray());
    }

    private ILadderElement InsertAtStructuredTextBlock(List<Sequence> branches, int index, StructuredTextBlock structuredTextBlock)
    {
        var newTopBranch = GetSplitSTBlockAndSurroundingElements(structuredTextBlock, branches[index], out var leadingElements);

        ParallelOpen newParallelOpen = new ParallelOpen(_above ? [_newSequence, newTopBranch] : [newTopBranch, _newSequence]);
        branches[index] = new Sequence(leadingElements.Concat(new[] { newParallelOpen }).ToArray());

        return new ParallelOpen(branches.ToArray());
    }

    private Sequence GetSplitSTBlockAndSurroundingElements(StructuredTextBlock originalBlock, Sequence branchToHandle, out List<ILadderElement> leadingElements)
    {
        var mainSequenceElements = this.SplitSTBlockAndMainSequence(originalBlock, out var newBlock);
        List<ILadderElement> trailingElements = new List<ILadderElement>();
        if (branchToHandle.Elements.Length > 1)
        {
            trailingElements.AddRange(branchToHandle.Elements.Skip(1));
        }

        // An empty input sequence yields an empty list, so nothing is placed before the
        // ParallelOpen.
        leadingElements = mainSequenceElements.Elements.Any() ? mainSequenceElements.Elements.ToList() : new List<ILadderElement>();

        return new Sequence([newBlock, .. trailingElements]);
    }
}
