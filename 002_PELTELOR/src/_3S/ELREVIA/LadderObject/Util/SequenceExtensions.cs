using System;

using PELTELOR.ELREVIA.LadderObject.Identification;

namespace PELTELOR.ELREVIA.LadderObject.Util
{
    /// <summary>
    /// Extension methods on sequence.
    /// </summary>
    public static class SequenceExtensions
    {
        /// <summary>
        /// Get the kind of a sequence in an identification model.
        /// </summary>
        /// <param name="sequence">sequence to get the kind from.</param>
        /// <param name="identificationModel">identification model to be queried.</param>
        /// <returns>the kind of the sequence.</returns>
        public static KindOfSequence GetKind(this Sequence sequence, IIdentificationModel identificationModel)
        {
            ExceptionUtil.VerifyNotNull(identificationModel, nameof(identificationModel));
            // The sequence kind is worked out from its parent in the identification model, not
            // from the sequence itself.
            ILadderPath sequencePath = identificationModel.GetPath(sequence);
            if (sequencePath == null)
            {
                throw new InvalidOperationException(
                            "This sequence is not part of the specified identification model.");
            }
            ILadderPath parentPath = sequencePath.GetParent();
            if (parentPath == null)
            {
                throw new InvalidOperationException("This sequence does not have a parent.");
            }
            object parentElement = identificationModel.GetObject(parentPath);
            if (parentElement == null)
            {
                throw new InvalidOperationException(
                            "The parent of this sequence is not part of the specified identification model.");
            }
            // Parent types are checked in a fixed order; any other parent throws, so a new
            // container type must be added here.
            if (parentElement is Network)
            {
                return KindOfSequence.Network;
            }
            if (parentElement is ParallelOpen)
            {
                return KindOfSequence.ParallelOpenBranch;
            }
            if (parentElement is ParallelClosed)
            {
                return KindOfSequence.ParallelClosedBranch;
            }
            if (parentElement is Input)
            {
                return KindOfSequence.BlockInput;
            }

            throw new InvalidOperationException("Unexpected sequence kind.");
        }

        /// <summary>
        /// Check whether given sequence is valid against the ladder model rules.
        /// </summary>
        /// <param name="sequence">the sequence to check.</param>
        /// <returns>true is valid; false otherwise.</returns>
        public static bool IsValid(this Sequence sequence)
        {
            // A null sequence is reported as invalid instead of throwing.
            if (sequence == null)
            {
                return false;
            }

            for (int i = 0; i < sequence.Elements.Length; i++)
            {
                ILadderElement element = sequence.Elements[i];

                bool isFirst = i == 0;
                bool isLast = i == sequence.Elements.Length - 1;

                // A source other than the first element is invalid: an InVariable or an input-less
                // block may only start a sequence. This repeats IsSource inline.
                if (!isFirst && (element is InVariable || (element as Block)?.Inputs.Length == 0))
                {
                    return false;
                }

                // A sink anywhere but the last position is invalid; an empty sequence passes and
                // is valid.
                if (!isLast && element.IsSink())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Check whether given sequence is empty.
        /// </summary>
        /// <param name="sequence">the sequence to check.</param>
        /// <returns>true is empty; false otherwise.</returns>
        public static bool IsEmpty(this Sequence sequence)
        {
            // Unlike IsValid, this throws on a null sequence.
            return sequence.Elements.Length == 0;
        }
    }
}
