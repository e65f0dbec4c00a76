/*
 * Shows an edit control over one ladder layout element, inside a panel added to the owning
 * LadderControl, and writes the edited text back when the session ends. EnterTextEditMode closes
 * any earlier session and reads the element's text. It then opens one of three editors: an ST
 * snippet editor, a single-line IEC editor with a "..." input-assistant button, or a multi-line
 * TextBox. The editor is stored in the panel's Tag, and every handler switches on that Tag to find
 * it. Resize handlers grow the panel as text changes. Keys, the user-input callback and lost focus
 * all end in ExitTextEditMode, which commits the text through MainEditor.ChangeTextOfItem and then
 * auto-declare, or discards it.
 */
using PELTELOR.ElreVia.AutoDeclare;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Utilities;
using PELTELOR.ElreVia.IECTextEditor;
using PELTELOR.ElreVia.InputAssistant;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.STObject;
using PELTELOR.ELREVIA.LadderEditor.Editing;
using PELTELOR.ELREVIA.LadderEditor.InputAssistant;
using PELTELOR.ELREVIA.LadderEditor.Paint;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObjectAP;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ELREVIA.LadderEditor.Controls
{
	/// <summary>
	/// Manages the editing process of an element.
	/// </summary>
	internal class InlineEditor : IDisposable
	{
		/// <summary>
		/// Sits docked right in single-line mode; its Tag points at the single-line editor so
		/// OnButtonClick can reach it from the sender.
		/// </summary>
		private readonly Button _button;
		private readonly LadderControl _control;
		private readonly IntellisenseHandler _intellisenseHandler;
		/// <summary>
		/// One panel reused for every session; its Tag holds the editor created by the most recent
		/// Edit method and tells each handler which editor kind is active.
		/// </summary>
		private readonly Panel _editorPanel = new Panel();
		/// <summary>
		/// Set on entry and nulled on exit; its path is the target of ChangeTextOfItem and
		/// auto-declare.
		/// </summary>
		private ILayoutElementBase _currentElement;
		private bool disposedValue;
		/// <summary>
		/// While true, OnEditorLostFocus does not commit, so focus moving to the input-assistant
		/// dialog keeps the session open.
		/// </summary>
		private bool _fromInputAssistant;
		/// <summary>
		/// True from the start of EnterTextEditMode until the finally block of ExitTextEditMode, or
		/// until entry bails out.
		/// </summary>
		internal bool IsActive { get; set; }

		/// <summary>
		/// Padding added to the ST editor's size; the panel receives this padding once more around
		/// the snippet control.
		/// </summary>
		private const int ADDITIONALEDITORSIZE = 50;
		private const int ST_EDITOR_MINHEIGHT = 250;
		private const int ST_EDITOR_MINWIDTH = 425;
		private const int SINGLELINE_EDITOR_MINSIZE = 150;

		/// <summary>
		/// Hooks panel focus and button click once; the same button and handler are reused across
		/// sessions.
		/// </summary>
		public InlineEditor(LadderControl control)
		{
			this._control = control;
			this._editorPanel.GotFocus += OnPanelGotFocus;

			this._button = new Button
			{
				FlatStyle = FlatStyle.Standard,
				Text = "...",
				Font = this._control.Font,
				Dock = DockStyle.Right
			};
			this._button.Click += OnButtonClick;

			this._intellisenseHandler = new IntellisenseHandler(this._control);
		}

		/// <summary>
		/// Only unsubscribes the two handlers hooked in the constructor; disposedValue makes
		/// repeated calls do nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!this.disposedValue)
			{
				if (disposing)
				{
					this._editorPanel.GotFocus -= OnPanelGotFocus;
					this._button.Click -= OnButtonClick;
				}

				this.disposedValue = true;
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Reads the selection from whichever editor the Tag holds, and for ST only from the first
		/// selection of the first pane. Example: an ST selection from 4 to 9 gives start 4, length
		/// 5.
		/// </summary>
		internal bool GetCurrentSelection(out int selectionStart, out int selectionLength)
		{
			selectionStart = -1;
			selectionLength = -1;

			switch (this._editorPanel.Tag)
			{
				case STSnippetControl stSnippetControl:
					Control control = null;
					if (stSnippetControl.IecTextEditor.Panes.Length > 0)
					{
						control = stSnippetControl.IecTextEditor.Panes[0];
					}

					if (control is SynEdControl synEdControl && synEdControl.Selection.Length > 0)
					{
						Selection selection = synEdControl.Selection[0];
						selectionStart = selection.Start;
						selectionLength = selection.End - selection.Start;
					}
					break;
				case ISingleLineIECTextEditor iSingleLineIECTextEditor:
					selectionStart = iSingleLineIECTextEditor.SelectionStart;
					selectionLength = iSingleLineIECTextEditor.SelectionLength;
					break;
				case TextBox textBox:
					selectionStart = textBox.SelectionStart;
					selectionLength = textBox.SelectionLength;
					break;
			}

			// An empty selection returns false even when a valid caret position was read.
			return selectionStart >= 0 && selectionLength > 0;
		}

		/// <summary>
		/// Returns false, leaving IsActive false, when inline monitoring is on, the element is
		/// read-only, or GetTextContents reports nothing to edit.
		/// </summary>
		internal bool EnterTextEditMode(ILayoutElementBase element,
			char immediateCharacter, PointF editLocation)
		{
			// Closes any open session and discards its edits before starting; this call runs even
			// when no session is open.
			this.ExitTextEditMode(true);
			if (this._control.InlineMonitoring != null)
			{
				return false;
			}

			this.IsActive = true;
			this._fromInputAssistant = false;
			this._currentElement = element;

			if (element.RenderingAttributes.TextElementReadOnly())
			{
				this.IsActive = false;
				return false;
			}

			var textToEdit = string.Empty;
			bool multiLine;
			bool shouldEdit;
			int maxCharsPerLine;
			try
			{
				// An InvalidOperationException while reading the element is treated as "not
				// editable" instead of propagating.
				textToEdit = this.GetTextContents(element, out multiLine, out shouldEdit, out maxCharsPerLine);
			}
			catch (InvalidOperationException)
			{
				multiLine = false;
				maxCharsPerLine = 1;
				shouldEdit = false;
			}

			if (shouldEdit)
			{
				var implObj = this._control.MainEditor.GetImplementationObject(false);
				ILocus projectContext =
					new Locus(this._control.MainEditor.ProjectHandle, this._control.MainEditor.ObjectGuid);
				var inputAssistantCategoryService = new InputAssistantCategoryService();
				// These categories decide the "..." button's visibility and whether an
				// IntelliSense callback is attached, and they are reused by OnButtonClick.
				this._intellisenseHandler.CurrentCategories = inputAssistantCategoryService.GetCategoriesForObject(implObj, projectContext, this._currentElement.Path);
				var preferredWidth = (int)Math.Max(element.Width,
					(maxCharsPerLine + 1) * this._control.Tms.AverageCharWidth);

				this._editorPanel.Height = (int)element.Height;

				// For Structured Text (ST), a complex editor is used instead of the simple TextBox.
				if (element.Path.Part == LadderGraphElements.STToStLD_StructuredText)
				{
					this.EditInFullEditor(element, editLocation, textToEdit, implObj, preferredWidth);
				}
				else if (!multiLine)
				{
					this.EditInSingleLine(element, editLocation, textToEdit, immediateCharacter);
				}
				else
				{
					this.EditPlainMultiLine(element, editLocation, textToEdit, preferredWidth, immediateCharacter);
				}
				return true;
			}

			this.IsActive = false;
			return false;
		}

		/// <summary>
		/// Edits a copy of the text in a temporary ST implementation object that shares the owner's
		/// unique ID generator. Example: preferredWidth 147 and height 30 give a 425x250 snippet
		/// inside a 475x300 panel.
		/// </summary>
		private void EditInFullEditor(ILayoutElementBase element, PointF editLocation, string textToEdit, ILadderImplementationObject implObj, int preferredWidth)
		{
			preferredWidth = Math.Max(preferredWidth + ADDITIONALEDITORSIZE, ST_EDITOR_MINWIDTH);
			var preferredHeight = Math.Max((int)element.Height + ADDITIONALEDITORSIZE, ST_EDITOR_MINHEIGHT);
			this._editorPanel.Bounds = new Rectangle((int)editLocation.X, (int)editLocation.Y, preferredWidth + ADDITIONALEDITORSIZE, preferredHeight + ADDITIONALEDITORSIZE);

			ISTImplementationObject tempImpl =
				APEnvironment.CreateSTImplementationObject();
			tempImpl.TextDocument.SetUniqueIdGenerator(
				implObj.OwnerObject.UniqueIdGenerator);
			tempImpl.TextDocument.Text = textToEdit;

			var stSnippetControl = new STSnippetControl(
				this._control.MainEditor.ObjectGuid,
				tempImpl, implObj.OwnerObject.UniqueIdGenerator, false);
			stSnippetControl.SetBounds(0, 0, preferredWidth, preferredHeight);

			this._editorPanel.Tag = stSnippetControl;
			this._editorPanel.Controls.Add(stSnippetControl);

			stSnippetControl.TextChanged += OnStSnippetControlTextChanged;
			stSnippetControl.KeyDown += OnStSnippetControlKeyDown;

			this._control.Controls.Add(this._editorPanel);

			// The main editor's online state is copied only when the snippet editor supports
			// online mode and has no instance path yet.
			if (stSnippetControl.Editor is IHasOnlineMode hasOnlineMode &&
				hasOnlineMode.OnlineState.InstancePath == null)
			{
				stSnippetControl.SetOnlineState(this._control.MainEditor.OnlineState);
			}

			stSnippetControl.Focus();

			// At 150% and above, we have not enough vertical space by default
			this.AdaptSizeOfStEditorWithZoom(this._editorPanel, stSnippetControl, preferredWidth, preferredHeight);
			// Hooked last, after the snippet control already has focus.
			stSnippetControl.LostFocus += OnEditorLostFocus;
		}

		/// <summary>
		/// Doubles both sizes when the snippet reports an increased zoom factor. Example: 425x250
		/// becomes 850x500 inside a 900x550 panel.
		/// </summary>
		private void AdaptSizeOfStEditorWithZoom(Panel editorPanel, STSnippetControl stSnippetControl, int currentWidth, int currentHeight)
		{
			if (stSnippetControl.HasIncreasedZoomFactor())
			{
				var newWidth = currentWidth * 2;
				var newHeight = currentHeight * 2;
				editorPanel.Bounds = new Rectangle(editorPanel.Location.X, editorPanel.Location.Y,
					newWidth + ADDITIONALEDITORSIZE, newHeight + ADDITIONALEDITORSIZE);
				stSnippetControl.SetBounds(0, 0, newWidth, newHeight);
			}
		}

		/// <summary>
		/// All sizes are scaled by the zoom factor. Example: average char width 7, zoom 1.5, text
		/// length 10, element width 100 give button 31, field max(115, 150-31)=119, panel 150 wide.
		/// </summary>
		private void EditInSingleLine(ILayoutElementBase element, PointF editLocation, string textToEdit, char immediateCharacter)
		{
			var elementHeight = (int)((element.Height) * _control.ZoomHandler.ZoomFactor);
			var elementWidth = (int)((element.Width) * _control.ZoomHandler.ZoomFactor);
			var buttonWidth = (int)(3f * this._control.Tms.AverageCharWidth * this._control.ZoomHandler.ZoomFactor);
			var editFieldWidth = (int)((textToEdit.Length + 1) * this._control.Tms.AverageCharWidth * this._control.ZoomHandler.ZoomFactor);
			editFieldWidth = Math.Max(editFieldWidth, elementWidth - buttonWidth);
			this._editorPanel.Bounds = new Rectangle((int)editLocation.X, (int)editLocation.Y, editFieldWidth + buttonWidth, elementHeight);

			this._button.Size = new Size(buttonWidth, (int)this._control.Tms.LineHeight);
			// The button is shown only when at least one input-assistant category exists.
			this._button.Visible = this._intellisenseHandler.CurrentCategories != null &&
			                       this._intellisenseHandler.CurrentCategories.Length != 0;
			this._button.Location = new Point(this._editorPanel.Bounds.Width - this._button.Size.Width, 0);

			var editBox = APEnvironment.CreateSingleLineIECTextEditor();
			// Takes the editor's font before it is zoomed, so the button and editor start from the
			// same base font.
			this._button.Font = this._control.ZoomHandler.GetZoomFont(editBox.Font);
			editBox.ConsiderIntelliSenseOptions = true;
			editBox.InputAssistantGuid = this._control.MainEditor.ObjectGuid;
			editBox.InputAssistantCategories = this._intellisenseHandler.CurrentCategories;
			// A transparent control background would make the editor see-through, so white is used
			// instead.
			editBox.BackColor = this._control.BackColor == Color.Transparent
				? Color.White
				: this._control.BackColor;
			editBox.Bounds = new Rectangle(0, 0,
				this._editorPanel.Bounds.Width - buttonWidth, elementHeight);
			editBox.ForeColor = this._control.ForeColor;
			editBox.Text = textToEdit;
			editBox.Font = this._control.ZoomHandler.GetZoomFont(editBox.Font);

			if (this._intellisenseHandler.CurrentCategories != null)
			{
				editBox.SetIntelliSenseItemsCallback(this._intellisenseHandler.EditorIntelliSenseItemsCallback);
			}

			// The callback turns newline into commit and escape into cancel.
			editBox.SetUserInputCallback(this.EditorUserInputCallback);
			editBox.SetInputAssistantArgumentsFormatters(
				EmptyInputAssistantArgumentsFormatter.SINGLETON,
				EmptyInputAssistantArgumentsFormatter.SINGLETON,
				EmptyInputAssistantArgumentsFormatter.SINGLETON,
				EmptyInputAssistantArgumentsFormatter.SINGLETON,
				EmptyInputAssistantArgumentsFormatter.SINGLETON);

			// Panel and button Tags both reference the editor; ExitTextEditMode reads the panel's,
			// OnButtonClick the button's.
			this._editorPanel.Tag = editBox;
			this._button.Tag = editBox;

			this._editorPanel.Controls.Add(editBox.Control);
			this._editorPanel.Controls.Add(this._button);

			this._control.Controls.Add(this._editorPanel);
			editBox.Control.Focus();
			editBox.SelectAll();
			// Focus is given before LostFocus is hooked, and TextChanged is hooked after the
			// initial text, so only later edits reach the resize handler.
			editBox.Control.LostFocus += OnEditorLostFocus;
			editBox.TextChanged += OnTextBoxTextChanged;

			// A typed character replaces the whole text and leaves the caret after it. Example:
			// pressing 'x' on "abc" yields "x" with the caret at 1.
			if (immediateCharacter != 0)
			{
				editBox.Text = new string(immediateCharacter, 1);
				editBox.Select(1, 0);
			}
		}

		/// <summary>
		/// Uses a borderless TextBox filling the panel; the width is not zoomed but the height is.
		/// </summary>
		private void EditPlainMultiLine(ILayoutElementBase element, PointF editLocation, string textToEdit, int preferredWidth, char immediateCharacter)
		{
			TextBox editBox =
				new TextBox
				{
					BackColor = this._control.BackColor == Color.Transparent ? Color.White : this._control.BackColor,
					ForeColor = this._control.ForeColor,
					Multiline = true,
					BorderStyle = BorderStyle.None,
					Dock = DockStyle.Fill
				};

			if (textToEdit == null)
			{
				editBox.Text = "";
			}
			else
			{
				editBox.Text = textToEdit;
			}

			this._editorPanel.Bounds = new Rectangle((int)editLocation.X, (int)editLocation.Y, preferredWidth,
				(int)(element.Height * this._control.ZoomHandler.ZoomFactor));
			editBox.Bounds = new Rectangle(0, 0, this._editorPanel.Bounds.Width,
				this._editorPanel.Bounds.Height);

			this._editorPanel.Tag = editBox;
			this._editorPanel.Controls.Add(editBox);
			this._control.Controls.Add(this._editorPanel);

			editBox.SelectAll();
			// KeyDown handles commit, cancel and leaving the box with the arrow keys.
			editBox.KeyDown += OnInlineTextBoxKeyDown;
			editBox.TextChanged += OnTextBoxTextChanged;
			editBox.Font = this._control.ZoomHandler.GetZoomFont(editBox.Font);

			if (immediateCharacter != 0)
			{
				editBox.Text = new string(immediateCharacter, 1);
				editBox.Select(1, 0);
			}

			editBox.Focus();
			// Hooked after Focus, like the other editors, so setting initial focus cannot trigger
			// a commit.
			editBox.LostFocus += OnEditorLostFocus;
		}

		/// <summary>
		/// Ctrl+Enter commits and Escape cancels; other keys go to the snippet editor unchanged.
		/// </summary>
		private void OnStSnippetControlKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Modifiers == Keys.Control && e.KeyCode == Keys.Return)
			{
				this.ExitTextEditMode(false);
				return;
			}

			if (e.KeyCode == Keys.Escape)
			{
				this.ExitTextEditMode(true);
			}
		}

		private void OnStSnippetControlTextChanged(object sender, EventArgs e)
		{
			if (this._editorPanel.Tag is STSnippetControl editBox)
			{
				var maxColumns = 0;
				for (var i = 0; i < editBox.STTextDocument.LineCount; i++)
				{
					maxColumns = Math.Max(maxColumns, editBox.STTextDocument.GetLineLength(i));
				}

				var calculatedWidth = (int)((maxColumns + 1) * this._control.Tms.AverageCharWidth + ADDITIONALEDITORSIZE);
				var calculatedHeight = (int)(editBox.STTextDocument.LineCount * this._control.Tms.LineHeight + ADDITIONALEDITORSIZE);
				calculatedWidth = Math.Max(calculatedWidth, ST_EDITOR_MINWIDTH);
				calculatedHeight = Math.Max(calculatedHeight, ST_EDITOR_MINHEIGHT);

				// At 150% and above, we have not enough vertical space by default
				if (editBox.HasIncreasedZoomFactor())
				{
					calculatedWidth *= 2;
					calculatedHeight *= 2;
				}

				var size = new Size(calculatedWidth, calculatedHeight);
				var editorPanelSize = new Size(calculatedWidth + 100, calculatedHeight + 100);
				// Both sizes are applied once either dimension outgrows the current panel.
				if (editorPanelSize.Width > this._editorPanel.Width || editorPanelSize.Height > this._editorPanel.Height)
				{
					this._editorPanel.Size = editorPanelSize;
					editBox.Size = size;
				}
			}
		}
		/// <summary>
		/// For a TextBox, takes the longest line and line count, scaled by zoom, and only grows.
		/// Example: 3 lines of 30 chars, width 7, height 15, zoom 1 give 217x45, then each is
		/// raised to the panel's size.
		/// </summary>
		private void OnTextBoxTextChanged(object sender, EventArgs e)
		{
			if (this._editorPanel.Tag is TextBox editBox)
			{
				var maxColumns = 0;
				for (var i = 0; i < editBox.Lines.Length; i++)
				{
					maxColumns = Math.Max(maxColumns, editBox.Lines[i].Length);
				}

				var calculatedWidth = (int)((maxColumns + 1) * this._control.Tms.AverageCharWidth * this._control.ZoomHandler.ZoomFactor);
				var calculatedHeight = (int)(editBox.Lines.Length * this._control.Tms.LineHeight * this._control.ZoomHandler.ZoomFactor);
				calculatedWidth = Math.Max(calculatedWidth, SINGLELINE_EDITOR_MINSIZE);
				calculatedHeight = Math.Max(calculatedHeight, this._editorPanel.Height);
				calculatedWidth = Math.Max(calculatedWidth, this._editorPanel.Width);
				var size = new Size(calculatedWidth, calculatedHeight);

				if (size.Width > this._editorPanel.Width || size.Height > this._editorPanel.Height)
				{
					this._editorPanel.Size = size;
					editBox.Size = size;
				}
			}
			else if (this._editorPanel.Tag is ISingleLineIECTextEditor9 editBox2)
			{
				var textWidth =
					(int)((editBox2.Text.Length + 1) * this._control.Tms.AverageCharWidth *
						  this._control.ZoomHandler.ZoomFactor);
				var width = this._button.Width;
				textWidth = Math.Max(textWidth + width, this._editorPanel.Width);

				this._editorPanel.Width = textWidth;
				var editFieldWidth = textWidth - width;
				editBox2.Bounds = new Rectangle(editBox2.Bounds.X, editBox2.Bounds.Y,
					editFieldWidth, editBox2.Bounds.Height);
			}
		}

		/// <summary>
		/// Down on the last line or Up on the first line commits, so arrow keys can leave the box.
		/// </summary>
		protected virtual void OnInlineTextBoxKeyDown(object sender, KeyEventArgs e)
		{
			if (!(this._editorPanel.Tag is TextBox editBox))
			{
				return;
			}

			if (e.Modifiers == Keys.Control && e.KeyCode == Keys.Return)
			{
				this.ExitTextEditMode(false);
				return;
			}

			if (e.KeyCode == Keys.Escape)
			{
				// Cancel
				this.ExitTextEditMode(true);
				return;
			}

			if (e.KeyCode == Keys.Down)
			{
				// The caret is on the last line when its line start equals the start of the final
				// line.
				var current = editBox.GetFirstCharIndexOfCurrentLine();
				var last = editBox.GetFirstCharIndexFromLine(editBox.Lines.Length - 1);
				if (current == last)
				{
					this.ExitTextEditMode(false);
				}
			}
			else
			{
				if (e.KeyCode == Keys.Up && editBox.GetFirstCharIndexOfCurrentLine() == 0)
				{
					this.ExitTextEditMode(false);
				}
			}
		}

		/// <summary>
		/// Placeholders are editable and start empty; static text returns its content and the
		/// longest line's length, at least 1. Every other element type is reported not editable.
		/// </summary>
		private string GetTextContents(ILayoutElementBase element, out bool multiLine, out bool shouldEdit, out int maxCharsPerLine)
		{
			shouldEdit = false;
			multiLine = false;
			maxCharsPerLine = 1;

			if (element is IEmptyTextPlaceholderElement)
			{
				shouldEdit = true;
				return string.Empty;
			}

			// FB and FC string blocks open the multi-line editor.
			if (element.Path.Part == LadderGraphElements.String_FB_Block
				|| element.Path.Part == LadderGraphElements.String_FC_Block)
			{
				multiLine = true;
			}

			if (element is IStaticTextElement staticText)
			{
				shouldEdit = true;

				for (var i = 0; i < staticText.Lines.Length; i++)
				{
					maxCharsPerLine = Math.Max(maxCharsPerLine, staticText.Lines[i].Length);
				}

				return staticText.Content;
			}
			return string.Empty;
		}

		/// <summary>
		/// Works only for a single-line editor on a static text or placeholder element. A non-null
		/// result from the input assistant replaces and selects the whole text, and focus always
		/// returns to the editor.
		/// </summary>
		private void OnButtonClick(object sender, EventArgs e)
		{
			if (!(((Control) sender).Tag is ISingleLineIECTextEditor textEditor))
			{
				return;
			}

			if (!(this._currentElement is IStaticTextElement) &&
				!(this._currentElement is IEmptyTextPlaceholderElement))
			{
				return;
			}

			// This flag makes a LostFocus caused by the input-assistant dialog taking focus skip
			// closing the editor; it is cleared again once the dialog has closed.
			this._fromInputAssistant = true;
			var inputAssistantService = APEnvironment.CreateInputAssistantService();
			var content = inputAssistantService.Invoke(this._intellisenseHandler.CurrentCategories,
				EmptyInputAssistantArgumentsFormatter.SINGLETON,
				EmptyInputAssistantArgumentsFormatter.SINGLETON,
				EmptyInputAssistantArgumentsFormatter.SINGLETON,
				EmptyInputAssistantArgumentsFormatter.SINGLETON,
				EmptyInputAssistantArgumentsFormatter.SINGLETON,
				this._control.MainEditor.ProjectHandle,
				this._control.MainEditor.ObjectGuid, (Control) sender);
			// Cleared right after the dialog returns, so later focus losses commit again.
			this._fromInputAssistant = false;
			if (content != null)
			{
				textEditor.Text = content;
				textEditor.SelectAll();
			}

			textEditor.Control.Focus();
		}

		/// <summary>
		/// Commits on focus loss unless the input assistant is open; the flag is reset every time.
		/// </summary>
		private void OnEditorLostFocus(object sender, EventArgs e)
		{
			if (!this._fromInputAssistant)
			{
				this.ExitTextEditMode(false);
			}

			this._fromInputAssistant = false;
		}

		/// <summary>
		/// Ends text edit mode.
		/// </summary>
		/// <param name="cancel">If <c>true</c>, any changes are discarded.</param>
		internal void ExitTextEditMode(bool cancel)
		{
			{
				// Handlers are unhooked before each editor is removed, because removing a focused
				// control moves focus and would otherwise re-enter this method through
				// OnEditorLostFocus.
				try
				{
					var currentTextContents = "";
					switch (this._editorPanel.Tag)
					{
						case ISingleLineIECTextEditor9 editBox:
							currentTextContents = editBox.Text;
							editBox.Control.LostFocus -= OnEditorLostFocus;
							editBox.TextChanged -= OnTextBoxTextChanged;
							this._editorPanel.Controls.Remove(editBox.Control);
							this._editorPanel.Controls.Remove(this._button);
							break;
						case STSnippetControl stSnippetControl:
						{
							currentTextContents = stSnippetControl.STTextDocument.Text;
							stSnippetControl.TextChanged -= OnStSnippetControlTextChanged;
							stSnippetControl.KeyDown -= OnStSnippetControlKeyDown;
							stSnippetControl.LostFocus -= OnEditorLostFocus;
							this._editorPanel.Controls.Remove(stSnippetControl);

							break;
						}
						case TextBox simpleEditBox:
						{
							currentTextContents = simpleEditBox.Text;
							simpleEditBox.TextChanged -= OnTextBoxTextChanged;
							simpleEditBox.LostFocus -= OnEditorLostFocus;
							this._editorPanel.Controls.Remove(simpleEditBox);
							break;
						}
					}
					(this._editorPanel.Tag as IDisposable)?.Dispose();
					this._control.Controls.Remove(this._editorPanel);

					if (!cancel)
					{
						// Selects the edited element unless exactly one element is already
						// selected.
						if (this._control.SelectedElements().Length != 1 &&
							this._currentElement != null)
						{
							this._control.SetSelectedElement(this._currentElement);
						}

						// The element's path may be null here when no element is set.
						this._control.MainEditor.ChangeTextOfItem(currentTextContents,
							this._currentElement?.Path, false);
						this.HandleAutoDeclare(this._currentElement?.Path, currentTextContents);
					}
					this._currentElement = null;
					// Categories are reset to an empty array rather than null.
					this._intellisenseHandler.CurrentCategories = Array.Empty<IInputAssistantCategory>();
				}
				finally
				{
					// Runs even if reading or committing throws, so the edit area, main-editor
					// focus and IsActive are always reset.
					this._control.RestoreEditArea();
					this._control.MainEditor.Focus();
					this.IsActive = false;
				}
			}
		}

		/// <summary>
		/// Returns true when the character was consumed: newline commits and ASCII 27 (escape)
		/// cancels. Every other character returns false.
		/// </summary>
		private bool EditorUserInputCallback(char c)
		{
			switch (c)
			{
				case '\n':
					// List separator was entered (or Control+Enter)
					this.ExitTextEditMode(false);
					return true;
				case (char)27:
					// Cancel on escape character.
					this.ExitTextEditMode(true);
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Forwards focus from the panel to the single-line editor; the other editor kinds are not
		/// redirected.
		/// </summary>
		private void OnPanelGotFocus(object sender, EventArgs e)
		{
			if (this._editorPanel.Tag is ISingleLineIECTextEditor9 editBox)
			{
				editBox.Control.Focus();
			}
		}

		/// <summary>
		/// Returns an empty array when auto-declare is off, when no type is preselected and the
		/// path is not an FB instance, or when no service is available. Otherwise it restores the
		/// edit area and returns the service's result.
		/// </summary>
		internal IAutoDeclare[] HandleAutoDeclare(ILadderPath path, string content)
		{
			if (!SmartCodingOptionsHelper.EnableAutoDeclare)
			{
				return Array.Empty<IAutoDeclare>();
			}

			var preselectedType = this._control.MainEditor.GetPreselectedTypeForLDObject(path, content);
			if (preselectedType == null && path.Part != LadderGraphElements.String_FB_Instance)
			{
				return Array.Empty<IAutoDeclare>();
			}

			var autoDeclareService = APEnvironment.CreateAutoDeclareService();
			if (autoDeclareService != null)
			{
				this._control.RestoreEditArea();
				return autoDeclareService.Invoke2(this._control.MainEditor.ProjectHandle,
					this._control.MainEditor.ObjectGuid, content, false, preselectedType, null);
			}
			return Array.Empty<IAutoDeclare>();
		}
	}

	/// <summary>
	/// Carries several layout elements; the array is stored as passed.
	/// </summary>
	public sealed class LayoutElementCollectionEventArgs : EventArgs
	{
		public ILayoutElementBase[] Elements { get; }

		public LayoutElementCollectionEventArgs(ILayoutElementBase[] elements)
		{
			this.Elements = elements;
		}
	}

	/// <summary>
	/// Carries a single layout element.
	/// </summary>
	public sealed class LayoutElementEventArgs : EventArgs
	{
		public ILayoutElementBase Element { get; }

		public LayoutElementEventArgs(ILayoutElementBase element)
		{
			this.Element = element;
		}
	}
}
