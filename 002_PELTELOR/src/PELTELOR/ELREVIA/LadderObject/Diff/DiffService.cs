using PELTELOR.ELREVIA.LadderObject.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ELREVIA.LadderObject.Diff
{
  #region DiffService

  /// <summary>
  /// Computes network-level differences between two ladder programs with Myers' linear-space diff;
  /// each network is mapped to an integer code first, so equality is decided once per network by
  /// the chosen comparer.
  /// </summary>
  [ElreVia.Core.Components.TypeGuid("{76C17806-4B7C-4084-AE83-A9B916CACE6F}")]
  public sealed class DiffService : IDiffService
  {
    #region Public functions

    public IDiffItem[] GetDifferences(LadderDataModel left, LadderDataModel right)
    {
      return GetDifferences(left, right, true, false, false);
    }

    public IDiffItem[] GetDifferences(LadderDataModel left, LadderDataModel right, bool ignoreIds)
    {
      return GetDifferences(left, right, ignoreIds, false, false);
    }

    public IDiffItem[] GetDifferences(LadderDataModel left, LadderDataModel right, bool ignoreWhitespaces, bool ignoreComments)
    {
      return GetDifferences(left, right, true, ignoreWhitespaces, ignoreComments);
    }

    #endregion

    #region Private functions

    /// <summary>
    /// Flag precedence: whitespace and comment options take priority, and ignoreIds only chooses
    /// between IgnoreId and ConsiderId when neither is set.
    /// </summary>
    private IDiffItem[] GetDifferences(LadderDataModel left, LadderDataModel right, bool ignoreIds, bool ignoreWhitespaces, bool ignoreComments)
    {
      NetworkEqualityComparer comparer;
      if (ignoreWhitespaces && ignoreComments)
      {
        comparer = NetworkEqualityComparer.IgnoreAll;
      }
      else if (ignoreWhitespaces)
      {
        comparer = NetworkEqualityComparer.IgnoreWhitespaces;
      }
      else if (ignoreComments)
      {
        comparer = NetworkEqualityComparer.IgnoreComments;
      }
      else if (ignoreIds)
      {
        comparer = NetworkEqualityComparer.IgnoreId;
      }
      else
      {
        comparer = NetworkEqualityComparer.ConsiderId;
      }

      // Use this comparer to disallow creating duplicate codes
      var codesByNetwork = new Dictionary<Network, int>(comparer);

      // Create two vectors that hold the codes of each network
      int[] leftCodes = GetDiffCodes(left, codesByNetwork);
      // The right side shares the dictionary filled by the left side, so a network equal to one on
      // the left gets the same code; codes start at 1 and are never reused.
      int[] rightCodes = GetDiffCodes(right, codesByNetwork);

      var leftDiffData = new DiffData(leftCodes);
      var rightDiffData = new DiffData(rightCodes);

      // Diagonals k span from -(m) to +(n); offsetting by delta = m + n + 1 keeps every index
      // non-negative, e.g. 3 and 4 networks give delta 8 and vectors of 18.
      int delta = leftCodes.Length + rightCodes.Length + 1;
      int[] downVector = new int[2 * delta + 2];
      int[] upVector = new int[2 * delta + 2];

      // Execute diff operation
      LongestCommonSubsequence(new LeftRight(leftDiffData, 0, leftDiffData.Codes.Length), new LeftRight(rightDiffData, 0, rightDiffData.Codes.Length), downVector, upVector);

      // Optimize runs after the LCS so that modified runs are shifted before being grouped into
      // items.
      Optimize(leftDiffData);
      Optimize(rightDiffData);

      return CreateDiffItems(leftDiffData, rightDiffData);
    }

    private static int[] GetDiffCodes(LadderDataModel model, Dictionary<Network, int> d)
    {
      // Continues numbering from the codes already handed out, so the second call never collides
      // with the first.
      int lastCode = d.Count;

      return model.Networks.Select((Network network) =>
      {
        int code;

        if (d.TryGetValue(network, out code))
        {
          // A similar Network has already been counted
          return code;
        }

        // Increment for unique network
        return d[network] = ++lastCode;
      }).ToArray();
    }

    /// <summary>
    /// Gets the difference between two documents in form of a vector, that contains the information, which 
    /// elements from left and right need to be replaced to get the document to the same structure.
    /// See: http://citeseer.ist.psu.edu/old/myers86ond.html for the theoretical background for the implentation.
    /// </summary>
    /// <param name="left">The left document.</param>
    /// <param name="right">The right document.</param>
    /// <param name="downVector">A pre-allocated vector to store down data.</param>
    /// <param name="upVector">A pre-allocated vector to store up data.</param>
    private static void LongestCommonSubsequence(LeftRight left, LeftRight right, int[] downVector, int[] upVector)
    {
      // Strip off any common prefix
      while (left.Lower < left.Upper && right.Lower < right.Upper && left.DiffData.Codes[left.Lower] == right.DiffData.Codes[right.Lower])
      {
        left.Lower++;
        right.Lower++;
      }

      // Strip off any common postfix
      while (left.Lower < left.Upper && right.Lower < right.Upper && left.DiffData.Codes[left.Upper - 1] == right.DiffData.Codes[right.Upper - 1])
      {
        left.Upper--;
        right.Upper--;
      }

      // After trimming, an empty left range means every remaining right element is an insertion.
      if (left.Lower == left.Upper)
      {
        // There is only insertion in right
        while (right.Lower < right.Upper)
        {
          right.DiffData.Modified[right.Lower++] = true;
        }
      }
      else if (right.Lower == right.Upper)
      {
        // There is only deletion in left
        while (left.Lower < left.Upper)
        {
          left.DiffData.Modified[left.Lower++] = true;
        }
      }
      else
      {
        // Now that we have split out these easy-to-discard bits, we can turn attention to the ``middle snake''
        Tuple<int, int> offsets = ShortestMiddleSnake(new LeftRight(left.DiffData, left.Lower, left.Upper), new LeftRight(right.DiffData, right.Lower, right.Upper), downVector, upVector);

        // Split our unprocessed bits after the middle snake
        LongestCommonSubsequence(new LeftRight(left.DiffData, left.Lower, offsets.Item1), new LeftRight(right.DiffData, right.Lower, offsets.Item2), downVector, upVector);
        // Both halves reuse the same down/up vectors; each call writes only the diagonals it
        // reads, so sharing them is fine.
        LongestCommonSubsequence(new LeftRight(left.DiffData, offsets.Item1, left.Upper), new LeftRight(right.DiffData, offsets.Item2, right.Upper), downVector, upVector);
      }
    }

    /// <summary>
    /// Get the shortest middle snake by using a divide and conquer strategy (linear space variation)
    /// </summary>
    private static Tuple<int, int> ShortestMiddleSnake(LeftRight left, LeftRight right, int[] downVector, int[] upVector)
    {
      var upDown = new UpDown();
      var down = new UpDown();
      int delta = left.DiffData.Codes.Length + right.DiffData.Codes.Length + 1;

      int m = left.Upper - left.Lower;
      int n = right.Upper - right.Lower;

      // Parity of m - n decides whether the overlap check happens in the forward or the backward
      // pass.
      bool isDeltaOdd = (((m - n) & 1) != 0);
      
      // Half the maximum edit distance plus one is enough for the two searches to meet.
      int maxD = ((m + n) / 2) + 1;

      down.K = left.Lower - right.Lower;
      down.Offset = delta - left.Lower + right.Lower;
      down.Vector = downVector;

      upDown.K = left.Upper - right.Upper;
      upDown.Offset = delta - left.Upper + right.Upper;
      upDown.Vector = upVector;

      // Seeds the diagonal next to the start so the d = 0 step reads left.Lower as its starting x.
      downVector[down.Offset + down.K + 1] = left.Lower;
      upVector[upDown.Offset + upDown.K - 1] = left.Upper;

      // Each round extends the forward and backward paths by one edit; the first overlap gives the
      // split point as (x in left, y in right).
      for (int d = 0; d <= maxD; d++)
      {
        // Forward part of algorithm
        Tuple<int, int> snakeSplitPoint = Down(d, left, right, down, upDown, isDeltaOdd);

        if (snakeSplitPoint != null)
        {
          // Snake is found down
          return snakeSplitPoint;
        }

        snakeSplitPoint = Up(d, left, right, down, upDown, isDeltaOdd);

        if (snakeSplitPoint != null)
        {
          // Snake is found up
          return snakeSplitPoint;
        }
      }

      // Only reached if the snakes never meet, which the bound on maxD rules out for valid ranges.
      System.Diagnostics.Debug.Fail("The algorithm should never come here.");
      return new Tuple<int,int>(0,0);
    }

    private static Tuple<int, int> Up(int d, LeftRight left, LeftRight right, UpDown down, UpDown up, bool isDeltaOdd)
    {
      for (int k = up.K - d; k <= (up.K + d); k += 2)
      {
        int x;
        // At the top diagonal only the neighbour below exists; otherwise pick the move that goes
        // further back.
        if (k == (up.K + d))
        {
          x = up.Vector[up.Offset + k - 1];
        }
        else
        {
          x = up.Vector[up.Offset + k + 1] - 1;
          if ((k > (up.K - d)) && up.Vector[up.Offset + k - 1] < x)
          {
            x = up.Vector[up.Offset + k - 1];
          }
        }

        int y = x - k;

        while (x > left.Lower && y > right.Lower && left.DiffData.Codes[x - 1] == right.DiffData.Codes[y - 1])
        {
          x--;
          y--;
        }

        up.Vector[up.Offset + k] = x;

        // For even delta the paths can only meet after a backward step; the split is taken from
        // the forward vector at that diagonal.
        if (!isDeltaOdd && down.K - d <= k && k <= down.K + d && up.Vector[up.Offset + k] <= down.Vector[down.Offset + k])
        {
          return new Tuple<int, int>(down.Vector[down.Offset + k], down.Vector[down.Offset + k] - k);
        }
      }

      return null;
    }

    private static Tuple<int, int> Down(int d, LeftRight left, LeftRight right, UpDown down, UpDown up, bool isDeltaOdd)
    {
      for (int k = down.K - d; k <= (down.K + d); k += 2)
      {
        int x;
        // At the lowest diagonal only the neighbour above exists; otherwise pick whichever
        // neighbour reaches further.
        if (k == down.K - d)
        {
          x = down.Vector[down.Offset + k + 1];
        }
        else
        {
          x = down.Vector[down.Offset + k - 1] + 1;
          if ((k < (down.K + d)) && (down.Vector[down.Offset + k + 1] >= x))
          {
            x = down.Vector[down.Offset + k + 1];
          }
        }

        int y = x - k;

        while (x < left.Upper && y < right.Upper && left.DiffData.Codes[x] == right.DiffData.Codes[y])
        {
          x++;
          y++;
        }

        down.Vector[down.Offset + k] = x;

        // For odd delta the overlap is checked right after the forward step, on diagonals strictly
        // inside the backward range.
        if (isDeltaOdd && ((up.K - d) < k) && (k < (up.K + d)) && (up.Vector[up.Offset + k] <= down.Vector[down.Offset + k]))
        {
          return new Tuple<int, int>(down.Vector[down.Offset + k], down.Vector[down.Offset + k] - k);
        }
      }

      return null;
    }

    /// <summary>
    /// Slides a modified run one step forward when its first element equals the element just after
    /// it, so runs line up with following unchanged networks; the loop revisits the same run until
    /// no shift applies.
    /// </summary>
    private static void Optimize(DiffData diffData)
    {
      for (int i = 0; i < diffData.Codes.Length; )
      {
        while (i < diffData.Codes.Length && !diffData.Modified[i])
        {
          ++i;
        }

        int nextDifferentIndex = i;
        while (nextDifferentIndex < diffData.Codes.Length && diffData.Modified[nextDifferentIndex])
        {
          ++nextDifferentIndex;
        }

        if (nextDifferentIndex < diffData.Codes.Length && diffData.Codes[i] == diffData.Codes[nextDifferentIndex])
        {
          diffData.Modified[i] = false;
          diffData.Modified[nextDifferentIndex] = true;
        }
        else
        {
          i = nextDifferentIndex;
        }
      }
    }

    private static IDiffItem[] CreateDiffItems(DiffData leftDiffData, DiffData rightDiffData)
    {
      var result = new List<IDiffItem>();

      int left = 0, right = 0;
      // Walks both sides together; an identical pair advances both, and anything else starts a
      // diff item covering the modified runs on both sides.
      while (left < leftDiffData.Codes.Length || right < rightDiffData.Codes.Length)
      {
        //Skip identical sections
        if (left < leftDiffData.Codes.Length && !leftDiffData.Modified[left] && 
            right < rightDiffData.Codes.Length && !rightDiffData.Modified[right])
        {
          ++left;
          ++right;
          continue;
        }
        
        int leftBegin = left;
        int rightBegin = right;

        // Modified section found.
        // Find next unmodified section or end of left array
        left = IncreaseLeft(leftDiffData, rightDiffData, left, right);
        // Uses the updated left, so once left is exhausted every remaining right element joins the
        // same item.
        right = IncreaseRight(leftDiffData, rightDiffData, left, right);

        // Empty items are dropped; each item stores start indexes and lengths for both sides.
        if (leftBegin < left || rightBegin < right)
        {
          result.Add(new DiffItem(leftBegin, rightBegin, left - leftBegin, right - rightBegin));
        }
      }
      
      return result.ToArray();
    }

    /// <summary>
    /// Move left forward until nonmodified or left.Codes is reached
    /// </summary>
    /// <param name="leftDiffData">Left data model</param>
    /// <param name="rightDiffData">Right data model</param>
    /// <param name="left">Iterator of the left data model</param>
    /// <param name="right">Iterator of the right data model</param>
    /// <returns>Index of next unmodified element or Codes.Length </returns>
    private static int IncreaseLeft(DiffData leftDiffData, DiffData rightDiffData, int left, int right)
    {
      // Once right is exhausted, leftover left elements count as modified even if they are not
      // flagged.
      for (;
        left < leftDiffData.Codes.Length &&
          // Regard as same if right is already iterated until the end and left is modified
          (right >= rightDiffData.Codes.Length || leftDiffData.Modified[left]);
        ++left)
      {}

      return left;
    }

    /// <summary>
    /// Move right forward until nonmodified or right.Codes is reached
    /// </summary>
    /// <param name="leftDiffData">Left data model</param>
    /// <param name="rightDiffData">Right data model</param>
    /// <param name="left">Iterator of the left data model</param>
    /// <param name="right">Iterator of the right data model</param>
    /// <returns>Index of next unmodified element or Codes.Length </returns>
    private static int IncreaseRight(DiffData leftDiffData, DiffData rightDiffData, int left, int right)
    {
      for (;
        right < rightDiffData.Codes.Length &&
          // Regard as same if left is already iterated until the end and right is modified
          (left >= leftDiffData.Codes.Length || rightDiffData.Modified[right]);
        ++right) {}

      return right;
    }

    #endregion
  }

  #endregion
}
