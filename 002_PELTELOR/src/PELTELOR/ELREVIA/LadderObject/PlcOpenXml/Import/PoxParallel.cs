/*
 * Models a PLCopen parallel as an ordered list of branch sequences, flagged open or closed.
 * Normalize reshapes the parallel in place. It drops empty branches, normalizes the nested
 * branches, and then factors a common final item out of several branches into a new closed inner
 * parallel. When only one branch is left, that branch's items are spliced into the owning
 * sequence. NormalizeIntermediateAssignments reorders the branches of open parallels, and
 * CreateElement turns the result into ladder elements.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel;
using PELTELOR.ELREVIA.LadderObject.Util;
using System.Linq;

namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.Import
{
	internal sealed class PoxParallel : PoxItemBase
	{
		public List<PoxSequence> Branches { get; } = new List<PoxSequence>();

		public bool Closed { get; }

		public bool IntermediateAssignment { get; }

		public PoxParallel(PoxSequence[] branches, bool closed,
		                   bool intermediateAssignment = false)
		{
			ExceptionUtil.VerifyNotNull( branches, nameof(branches) );

			Branches.AddRange( branches );
			Closed = closed;
			IntermediateAssignment = intermediateAssignment;
		}

		/// <summary>
		/// Two parallels are equal when they have the same number of branches and the branches are
		/// equal pairwise in order. The Closed and IntermediateAssignment flags are not compared.
		/// </summary>
		public override bool Equals(PoxItemBase other)
		{
			if (!(other is PoxParallel otherParallel))
			{
				return false;
			}
			if (Branches.Count != otherParallel.Branches.Count)
			{
				return false;
			}

			var indices = Enumerable.Range( 0, Branches.Count );
			return indices.All( n => Branches[n]
				                         .Equals( otherParallel.Branches[n] ) );
		}

		/// <summary>
		/// A false result means this call changed the structure or a nested normalization reported
		/// false. True is returned only when nothing was removed and no tail was factored out.
		/// </summary>
		public bool Normalize(List<PoxItemBase> owningSequenceItems,
		                      int indexInOwningSequence)
		{
			bool noCleanup = true;
			int n = Branches.Count - 1;
			// With an intermediate assignment, branch 0 is kept even when it is empty. The loop
			// runs backwards so that RemoveAt does not shift the indices still to be checked.
			while (n >= (IntermediateAssignment ? 1 : 0))
			{
				if (Branches[n].Items.Count == 0)
				{
					Branches.RemoveAt( n );
					noCleanup = false;
				}
				n -= 1;
			}
			if (!noCleanup)
			{
				return false;
			}
			// We must normalize the branches first because we must
			// handle a parallel with a single branch below
			bool allBranchesNormalized =
				Branches.All( branch => PoxSequence.DoNormalizeParallels( branch.Items ) );

			if (!allBranchesNormalized)
			{
				return false;
			}

			return NormalizeCommonTailElements( owningSequenceItems,
			                                    indexInOwningSequence );
		}

		/// <summary>
		/// Looks for the first branch whose last item is also the last item of at least one later
		/// branch. It factors only that one group, then returns false.
		/// </summary>
		private bool NormalizeCommonTailElements(List<PoxItemBase> owningSequenceItems,
		                                         int indexInOwningSequence)
		{
			for (int i = 0; i < Branches.Count; i++)
			{
				PoxItemBase tailItem = GetTailItemOfBranch( i );
				if (tailItem != null)
				{
					IEnumerable<int> otherIndices = Enumerable.Range( 0, Branches.Count )
					                                          .Skip( i + 1 );
					int[] indices = otherIndices.Where( n => tailItem
						                                    .Equals( GetTailItemOfBranch( n ) ) )
					                            .ToArray();
					if (indices.Length > 0)
					{
						NormalizeCommonTailElements( i, indices );
						// It's possible that the parallel is now degenerated,
						// in which case we have to replace it with its single branch.
						CleanUpDegeneratedParallel( owningSequenceItems, indexInOwningSequence );
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Example: for branches [A,X], [B,C] and [D,X] with first index 0 and others {2}, the new
		/// branch is [{{A},{D}},X]. The branches become [[{{A},{D}},X], [B,C]]. A branch that held
		/// only X contributes an empty inner branch.
		/// </summary>
		private void NormalizeCommonTailElements(int firstBranchIndex,
		                                         int[] otherBranchIndices)
		{
			// Handle all branches (first and others) equally
			var newOuterParallel = new PoxParallel( Array.Empty<PoxSequence>(), true, false );
			List<PoxItemBase> firstBranchItems = Branches[firstBranchIndex].Items;
			newOuterParallel.Branches.Add( new PoxSequence( firstBranchItems.Take(
				                                                firstBranchItems.Count - 1 ) ) );
			foreach (int index in otherBranchIndices)
			{
				List<PoxItemBase> branchItems = Branches[index].Items;
				newOuterParallel.Branches.Add( new PoxSequence( branchItems.Take(
					                                                branchItems.Count - 1 ) ) );
			}
			var newBranch = new PoxSequence();
			newBranch.Items.Add( newOuterParallel );
			newBranch.Items.Add( firstBranchItems.QuickLast() );

			IEnumerable<int> indicesToDelete = new[] { firstBranchIndex }
				.Concat( otherBranchIndices );

			// The indices are removed in descending order so each RemoveAt leaves the smaller
			// indices valid. The first index is always the smallest, so the insert lands at its
			// old position.
			foreach (int indexToDelete in indicesToDelete.OrderByDescending( n => n ))
			{
				Branches.RemoveAt( indexToDelete );
			}

			Branches.Insert( firstBranchIndex, newBranch );
		}

		private void CleanUpDegeneratedParallel(List<PoxItemBase> owningSequenceItems,
		                                        int indexInOwningSequence)
		{
			// The first branch is protected only for intermediate assignments. Any other empty
			// branch is discarded.
			PoxSequence protectedBranch = IntermediateAssignment ? Branches.FirstOrDefault() : null;
			Branches.RemoveAll( branch => branch.Items.Count == 0 &&
			                              !ReferenceEquals( branch, protectedBranch ) );

			if (Branches.Count != 1)
			{
				return;
			}
			// The parallel itself sits at this index in the owning list. It is replaced by the
			// items of its only branch.
			owningSequenceItems.RemoveAt( indexInOwningSequence );
			owningSequenceItems.InsertRange( indexInOwningSequence, Branches[0].Items );
		}

		/// <summary>
		/// Closed parallels stay as they are. In open ones, branches made of anything other than a
		/// single coil, out variable, return or jump go first. Single-output branches go last, and
		/// each group keeps its order.
		/// </summary>
		public void NormalizeIntermediateAssignments()
		{
			if (Closed)
			{
				return;
			}
			var parallels = new List<PoxSequence>();
			var outs = new List<PoxSequence>();
			foreach (PoxSequence branch in Branches)
			{
				if (branch.Items.Count != 1 ||
				    !branch.Items
				           .All( item => item is PoxCoil || item is PoxOutVariable
				                                         || item is PoxReturn
				                                         || item is PoxJump ))
				{
					parallels.Add( branch );
				}
				else
				{
					outs.Add( branch );
				}
			}
			// The reordering is skipped when the first non-output branch starts with a block whose
			// first input sequence is not empty.
			if (parallels.Any() && parallels[0].Items.Count > 0)
			{
				var firstNonOutBranchElement = parallels[0].Items[0] as PoxBlock;
				if (firstNonOutBranchElement != null &&
				    firstNonOutBranchElement.GetInputSequenceList( 0 ).Count > 0)
				{
					// deviation from PLCopen norm: do not permute intermediate assignments,
					// if their assigned variables are required by other parts of the parallel.
					return;
				}
			}
			Branches.Clear();
			Branches.AddRange( parallels );
			Branches.AddRange( outs );
		}

		public override string ToString()
		{
			// Closed parallels print with double braces and open ones with single braces, for
			// example {{[A],[B]}}.
			string readablePrefix = Closed ? "{{" : "{";
			string readableSuffix = Closed ? "}}" : "}";
			return readablePrefix +
			       string.Join( ",", Branches.Select( branch => branch.ToString() ) ) +
			       readableSuffix;
		}

		/// <summary>
		/// Each branch is converted first. The Closed flag then picks between ParallelClosed and
		/// ParallelOpen.
		/// </summary>
		public override ILadderElement CreateElement()
		{
			Sequence[] branches = Branches.Select( branch => branch.CreateSequence() )
			                              .ToArray();
			ILadderElement par;
			if (!Closed)
			{
				par = new ParallelOpen( branches );
			}
			else
			{
				par = new ParallelClosed( branches );
			}
			return par;
		}

		/// <summary>
		/// This returns null for an empty branch, and that null is skipped as a tail candidate.
		/// </summary>
		private PoxItemBase GetTailItemOfBranch(int index)
		{
			return Branches[index].Items.LastOrDefault();
		}
	}
}
