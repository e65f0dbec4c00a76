// Stand-in for the IDE framework: an object that the IDE stores inside one of its project objects.
namespace PELTELOR.ElreVia.Core.Objects
{
	public interface IEmbeddedObject
	{
		/// <summary>
		/// Returns the text at a position. With bComplete the position and length are set to the whole text the
		/// position lies in; otherwise the text of the given length from the position is returned.
		/// </summary>
		string GetContentString(ref long nPosition, ref int nLength, bool bComplete);
	}
}
