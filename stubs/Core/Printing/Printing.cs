// Stand-in for the IDE framework: a view that the IDE can print, and the painter it hands out for that.
namespace PELTELOR.ElreVia.Core.Printing
{
	/// <summary>Paints the pages of a print job.</summary>
	public interface IPrintPainterEx
	{
		/// <summary>Paints page nPage (counted from 0) into bounds; true when more pages follow.</summary>
		bool PaintPage(System.Drawing.Graphics g, System.Drawing.Rectangle bounds, int nPage);
	}

	public interface IPrintableEx
	{
		IPrintPainterEx CreatePrintPainter(long nPosition, int nLength);
	}
}
