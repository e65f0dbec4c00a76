using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Modification.Visitors
{
    public class BranchCloser : ILadderVisitor
    {
      #region Fields

      private readonly ILadderVisitorService _lvs;

      private Sequence _newSequence;
      private ILadderElement _newLadderElement;

      private bool _bOperationImpossible;

      private CloseParallelContext Context { get; }

      private List<ILadderElement> _elementsAreaBefore = new List<ILadderElement>();
      private List<ILadderElement> _elementsAreaAfterFirst = new List<ILadderElement>();
      private List<ILadderElement> _elementsAreaFirst = new List<ILadderElement>();
      private List<ILadderElement> _elementsAreaAfterUpperOut = new List<ILadderElement>();
      private List<ILadderElement> _elementsAreaAfterUpperIn = new List<ILadderElement>();
      private List<ILadderElement> _elementsAreaUpperBranch = new List<ILadderElement>();

      private bool _bModified;
      private bool _bFoundA;
      private bool _bInRelevantParallelOpen;
      private bool _bBlockInputSequence;
      internal ParallelClosed NewParallelClosed;
      internal int[] AffectedIndices;
      private Area Area;
      private bool _bInFirstBranch;
      private bool _bInUpperBranch;
      private bool _bFirstInSequence;
      private bool _bNextIsPowes;
      private bool _bInBeforeParallelOpen;
      private bool _bInParallelClosed;

      #endregion Fields

      #region Constructors

      public BranchCloser()
      {
         Init();
      }

      public BranchCloser(ILadderVisitorService lvs, CloseParallelContext ctx)
         : this()
      {
         _lvs = lvs;
         Context = ctx;

         if (ctx.UpperBranch == 0)
         {
            Area = Area.AfterUpperOut;
         }
         else
         {
            Area = Area.AfterFirst;
         }

         if (Context.SourceObject == Context.TargetObject && Context.SourceObject != null)
         {
            SetOperationImpossible();
         }
      }

      #endregion Constructors

      /// <summary>
      /// Initializes the visitor's fields.
      /// This ensures a valid state for subsequent visits.
      /// </summary>
      public void Init()
      {
         _bModified = false;
         _bOperationImpossible = false;
         _bFoundA = false;
         _bBlockInputSequence = false;

         _bInFirstBranch = false;
         _bInUpperBranch = false;
         _bInRelevantParallelOpen = false;
         _bFirstInSequence = false;
         _bNextIsPowes = false;
         _bInBeforeParallelOpen = false;
         _bInParallelClosed = false;

         _elementsAreaBefore = new List<ILadderElement>();
         _elementsAreaAfterFirst = new List<ILadderElement>();
         _elementsAreaFirst = new List<ILadderElement>();
         _elementsAreaAfterUpperOut = new List<ILadderElement>();
         _elementsAreaAfterUpperIn = new List<ILadderElement>();
         _elementsAreaUpperBranch = new List<ILadderElement>();
      }

      public Sequence Perform(Sequence sequenceExisting)
      {
         // The route holds the ancestors of the source object up to, but not including,
         // sequenceExisting. IsRoutable consumes it and empties the list.
         List<object> route = FindRoute(sequenceExisting);

         if (!IsRoutable(route, Context.SourceObject, bParallelOpenFound: false))
         {
            // Circular branch
            return null;
         }

         // The first pass runs with the area chosen in the constructor. A failing pass only sets
         // _bOperationImpossible, and sliding then gets one more try.
         Visit(sequenceExisting);

         // If the accent sign at the end of the branch is a target which cannot be targeted (e.g. Output pin of
         // an FB call or input pin of an FB call with more than one network connected to it) it is necessary to slide
         // the branch which is then ended by the valid target that is found after sliding.
         if (_bOperationImpossible)
         {
            object objTarget = Context.TargetObject;    //new object reference
            ParallelOpen poSlided;

            // objTarget is passed by ref because SlideBranch rebuilds the sequences. The old
            // target reference would no longer be part of the new tree.
            sequenceExisting = SlideBranch(Context.ParallelOpen, 
               sequenceExisting, 
               Context.IdentificationModel,
               out poSlided,
               ref objTarget);

            // SlideBranch fails if source is contact with accent
            if (poSlided == null || sequenceExisting == null)
            {
               return null;
            }
            // SlideBranch succeeds if source is contact at the end of the network (rung)

            Init(); //Re-Initialize
            Context.ParallelOpen = poSlided;
            Context.TargetObject = objTarget;

            // The starting area must be set again after Init, using the same rule as in the
            // constructor.
            if (Context.UpperBranch == 0)
            {
               Area = Area.AfterUpperOut;
            }
            else
            {
               Area = Area.AfterFirst;
            }

            Visit(sequenceExisting);
            if (_bOperationImpossible)
            {
               return null;
            }
         }

         // When nothing was modified, the input is returned as it is instead of being rebuilt.
         if (!_bModified)
         {
            // Enpty branch on both sides of the rung?
            return sequenceExisting;
         }

         // ParallelOpen
         var po = Context.ParallelOpen;
         // The middle branches strictly between UpperBranch and LowerBranch move into the new
         // inner ParallelOpen. With UpperBranch 1 and LowerBranch 4, Skip(2).Take(2) keeps
         // branches 2 and 3.
         var poBranches = po.Branches.Skip(Context.UpperBranch + 1).Take<Sequence>(Context.LowerBranch - Context.UpperBranch - 1).ToList();
         // The collected upper-branch elements become the new first branch of the inner
         // ParallelOpen, ahead of the moved middle branches.
         poBranches.Insert(0, new Sequence(_elementsAreaUpperBranch.ToArray()));

         var poNew = new ParallelOpen(poBranches.ToArray());

         // Sequence before the new ParallelClosed
         var seqBefore = new Sequence(_elementsAreaFirst.ToArray());
         // Branches 1 up to UpperBranch-1 stay before the new ParallelClosed. With UpperBranch 3
         // this keeps branches 1 and 2. With UpperBranch 0 or 1 the count is zero or negative, and
         // Take then yields nothing.
         var branchesBefore = po.Branches.Skip(1).Take<Sequence>(Context.UpperBranch - 1).ToList();
         // The first branch is kept even when empty if UpperBranch is above 0, because it still
         // stands for a real branch position. When UpperBranch is 0 the upper branch itself plays
         // that role.
         if (seqBefore.Elements.Any() || Context.UpperBranch > 0)
         {
            branchesBefore.Insert(0, seqBefore);
         }

         // Branches below LowerBranch stay after the new ParallelClosed. With 6 branches and
         // LowerBranch 4, only branch 5 remains.
         var branchesAfter = po.Branches.Skip<Sequence>(Context.LowerBranch + 1).Take<Sequence>(po.Branches.Length - Context.LowerBranch - 1).ToList();

         // The ParallelClosed always has two branches: the inner ParallelOpen, then the
         // LowerBranch sequence. AffectedIndices relies on this order.
         var psNew = new ParallelClosed( new List<Sequence>{
                  Sequence.Single(poNew),
                  po.Branches[Context.LowerBranch]
                }
                .ToArray());

         NewParallelClosed = psNew;
         AffectedIndices = new int[] { 0, 1 };   /* These are the indices of the parallel clsoed's branches  */

         // Sequence with the new ParallelClosed
         var seqElements = new List<ILadderElement> { psNew };
         seqElements.AddRange(_elementsAreaAfterUpperIn);

         var newPoBranches = new List<Sequence>();
         if (branchesBefore.Any())
         {
            newPoBranches.AddRange(branchesBefore);
         }

         newPoBranches.Add(new Sequence(seqElements.ToArray()));

         newPoBranches.AddRange(branchesAfter);

         var poNew2 = new ParallelOpen(newPoBranches.ToArray());

         var seqElementsAfter = new List<ILadderElement> { poNew2 };

         if (_elementsAreaAfterUpperOut.Any())
         {
            seqElementsAfter.AddRange(_elementsAreaAfterUpperOut);
         }

         if (_elementsAreaAfterFirst.Any())
         {
            seqElementsAfter.AddRange(_elementsAreaAfterFirst);
         }
         
         // Elements gathered in Area.Before come first in the rebuilt sequence, so the insert at
         // index 0 has to run after the other ranges are appended.
         seqElementsAfter.InsertRange(0, _elementsAreaBefore);

         return new Sequence(seqElementsAfter.ToArray());
      }

      /// <summary>
      /// Slide branch.
      /// </summary>
      /// <returns>Sequence with branch that has slided to the first or last position</returns>
      public static Sequence SlideBranch(
         ParallelOpen po,
         Sequence sequenceExisting,
         IIdentificationModel identificationModel,
         out ParallelOpen poNew,
         ref object objTarget
         )
      {
         // This is a copy, so the original ParallelOpen's branch array is never written to.
         var poCopy = new List<Sequence>(po.Branches);

         // Remove the branch (not sure whether 'remove' is the right word for 'make void')
         poCopy[0] = Sequence.Void;

         poNew = null;

         // Path of the ParallelOpen element's 1st branch
         ILadderPath path = identificationModel.GetPath(po);

         // Path of the blocking element (after which the parallel open shall be inserted)
         ILadderPath pathExisting = identificationModel.GetPath(sequenceExisting);

         // The loop below climbs parent paths until it reaches pathExisting. If path were not
         // beneath it, the loop would never end.
         Debug.Assert(path.IsDescendantOf(pathExisting));

         // The first object of path (parallel open's 1st branch)
         object obj = po.Branches[0];

         bool parallelClosedFound = false;

         // Bool variable to check if the parallelOpen was inserted yet or not
         bool poInserted = false;

         // Path of the ParallelOpen element
         var pathPara = path;

         // This walks from the ParallelOpen outward one level at a time, rebuilding each enclosing
         // container around the replaced child.
         while (true)
         {
            // The index of our current object
            var nElementIndex = pathPara.ElementPath.QuickLast();

            // The next larger path to go step by step from inner to outer parts
            var pathParent = pathPara.GetParent();

            // The object of the network
            object objParent = identificationModel.GetObject(pathParent);

            if (objParent is Sequence seqNetwork)
            {
               var branchSeq = new List<ILadderElement>();
               // The element at nElementIndex is removed here and replaced by the rebuilt child at
               // the same index. A Sequence child is spliced in flat, not nested.
               branchSeq.AddRange(seqNetwork.Elements.Take(nElementIndex));
               branchSeq.AddRange(seqNetwork.Elements.Skip(nElementIndex + 1));

               if (obj is Sequence seq)
               {
                  branchSeq.InsertRange(nElementIndex, seq.Elements);
               }
               else
               {
                  branchSeq.Insert(nElementIndex, obj as ILadderElement);
               }

               // If the path we are currently looking at is ending with index 0, this means we reached the last value.
               // the network is the last part then before the source object
               if (pathParent.Equals(pathExisting) || nElementIndex > 0)
               {
                  //Insert the new parallel open element after the blocking object, but first check if we havn't inserted it yet
                  if (!poInserted)
                  {
                     // if a parallel closed was found, this means the path is no longer a direct way out of the element
                     if (parallelClosedFound)
                     {
                        poNew = new ParallelOpen(poCopy.ToArray());

                        //INSERT
                        branchSeq.Insert(nElementIndex, poNew);

                        poInserted = true;
                     }
                     else
                     {
                        //Adding the parllelOpen element here would not solve the crossing problem and no need too
                        return sequenceExisting;
                     }
                  }
                  // Now continue normally going upwards and just adding elements
               }

               //Continue above, always adding things to the previous element
               obj = new Sequence(branchSeq.ToArray());

               // If the target was a sequence that has just been replaced, the caller's reference
               // is redirected to the rebuilt copy.
               if (seqNetwork == objTarget)
               {
                  objTarget = obj;
               }
            }
            else
            {
               if (objParent is ParallelClosed pcOpen)
               {
                  // Parallel Closed detected
                  parallelClosedFound = true;

                  // Only the branch on the path is replaced. The other branches of the
                  // ParallelClosed are reused as they are.
                  var branchSeq = new List<Sequence>();
                  branchSeq.AddRange(pcOpen.Branches.Take(nElementIndex));
                  branchSeq.Add(obj as Sequence);
                  branchSeq.AddRange(pcOpen.Branches.Skip(nElementIndex + 1));
                  obj = new ParallelClosed(branchSeq.ToArray());
               }
               // Here the parallelOpen could be added if we wouldn't have used any if above... we still go step by step!
            }

            pathPara = pathParent;

            // The stop test comes after pathPara advances, so the outermost sequence is rebuilt
            // before the loop ends.
            if (pathParent.Equals(pathExisting))
            {
               break;
            }
         }

         return obj as Sequence;
      }

      /// <summary>
      /// Is the branch (route) routable? Checks if the route from source too target 
      /// crosses a ParallelOpen and a ParallelClosed element.
      /// </summary>
      private bool IsRoutable(List<object> route, object objectFrom, bool bParallelOpenFound)
      {
         // Each element is checked against its predecessor on the route, starting from objectFrom.
         // The list is shared across the recursion and emptied along the way.
         while (route.Any())
         {
            object next = route.QuickFirst();

            var po = next as ParallelOpen;

            if (po != null)
            {
               // A second ParallelOpen, not at a leading position, on the route would mean the
               // branch crosses another parallel branch.
               if (bParallelOpenFound)
               {
                  return false;
               }

               // A ParallelOpen at index 0 of its sequence does not count as crossed. Only one at
               // a later position sets the flag.
               if (Context.IdentificationModel.GetPath(po).ElementPath.QuickLast() > 0)
               {
                  bParallelOpenFound = true;
               }
            }
            else
            {
               var pc = next as ParallelClosed;
               if (pc != null)
               {
                  // A ParallelClosed is allowed only when the route comes up through its last
                  // branch. Leaving through any other branch would cross it.
                  var seqLast = pc.Branches.QuickLast();
                  if (seqLast != objectFrom)
                  {
                     return false;
                  }
               }
            }

            route.RemoveAt(0);

            if (!IsRoutable(route, next, bParallelOpenFound))
            {
               return false;
            }
         }
         return true;
      }

      private List<object> FindRoute(Sequence sequenceExisting)
      {
         var listResult = new List<object>();

         ILadderPath pathBlocking = Context.IdentificationModel.GetPath(sequenceExisting);
         ILadderPath route = Context.IdentificationModel.GetPath(Context.SourceObject);

         while (true)
         {
            route = route.GetParent();
            // This stops at the sequence being processed, or at the root when that sequence is not
            // an ancestor.
            if (route == null || route.Equals(pathBlocking))
            {
               break;
            }

            var obj = Context.IdentificationModel.GetObject(route);
            listResult.Add(obj);
         }

         return listResult;
      }

      private void SetOperationImpossible()
      {
         _bOperationImpossible = true;
      }

      #region ILadderVisitor

      public Traversal Visit(LadderDataModel model)
      {
         return Traversal.Specific;
      }

      public Traversal Visit(Network network)
      {
         return Traversal.Specific;
      }

      public Traversal Visit(Sequence seq)
      {
        var bak = _bFirstInSequence;
        var elems = seq.Elements;
        // "A" marks reaching the source or target object. Once it is found, all further area
        // changes depend on it.
        var bEndsHere = EndsHere(seq);

        // "A" detected?
        if (bEndsHere)
        {
          _bFoundA = true;
        }

        if (ImpossibleOperationDetected(seq, bEndsHere))
        {
          SetOperationImpossible();

          return Traversal.Stop;
        }

        // Change the area's kind?
        if (Area == Area.AfterUpperOut && _bFoundA)
        {
          Area = Area.UpperBranch;
        }
        
        var newLadderElements = new List<ILadderElement>();
        bool bModified = false;

        // All elements belong to a sequence, as well as
        // all non-sequences are 100% included in other sequences.

        // Recursively call subsequent objects' Accept-methods, decide into which list they belong
        for (int i = elems.Length - 1; i >= 0; i--)
        {
          _bFirstInSequence = i == 0;

          // This must be computed before the child visit, because ImpossibleOperationDetected
          // reads it for empty target sequences.
          _bNextIsPowes = NextIsPowes(elems, i);

          _lvs.AcceptVisitor(this, elems[i]);

          if (_bOperationImpossible)
          {
            return Traversal.Stop;
          }

          TweakArea(bEndsHere);

          bModified |= DispatchSequenceElement(elems[i], newLadderElements);
        }

        // Temp ends the First or UpperBranch area at the sequence boundary. Enclosing visits
        // restore their saved area only when they find Temp.
        if (Area == Area.First || Area == Area.UpperBranch)
        {
          // If this sequence is created as the 1st or the upper branch, the following elements shall
          // of course be part of the lists _elementsAreaUpperBranch and _elementsAreaFirst
          // respectively.
          Area = Area.Temp;
        }

        // The sequence is already in a new state and doesn't have to be processed further.
        if (bModified)
        {
          // Store the result in a field
          _newSequence = new Sequence(newLadderElements.ToArray());

          // Mark the originally visited element as "modified"
          _bModified = true;
        }
        else
        {
          // Store the original in the field
          _newSequence = seq;
        }

        // The flag is restored because nested visits overwrite it for their own elements.
        _bFirstInSequence = bak;

        return Traversal.Specific;
      }

      public Traversal Visit(Operand operand)
      {
         return Traversal.Specific;
      }

      /// <summary>
      /// Conditional modification.
      /// </summary>
      /// <returns>Traversal</returns>
      public Traversal Visit(Contact contact)
      {
         // Assume that this element is 1:1 forwarded to the result list...
         _newLadderElement = contact;

         if (EndsHere(contact))
         {
            _bFoundA = true;

            // A contact can't have an accent if it is located within ParallelOpen or ParallelClosed branches
            if (_bInBeforeParallelOpen)
            {
               SetOperationImpossible();
               return Traversal.Stop;
            }
            if (_bInParallelClosed)
            {
               SetOperationImpossible();
               return Traversal.Stop;
            }
         }
         return Traversal.Specific;
      }

      /// <summary>
      /// Modification
      /// </summary>
      /// <returns>Traversal</returns>
      public Traversal Visit(Coil coil)
      {
         // Assume 1:1 seqquence
         _newLadderElement = coil;

         if (EndsHere(coil))
         {
            _bFoundA = true;

            // no checks required
         }
         return Traversal.Specific;
      }

      #region Visit block

      public Traversal Visit(Block block)
      {
         var newInputs = new List<Input>();

         bool bModifications = false;
         var bBlockInputSeqBak = _bBlockInputSequence;
         var bFirstInSequenceBak = _bFirstInSequence;
         var areaBak = Area;

         Input[] inputs = block.Inputs;

         Output[] outputs = block.Outputs;

         // Temp isolates the pins, so that elements inside the block do not land in the area
         // lists. It is restored only if still Temp, so an area change caused by a pin survives.
         Area = Area.Temp;

         for (int i = 0; i < outputs.Length; i++)
         {
            Output output = outputs[i];
            _lvs.AcceptVisitor(this, output);

            if (_bOperationImpossible)
            {
               return Traversal.Stop;
            }
         }

         for (int i = 0; i < inputs.Length; i++)
         {
            Input input = inputs[i];

            // Every input is visited with this flag set. The saved value is put back after the
            // loop.
            _bBlockInputSequence = true;

            _lvs.AcceptVisitor(this, input);

            if (_bOperationImpossible)
            {
               return Traversal.Stop;
            }

            Sequence seq;

            // Modifications within the block's sequence?
            if (_bModified)
            {
               // _bModified is reset for each input, so a change in one pin is not credited to the
               // next.
               _bModified = false;

               bModifications = true;

               // Create a new Sequence
               seq = _newSequence;
            }
            else
            {
               // Unchanged block sequence...
               seq = input.Sequence;
            }

            // New network
            var newInput = new Input(input.Pin, seq);

            // Memorize the result list
            newInputs.Add(newInput);
         }

         if (bModifications)
         {
            _bModified = true;

            // Outputs, En and Eno are reused unchanged; only the input sequences can change.
            _newLadderElement = new Block(block.BlockType, block.Instance, block.CallType, newInputs.ToArray(), block.Outputs, block.En, block.Eno);
         }
         else
         {
            _newLadderElement = block;
         }

         _bBlockInputSequence = bBlockInputSeqBak;
         _bFirstInSequence = bFirstInSequenceBak;

         if (Area == Area.Temp)
         {
            Area = areaBak;
         }

         return Traversal.Specific;
      }

      #endregion Visit block

      #region Structured text

      public Traversal Visit(StructuredTextBlock structuredTextBlock)
      {
         _newLadderElement = structuredTextBlock;

         var bBlockInputSeqBak = _bBlockInputSequence;
         var bFirstInSequenceBak = _bFirstInSequence;
         var areaBak = Area;

         Area = Area.Temp;

         _lvs.AcceptVisitor(this, structuredTextBlock.Output);

         if (_bOperationImpossible)
         {
            return Traversal.Stop;
         }

         _bBlockInputSequence = true;

         _lvs.AcceptVisitor(this, structuredTextBlock.Input);

         if (_bOperationImpossible)
         {
            return Traversal.Stop;
         }

         // Book a new network?
         if (_bModified)
         {
            // This checks _bModified from the input visit but does not reset it, so the enclosing
            // visit still sees the change.
            var newInput = new Input(structuredTextBlock.Input.Pin, _newSequence);
            _newLadderElement = new StructuredTextBlock(structuredTextBlock.Code, newInput, structuredTextBlock.Output);
         }

         _bBlockInputSequence = bBlockInputSeqBak;
         _bFirstInSequence = bFirstInSequenceBak;
         if (Area == Area.Temp)
         {
            Area = areaBak;
         }


         return Traversal.Specific;
      }

      #endregion Structured text

      /// <summary>
      /// Jump
      /// </summary>
      /// <returns>Traversal</returns>
      public Traversal Visit(Jump jump)
      {
         _newLadderElement = jump;
         return Traversal.Specific;
      }

      /// <summary>
      /// Return
      /// </summary>
      public Traversal Visit(Return ret)
      {
         _newLadderElement = ret;
         return Traversal.Specific;
      }

      /// <summary>
      /// InVariable
      /// </summary>
      public Traversal Visit(InVariable inVariable)
      {
         _newLadderElement = inVariable;
         return Traversal.Specific;
      }

      /// <summary>
      /// OutVariable
      /// </summary>
      public Traversal Visit(OutVariable outVariable)
      {
         _newLadderElement = outVariable;
         return Traversal.Specific;
      }

      #region ParallelClosed

      public Traversal Visit(ParallelClosed parallelClosed)
      {
         var areaBak = Area;
         var bInParallelClosedBak = _bInParallelClosed;

         if (EndsHere(parallelClosed))
         {
            _bFoundA = true;
            if (_bInBeforeParallelOpen)
            {
               SetOperationImpossible();
               return Traversal.Stop;
            }
         }

         // Change the area's kind?
         if (Area == Area.AfterFirst)
         {
            Area = Area.Temp;
         }
         else if (Area == Area.AfterUpperOut)
         {
            Area = Area.Temp;
         }
         else if (Area == Area.AfterUpperIn)
         {
            Area = Area.Temp;
         }
         else if (Area == Area.UpperBranch)
         {
            Area = Area.Temp;
         }
         else if (Area == Area.Before || Area == Area.First)
         {
            Area = Area.Temp;
         }
         
         // While this is set, an end point inside the branches is refused by Visit(Contact) and
         // ImpossibleOperationDetected.
         _bInParallelClosed = true;

         var newSeqs = new List<Sequence>();
         bool bModifications = false;

         // Re/visiting subsequent objects
         foreach (Sequence seq in parallelClosed.Branches)
         {
            _lvs.AcceptVisitor(this, seq);

            if (_bModified)
            {
               newSeqs.Add(_newSequence);
               bModifications = true;
               _bModified = false;
            }
            else
            {
               newSeqs.Add(seq);
            }
         }

         if (bModifications)
         {
            _newLadderElement = new ParallelClosed(newSeqs.ToArray());
         }
         else
         {
            _newLadderElement = parallelClosed;
         }

         if (Area == Area.Temp)
         {
            Area = areaBak;
         }

         _bInParallelClosed = bInParallelClosedBak;

         return Traversal.Specific;
      }

      #endregion ParallelClosed

      #region Conditional modifications

      public Traversal Visit(Input input)
      {
         if (EndsHere(input))
         {
            _bFoundA = true;
            // An input pin that already has elements cannot receive the branch end. This sets the
            // flag and skips visiting the pin.
            if (input.Sequence.Elements.Any())
            {
               SetOperationImpossible();

               return Traversal.Specific;
            }
         }

         _lvs.AcceptVisitor(this, input.Sequence);

         return Traversal.Specific;
      }

      public Traversal Visit(Output output)
      {
         if (EndsHere(output))
         {
            _bFoundA = true;
            // An output already wired to an OutVariable cannot take the branch end.
            if (output.OutVariable != null)
            {
               SetOperationImpossible();
               return Traversal.Specific;
            }
         }
         return Traversal.Specific;
      }

      public Traversal Visit(ParallelOpen parallelOpen)
      {
         var bInRelevantParallelOpenBak = _bInRelevantParallelOpen;
         var areaBak = Area;

         var bHereEnds = EndsHere(parallelOpen);

         // Include this parallel open into our search?
         if (parallelOpen == Context.ParallelOpen)
         {
            // The whole parallel open shall be copied, 
            // but we have to look for the source object in its branches
            VisitRelevantParallelOpen(parallelOpen);
         }
         else
         {
            if (bHereEnds)
            {
               _bFoundA = true;
            }

            VisitNonRelevantParallelOpen(parallelOpen);

            _bInRelevantParallelOpen = bInRelevantParallelOpenBak;
            if (Area == Area.Temp)
            {
               Area = areaBak;
            }
         }

         if (_bOperationImpossible)
         {
            return Traversal.Stop;
         }

         _bInRelevantParallelOpen = bInRelevantParallelOpenBak;
         return Traversal.Specific;
      }

      private void VisitRelevantParallelOpen(ParallelOpen parallelOpen)
      {
         _bInRelevantParallelOpen = true;

         // No need to visit further branches: src and dest are the same
         if (parallelOpen == Context.TargetObject)
         {
            SetOperationImpossible();
            return;
         }

         var seqs = parallelOpen.Branches;

         if (Context.UpperBranch == 0)
         {
            Area = Area.AfterUpperOut;
         }
         else
         {
            Area = Area.AfterFirst;
         }

         for (int i = 0; i < seqs.Length; i++)
         {
            // UpperBranch 0 means the first branch is the upper branch. _bInFirstBranch is then
            // false, so the two roles never overlap.
            _bInUpperBranch = i == Context.UpperBranch;
            _bInFirstBranch = i == 0 && !_bInUpperBranch;

            if (_bInUpperBranch)
            {
               Area = Area.AfterUpperIn;

               if (_bFoundA)
               {
                  Area = Area.UpperBranch;
               }
            }

            Sequence seq = seqs[i];
            bool bFoundABak = _bFoundA;
            _lvs.AcceptVisitor(this, seq);

            // If A first appears in a middle branch, neither the first nor the upper branch, the
            // branch would cross, so the operation is refused.
            if (!bFoundABak && _bFoundA && !_bInUpperBranch && !_bInFirstBranch)
            {
               SetOperationImpossible();
               return;
            }
         }

         // Everything to the left of the relevant ParallelOpen in the enclosing sequence goes to
         // _elementsAreaBefore. Perform places it ahead of the rebuilt structure.
         Area = Area.Before;
         _bInBeforeParallelOpen = true;

         // A null element with _bModified set makes the enclosing sequence drop the old
         // ParallelOpen. Perform rebuilds it from the lists.
         _newLadderElement = null;
         _bModified = true;
      }

      private void VisitNonRelevantParallelOpen(ParallelOpen parallelOpen)
      {
         _bInRelevantParallelOpen = false;

         var newSeqs = new List<Sequence>();
         bool bModifications = false;

         Area = Area.Temp;

         foreach (Sequence seq in parallelOpen.Branches)
         {
            bool bFoundABak = _bFoundA;
            _lvs.AcceptVisitor(this, seq);

            // A or source reached inside a non-relevant ParallelOpen would end the branch inside
            // another branch, so it is refused.
            if (!bFoundABak && _bFoundA)
            {
               SetOperationImpossible();
               return;
            }

            if (_bModified)
            {
               newSeqs.Add(_newSequence);
               bModifications = true;
               _bModified = false;
            }
            else
            {
               newSeqs.Add(seq);
            }
         }

         if (bModifications)
         {
            _newLadderElement = new ParallelOpen(newSeqs.ToArray());
         }
         else
         {
            _newLadderElement = parallelOpen;
         }
      }
      #endregion

      #endregion ILadderVisitor

      #region Private helpers

      private bool NextIsPowes(ILadderElement[] elements, int i)
      {
         // The element to the left is i-1 because the parent loop runs from right to left.
         if (i < elements.Length && i > 0)
         {
            var po = elements[i - 1] as ParallelOpen;
            if (po != null && po == Context.ParallelOpen)
            {
               // This is true when the relevant ParallelOpen's first branch is empty.
               return !(po.Branches.QuickFirst().Elements.Any());
            }
         }
         return false;
      }

      private bool EndsHere(object o)
      {
         return o == Context.TargetObject || o == Context.SourceObject;
      }

      private bool ImpossibleOperationDetected(Sequence seq, bool bEndsHere)
      {
         var bakIsFirstInSeq = _bFirstInSequence;

         var elems = seq.Elements;

         // Condition for breaking off
         if (bEndsHere && elems.Any() && elems.QuickLast().IsSink())
         {
            return true;
         }

         if (bEndsHere && !seq.Elements.Any())
         {
            // The target branch or input we are looking for doesn't contain any element.
            // If it's the 1st position in a sequence there's nothing we can do.

            if (bakIsFirstInSeq || _bNextIsPowes)
            {
               return true;
            }
         }

         if (bEndsHere && _bInBeforeParallelOpen)
         {
            return true;
         }

         if (bEndsHere && _bInParallelClosed)
         {
            return true;
         }

        return false;
      }

      private bool DispatchSequenceElement(ILadderElement element, List<ILadderElement> newLadderElements)
      {
        bool bModified = false;

        switch (Area)
        {
          // AfterFirst switches to UpperBranch or First once A is found, depending on which branch
          // is being walked.
          case Area.AfterFirst:
            // Add at the beginning
            _elementsAreaAfterFirst.Insert(0, _newLadderElement);
            if (_bFoundA)
            {
              if (_bInUpperBranch)
              {
                Area = Area.UpperBranch;
              }
              else
              {
                Area = Area.First;
              }
            }
            break;

          case Area.UpperBranch:
            _elementsAreaUpperBranch.Insert(0, _newLadderElement);
            break;

          case Area.AfterUpperOut:
            _elementsAreaAfterUpperOut.Insert(0, _newLadderElement);
            if (_bFoundA)
            {
              Area = Area.UpperBranch;
            }
            break;

          case Area.AfterUpperIn:
            _elementsAreaAfterUpperIn.Insert(0, _newLadderElement);
            if (_bFoundA)
            {
              Area = Area.UpperBranch;
            }
            break;

          case Area.First:
            _elementsAreaFirst.Insert(0, _newLadderElement);
            break;

          default:
            // Standard ...
            if (_bModified)
            {
              _bModified = false;
              bModified = true;

              newLadderElements.Insert(0, _newLadderElement);
            }
            else if (Area == Area.Before)
            {
              _elementsAreaBefore.Insert(0, _newLadderElement);
            }
            else
            {
              newLadderElements.Insert(0, element);

            }
            break;
        }
        return bModified;
      }

      private void TweakArea(bool bSequenceEndsWithA)
      {
        // In the first branch without A, elements belong to First. Once that branch's sequence
        // holds A, the area is closed with Temp.
        if (_bInFirstBranch)
        {
          if (bSequenceEndsWithA)
          {
            // We're done, the 1st branch is completed now...
            // (and of course there is no upper branch, so we
            // don't care about its area / kind)
            Area = Area.Temp;
          }
          else
          {
            if (!_bFoundA && Area != Area.Temp)
            {
              // If there's no A in the 1st branch, we are within the 1st yet.
              Area = Area.First;
            }
          }
        }

        if (_bInUpperBranch)
        {
          if (bSequenceEndsWithA)
          {
            // We're done, the upper branch is completed now...
            Area = Area.UpperBranch;
          }
        }
      }

      #endregion Private helpers
    }
}
