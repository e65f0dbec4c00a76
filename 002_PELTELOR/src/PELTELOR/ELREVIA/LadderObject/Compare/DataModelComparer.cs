/*
 * Compares two ladder objects for equality, optionally ignoring whitespace and comments. Null
 * cases are settled first; otherwise a registered comparer decides.
 */
using System;

namespace PELTELOR.ELREVIA.LadderObject.Compare
{
  #region DataModelComparer

  [ElreVia.Core.Components.TypeGuid("{65C53E05-41E7-4CEC-A404-099B1060358D}")]
  public class DataModelComparer : Diff.IDataModelComparer
  {
    #region Public functions

    public bool Equals(object left, object right, bool ignoreWhitespace, bool ignoreComments, bool ignoreProperties)
    {
      if (left == null)
      {
        // Also true for right == null
        return right == null;
      }

      if (right == null)
      {
        // Left is not null
        return false;
      }

      // The comparer is chosen by the left object's runtime type, so left and right swapped may
      // select a different comparer.
      return RegisteredEqualityComparers.Get(left.GetType(), false, ignoreWhitespace, ignoreComments).Equals(left, right);
    }

    #endregion
  }

  #endregion
}
