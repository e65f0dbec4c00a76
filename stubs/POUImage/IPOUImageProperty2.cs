// Stand-in for the IDE framework: the image a POU shows in its blocks.
using System.Drawing;

namespace PELTELOR.ElreVia.POUImage
{
	public interface IPOUImageProperty2
	{
		Image FadedImage { get; }

		Image RenderedImage { get; }
	}
}
