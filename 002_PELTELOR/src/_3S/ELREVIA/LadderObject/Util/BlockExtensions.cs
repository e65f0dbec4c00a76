using System;
using System.Linq;

namespace PELTELOR.ELREVIA.LadderObject.Util
{
    /// <summary>
    /// Extension methods on <see cref="Block"/> objects.
    /// </summary>
    public static class BlockExtensions
    {
        /// <summary>
        /// Get the index of the main input.
        /// </summary>
        /// <param name="block">the block to process.</param>
        /// <returns>the index of the main input.</returns>
        public static int? GetMainInputIndex(this Block block)
        {
            // A block with no inputs has no main input, which callers see as null rather than as
            // an index.
            if (block.Inputs.Length == 0)
            {
                return null;
            }

            for (int i = 0; i < block.Inputs.Length; i++)
            {
                Input input = block.Inputs[i];
                // The first input that is either empty or not a single InVariable is the main
                // input; for example, with inputs [var, contacts, var] the result is 1.
                if (input.IsEmpty() || !input.IsSimple())
                {
                    return i;
                }
            }

            // When every input is a single InVariable, the first input is taken as main.
            return 0;
        }

        /// <summary>
        /// Get the index of the main output.
        /// </summary>
        /// <param name="block">the block to process.</param>
        /// <returns>the index of the main output.</returns>
        public static int? GetMainOutputIndex(this Block block)
        {
            if (block.Outputs.Length == 0)
            {
                return null;
            }

            // The main output is the first output with no OutVariable attached; when every output
            // has one, the result is null.
            return Enumerable.Range(0, block.Outputs.Length).FirstOrNull(n => block.Outputs[n].OutVariable == null);
        }

        /// <summary>
        /// Find the output that matches the function name or method name.
        /// </summary>
        /// <param name="block">the block to process.</param>
        /// <returns>the index of the corresponding output or null if not found.</returns>
        public static int? GetFunctionOrMethodReturnOutputIndex(this Block block)
        {
            // Only the last dotted part of the type name is compared, so "Lib.ADD" matches an
            // output named "add".
            string name = block.BlockType.Split('.').QuickLast();
            // With Eno the first output is skipped, because that slot is taken to be the ENO
            // output.
            int startOutputIndex = block.Eno ? 1 : 0;
            return Enumerable.Range(startOutputIndex, block.Outputs.Length - startOutputIndex).FirstOrNull(n =>
            {
                string outputName = block.Outputs[n].Pin.Name;
                if (string.Equals(name, outputName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
                // An unnamed output also counts as the return output, and the first match in index
                // order wins.
                if (outputName == string.Empty)
                {
                    return true;
                }
                return false;
            });
        }

        /// <summary>
        /// Get an array of <see cref="OutVariable"/>.
        /// </summary>
        /// <param name="block">the block to process.</param>
        /// <returns>an array of <see cref="OutVariable"/>.</returns>
        public static OutVariable[] GetOutVariables(this Block block)
        {
            // The array keeps output order and may contain nulls for outputs without an
            // OutVariable.
            return block.Outputs.Select(output => output.OutVariable).ToArray();
        }

        /// <summary>
        /// Get the names of the parameter outputs.
        /// </summary>
        /// <param name="block">the block to process.</param>
        /// <param name="convertToUppercase">indicate whether the names should be converted to uppercase.</param>
        /// <returns>The names of the parameter outputs.</returns>
        public static string[] GetOutputParameterNames(this Block block, bool convertToUppercase = false)
        {
            if (convertToUppercase)
            {
                return block.Outputs.Select(output => output.Pin.Name.ToUpperInvariant()).ToArray();
            }

            return block.Outputs.Select(output => output.Pin.Name).ToArray();
        }

        /// <summary>
        /// Get the names of the parameter inputs.
        /// </summary>
        /// <param name="block">the block to process.</param>
        /// <returns>The names of the parameter inputs.</returns>
        public static string[] GetInputParameterNames(this Block block)
        {
            return block.Inputs.Select(input => input.Pin.Name).ToArray();
        }

        /// <summary>
        /// Check whether the specified block has an instance.
        /// </summary>
        /// <param name="block">the block to process.</param>
        /// <returns>A value indicating whether the specified block has an instance.</returns>
        public static bool HasInstance(this Block block)
        {
            // Expression must not be null; an empty expression means the block has no instance.
            return block.Instance.Expression.Length > 0;
        }

        /// <summary>
        /// Check whether the specified block has empty inputs.
        /// </summary>
        /// <param name="block">the block to process.</param>
        /// <returns>A value indicating whether the specified block has empty inputs.</returns>
        public static bool HasEmptyInput(this Block block)
        {
            return block.Inputs.Any(i => i.IsEmpty());
        }

        /// <summary>
        /// Check whether this block input sequence has to be sequentialized.
        /// </summary>
        /// <param name="block">the block to process.</param>
        /// <returns>A value indicating whether this block input sequence has to be sequentialized.</returns>
        public static bool IsToSequentialize(this Block block)
        {
            // A block with no inputs never needs to be sequentialized.
            if (!block.Inputs.Any())
            {
                return false;
            }

            int firstEmptyIndex = int.MaxValue;
            // For example, with inputs [complex, empty] firstComplexIndex is 0 and firstEmptyIndex is
            // 1, so the result is true; with no complex input, MaxValue-1 against MaxValue also
            // gives true.
            int firstComplexIndex = int.MaxValue - 1; // Set to MaxValue-1 instead of 0 so that it can be compared to firstEmptyIndex even if firstEmptyIndex == int.MaxValue.
            for (int i = 0; i < block.Inputs.Length; ++i)
            {
                Input input = block.Inputs[i];

                if (input.IsComplex())
                {
                    firstComplexIndex = Math.Min(firstComplexIndex, i);
                }

                if (input.IsEmpty())
                {
                    firstEmptyIndex = Math.Min(firstEmptyIndex, i);
                }
            }

            // The result is true when no empty input comes at or before the first complex input.
            return firstEmptyIndex > firstComplexIndex;
        }
    }
}
