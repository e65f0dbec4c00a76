using System;
using System.Linq;
using PELTELOR.ElreVia.InputAssistant;
using PELTELOR.ELREVIA.LadderEditor.InputAssistant;

namespace PELTELOR.ELREVIA.LadderEditor.Controls
{
	/// <summary>
	/// Offers the items of the current input assistant categories that complete the identifier before the caret.
	/// </summary>
	internal sealed class IntellisenseHandler
	{
		/// <summary>
		/// The handler of one control's inline editor; the items depend on the categories alone.
		/// </summary>
		internal IntellisenseHandler(LadderControl control)
		{
		}

		internal IInputAssistantCategory[] CurrentCategories { get; set; }

		internal string[] EditorIntelliSenseItemsCallback(string text, int caretPosition)
		{
			text = text ?? string.Empty;
			var start = Math.Max(0, Math.Min(caretPosition, text.Length));
			while (start > 0 && (char.IsLetterOrDigit(text[start - 1]) || text[start - 1] == '_'))
				start--;
			var prefix = text.Substring(start, Math.Max(0, Math.Min(caretPosition, text.Length)) - start);
			return (this.CurrentCategories ?? Array.Empty<IInputAssistantCategory>())
				.OfType<VariablesCategory>()
				.SelectMany(category => category.GetItems())
				.Where(item => item.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
				.Distinct(StringComparer.OrdinalIgnoreCase)
				.OrderBy(item => item, StringComparer.OrdinalIgnoreCase)
				.ToArray();
		}
	}
}
