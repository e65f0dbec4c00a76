using System.Linq;

namespace PELTELOR.ELREVIA.LadderObject.Util
{
    /// <summary>
    /// Extension methods on the <see cref="Input"/> class.
    /// </summary>
    public static class InputExtensions
    {
        /// <summary>
        /// Check whether the input is non-empty.
        /// </summary>
        /// <param name="input">The instance of the input.</param>
        /// <returns>true if the input is non-empty; false otherwise.</returns>
        public static bool IsNonEmpty(this Input input)
        {
            // Assumes Sequence and its Elements are never null; an empty Elements array means an
            // unconnected input.
            return input.Sequence.Elements.Any();
        }

        /// <summary>
        /// Check whether the input is empty.
        /// </summary>
        /// <param name="input">The instance of the input.</param>
        /// <returns>true if the input is empty; false otherwise.</returns>
        public static bool IsEmpty(this Input input)
        {
            return !input.Sequence.Elements.Any();
        }

        /// <summary>
        /// Check whether the input is simple.
        /// A simple input is made of one InVariable.
        /// </summary>
        /// <param name="input">The instance of the input.</param>
        /// <returns>true if the input is simple; false otherwise.</returns>
        public static bool IsSimple(this Input input)
        {
            // Exactly one element, and it must be an InVariable; a single contact or block does
            // not count as simple.
            return input.Sequence.Elements.Length == 1 && input.Sequence.Elements[0] is InVariable;
        }

        /// <summary>
        /// Check whether the input is complex.
        /// A complex input has more than one elements.
        /// </summary>
        /// <param name="input">The instance of the input.</param>
        /// <returns>true if the input is complex; false otherwise.</returns>
        public static bool IsComplex(this Input input)
        {
            // A complex input is anything non-empty that is not simple, so a single Coil or Block
            // element also counts as complex.
            return !input.IsEmpty() && !input.IsSimple();
        }

        /// <summary>
        /// Get the input sequence if it is a simple input. If it is not, <see cref="Sequence.Void"/> is returned.
        /// Generally, the null value is preferred instead of <see cref="Sequence.Void"/>.
        /// However, there is a difference with the <see cref="DataModel.Simplification.IdentificationSimplifier"/>,
        /// and this is why the Void value should be returned to prevent a null-pointer exception.
        /// </summary>
        /// <param name="input">The instance of the input.</param>
        /// <returns>The sequence of the input if the block is a simple input; the <see cref="Sequence.Void"/> element otherwise.</returns>
        public static Sequence GetSimplifiedBlockInputSequence(this Input input)
        {
            Sequence simplifiedBlockInput = input.Sequence;

            // This check is covered by IsSimple below, which also rejects any length other than 1.
            if (simplifiedBlockInput.Elements.Length > 1)
            {
                return Sequence.Void;
            }

            if (!input.IsSimple())
            {
                return Sequence.Void;
            }

            // An empty input also gets Sequence.Void here, because IsSimple fails on zero
            // elements.
            return simplifiedBlockInput;
        }
    }
}
