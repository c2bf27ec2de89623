using System;
using UnityEngine;

/// <summary>
/// Handle of an open dialog. The Func callbacks return true when the dialog may close.
/// </summary>
public interface IDialog
{
	bool isImportant { get; set; }

	Func<bool> onCancel { get; set; }

	Func<bool> onAction1 { get; set; }

	Func<bool> onAction2 { get; set; }

	Vector3 localPosition { get; set; }

	void SetDialogParams(object dialogParameters = null);
}

/// <summary>
/// Script on the root of a dialog prefab that DialogsManager instantiates.
/// </summary>
public interface IDialogActions : IDialog
{
}
