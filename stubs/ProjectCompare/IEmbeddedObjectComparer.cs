// Stand-in for the IDE framework: the comparer the IDE's project compare asks for embedded objects of one type.
using System;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ProjectCompare
{
	public interface IEmbeddedObjectComparer
	{
		bool AcceptsObjectType(Type embeddedObjectType);

		bool CheckEquality(IEmbeddedObject leftEmbeddedObject, IEmbeddedObject rightEmbeddedObject, bool bIgnoreWhitespace,
			bool bIgnoreComments, bool bIgnoreProperties);
	}
}
