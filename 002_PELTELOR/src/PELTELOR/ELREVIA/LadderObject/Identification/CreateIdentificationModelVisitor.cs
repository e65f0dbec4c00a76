/*
 * Walks a ladder data model through the visitor service and records every object it reaches in an
 * identification model, keyed by a path made of a network id plus a chain of child indexes. Each
 * Visit method records the current object, then hands each child back to the service with that
 * child's index pushed on a shared stack, so nested calls see the full index chain. Every Visit
 * returns Specific, and children are reached only through explicit AcceptVisitor calls. The
 * network being walked is held in a field, and element paths read it.
 */
namespace PELTELOR.ELREVIA.LadderObject.Identification;

using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.Visitor;
using System.Collections.Generic;
using System.Linq;

public sealed class CreateIdentificationModelVisitor : ILadderVisitor
{
    /// <summary>
    /// Null means every network is visited; otherwise only networks found in this copied array by
    /// Contains are recorded.
    /// </summary>
    readonly Network[]? _networkWhitelist;
    /// <summary>
    /// Index chain from the network down to the object being visited; the top of the stack is the
    /// innermost index.
    /// </summary>
    readonly Stack<ushort> _elementPathStack = new Stack<ushort>();
    readonly IdentificationModel _result = new IdentificationModel();
    readonly ILadderVisitorService _lvs;

    Network? _currentNetwork;

    public CreateIdentificationModelVisitor(
        IEnumerable<Network>? networkWhitelist,
        ILadderVisitorService lvs)
    {
        _networkWhitelist = networkWhitelist?.ToArray();
        _lvs = lvs;
    }

    public IIdentificationModel Result => _result;

    public Traversal Visit(LadderDataModel model)
    {
        // The model sits outside any network, so it gets an empty network id and no indexes rather
        // than a path from CreateCurrentPath.
        var path = new LadderPath("", new ushort[] { }, LadderPathPart.None);
        RecordObject(model, path);

        foreach (var network in model.Networks)
        {
            _lvs.AcceptVisitor(this, network);
        }

        return Traversal.Specific;
    }

    public Traversal Visit(Network network)
    {
        // A skipped network returns Specific, so its children are not walked, and the networks
        // after it are still visited.
        if (_networkWhitelist != null && !_networkWhitelist.Contains(network))
            return Traversal.Specific;

        // Must be set before RecordObject because CreateCurrentPath reads it; the network itself
        // gets an empty index list, since the stack is empty at this point.
        _currentNetwork = network;
        RecordObject(network);
        
        var traversal = Descend(network.Sequence, element =>
        {
            _lvs.AcceptVisitor(this, element);
        });

        // Cleared so that nothing recorded after this network carries its id.
        _currentNetwork = null;
        return traversal;
    }

    public Traversal Visit(Sequence seq)
    {
        RecordObject(seq);
        // Elements are numbered from 0 within the sequence, so a path of [0, 2] means the
        // network's sequence, then its third element.
        return Descend(0, seq.Elements, element =>
        {
            _lvs.AcceptVisitor(this, element);
        });
    }

    public Traversal Visit(Operand operand)
    {
        RecordObject(operand);
        return Traversal.Specific;
    }

    public Traversal Visit(Contact contact)
    {
        RecordObject(contact);
        Descend(contact.Operand, operand =>
        {
            _lvs.AcceptVisitor(this, operand);
        });
        return Traversal.Specific;
    }

    public Traversal Visit(Coil coil)
    {
        RecordObject(coil);
        Descend(coil.Operand, operand =>
        {
            _lvs.AcceptVisitor(this, operand);
        });
        return Traversal.Specific;
    }

    public Traversal Visit(Block block)
    {
        RecordObject(block);

        // Child slots are numbered in order: instance 0, inputs from 1, outputs after the inputs.
        // With 2 inputs and 1 output, the inputs get 1 and 2 and the output gets 3.
        Descend(block.Instance, operand =>
        {
            _lvs.AcceptVisitor(this, operand);
        });

        Descend(1, block.Inputs, input =>
        {
            _lvs.AcceptVisitor(this, input);
        });

        Descend((ushort)(block.Inputs.Length + 1), block.Outputs, output =>
        {
            _lvs.AcceptVisitor(this, output);
        });

        return Traversal.Specific;
    }

    public Traversal Visit(StructuredTextBlock structuredTextBlock)
    {
        RecordObject(structuredTextBlock);
        
        Descend(structuredTextBlock.Input, input =>
        {
            _lvs.AcceptVisitor(this, input);
        });

        // The single output is wrapped in an array so it is numbered 1, after the input at 0.
        Descend(1, new[] { structuredTextBlock.Output }, output =>
        {
            _lvs.AcceptVisitor(this, output);
        });

        return Traversal.Specific;
    }

    public Traversal Visit(Jump jump)
    {
        RecordObject(jump);
        return Traversal.Specific;
    }

    public Traversal Visit(Return ret)
    {
        RecordObject(ret);
        return Traversal.Specific;
    }

    public Traversal Visit(InVariable inVariable)
    {
        RecordObject(inVariable);

        return Descend(inVariable.Operand, operand =>
        {
            _lvs.AcceptVisitor(this, operand);
        });
    }

    public Traversal Visit(OutVariable outVariable)
    {
        RecordObject(outVariable);
        
        return Descend(outVariable.Operand, operand =>
        {
            _lvs.AcceptVisitor(this, operand);
        });
    }

    public Traversal Visit(ParallelOpen parallelOpen)
    {
        RecordObject(parallelOpen);
        
        return Descend(0, parallelOpen.Branches, branch =>
        {
            _lvs.AcceptVisitor(this, branch);
        });
    }

    public Traversal Visit(ParallelClosed parallelClosed)
    {
        RecordObject(parallelClosed);

        return Descend(0, parallelClosed.Branches, branch =>
        {
            _lvs.AcceptVisitor(this, branch);
        });
    }

    public Traversal Visit(Input input)
    {
        RecordObject(input);

        return Descend(input.Sequence, sequence =>
        {
            _lvs.AcceptVisitor(this, sequence);
        });
    }

    public Traversal Visit(Output output)
    {
        RecordObject(output);
        
        return Descend(output.OutVariable, outVariable =>
        {
            _lvs.AcceptVisitor(this, outVariable);
        });
    }

    /// <summary>
    /// Pushes offset + i for each child only for the length of that child's visit, so the stack is
    /// back to its entry state on return; an empty array pushes nothing.
    /// </summary>
    Traversal Descend<T>(ushort offset, T[] children, System.Action<T> childAction)
    {
        for (int i = 0; i < children.Length; i++)
        {
            var child = children[i];
            _elementPathStack.Push((ushort)(offset + i));

            childAction(child);            

            _elementPathStack.Pop();
        }

        return Traversal.Specific;
    }

    /// <summary>
    /// A null child is skipped without pushing an index; a present child is visited under index 0.
    /// </summary>
    Traversal Descend<T>(T child, System.Action<T> childAction)
    {
        if (child != null)
        {
            _elementPathStack.Push(0);

            childAction(child);

            _elementPathStack.Pop();
        }

        return Traversal.Specific;
    }

    void RecordObject(object obj)
    {
        var path = CreateCurrentPath();
        RecordObject(obj, path);
    }

    void RecordObject(object obj, ILadderPath path)
    {
        _result.Add(obj, path);
    }

    /// <summary>
    /// Stack enumerates from the top, so Reverse gives root-first order: pushes of 0, 2, 1 yield
    /// [0, 2, 1]. Valid only while a network is being visited, because _currentNetwork is
    /// dereferenced.
    /// </summary>
    ILadderPath CreateCurrentPath()
    {
        return new LadderPath(_currentNetwork!.Id, _elementPathStack.Reverse().ToArray(), LadderPathPart.None);
    }
}
