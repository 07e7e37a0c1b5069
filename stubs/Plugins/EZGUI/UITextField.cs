// Stand-in for EZ GUI's UITextField (a text input box). It keeps its text. The host types into it
// with TypeText(text): the field takes focus (focus delegates), the validation delegate may
// change the text, and Text is set.
using UnityEngine;

public class UITextField : AutoSpriteControlBase
{
	public delegate void FocusDelegate(UITextField field);
	public delegate string ValidationDelegate(UITextField field, string text);

	public string text = "";

	private FocusDelegate focusDelegate;
	private ValidationDelegate validationDelegate;

	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	public Camera RenderCamera { get; set; }

	public void AddFocusDelegate(FocusDelegate del)
	{
		focusDelegate += del;
	}

	public void SetFocusDelegate(FocusDelegate del)
	{
		focusDelegate = del;
	}

	public void AddValidationDelegate(ValidationDelegate del)
	{
		validationDelegate += del;
	}

	public void Commit()
	{
	}

	public void TypeText(string newText)
	{
		if (!controlIsEnabled)
		{
			return;
		}
		if (focusDelegate != null)
		{
			focusDelegate(this);
		}
		if (validationDelegate != null)
		{
			newText = validationDelegate(this, newText);
		}
		Text = newText;
	}
}
