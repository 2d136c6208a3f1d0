/*
 * Holds one popup's text and button callbacks. A button label is looked up through Strings.Get
 * only when that button's action is non-null; otherwise the label stays null and PopupScript hides
 * the button. The two shorter constructors pass null actions for the unused slots, giving a
 * left/right popup or a center-only one.
 */
using System;
using UnityEngine;
using Action = System.Action;
using String = System.String;

public class PopupItem
{
	public PopupItem(String title, String content, StringsKeys leftLabel, Action leftAction, StringsKeys centerLabel, Action centerAction, StringsKeys rightLabel, Action rightAction, Action closedAction)
	{
		this.Title = title;
		this.Content = content;

		this.LeftAction = leftAction;
		if (this.LeftAction != null)
			this.LeftLabel = Strings.Get(leftLabel);

		this.CenterAction = centerAction;
		if (this.CenterAction != null)
			this.CenterLabel = Strings.Get(centerLabel);

		this.RightAction = rightAction;
		if (rightAction != null)
			this.RightLabel = Strings.Get(rightLabel);

		// Stored even when null; PopupScript checks for null before calling it.
		this.ClosedAction = closedAction;
	}

	public PopupItem(String title, String content, StringsKeys leftLabel, Action leftAction, StringsKeys rightLabel, Action rightAction, Action closedAction)
		: this(title, content, leftLabel, leftAction, StringsKeys.Free, null, rightLabel, rightAction, closedAction)
	{
	}

	public PopupItem(String title, String content, StringsKeys centerLabel, Action centerAction, Action closedAction)
		: this(title, content, StringsKeys.Free, null ,centerLabel, centerAction, StringsKeys.Free,null, closedAction)
	{
	}

	public String Title { get; private set; }
	public String Content { get; private set; }
	public String LeftLabel { get; private set; }
	public String CenterLabel { get; private set; }
	public String RightLabel { get; private set; }
	public Action LeftAction { get; private set; }
	public Action CenterAction { get; private set; }
	public Action RightAction { get; private set; }
	public Action ClosedAction { get; private set; }
}
