/*
 * Abstract layout element that lets callers enumerate its children by deferring to a sequence each
 * subclass supplies, and requires subclasses to arrange those children using a text measurement
 * service.
 */
using System.Collections;
using System.Collections.Generic;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Elements
{
	public abstract class LayoutElementWithChildrenBase : LayoutElementBase, IEnumerable<ILayoutElementBase>
	{
		protected LayoutElementWithChildrenBase(SizeSyncInfo sizeSyncInfo, PELTELOR.ELREVIA.LadderObject.Identification.ILadderPath path)
			: base(sizeSyncInfo, path)
		{
		}

		public IEnumerator<ILayoutElementBase> GetEnumerator()
		{
			// GetChildren is called again on every enumeration, so a foreach sees whatever
			// sequence the subclass returns at that moment.
			return GetChildren().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetChildren().GetEnumerator();
		}

		public abstract void AlignChildren(ITextMeasurementService tms);

		protected abstract IEnumerable<ILayoutElementBase> GetChildren();
	}
}
