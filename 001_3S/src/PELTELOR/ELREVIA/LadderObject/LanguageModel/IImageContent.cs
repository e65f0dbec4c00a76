using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.LanguageModel {
	/// <summary>
	/// Interface for ImageContents
	/// </summary>
	[ReleasedInterface]
	public interface IImageContent {
		/// <summary>
		/// The mime type of the content
		/// </summary>
		string MimeType { get; }
		/// <summary>
		/// The content (a Png under ladder) 
		/// </summary>
		byte[] Content { get; }
	}
}
