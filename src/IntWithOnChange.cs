/*
 * Wraps an int as read-only text, notifying subscribers with the new string only when the value
 * changes.
 */
using System;
using UnityEngine;

public class IntWithOnChange : ixreLia.UI.IText {
	
	protected int intValue_;

	private event Action<string> _textChanged;
	public event Action<string> textChanged { 
		add { 
			_textChanged += value;
			// Replays the current text to each new subscriber immediately.
			value(text);
		} remove {
			_textChanged -= value;
		}
	}

	public int intValue {
		get { return intValue_; }
		set {
			if(intValue_ != value) {
				intValue_ = value;
				if(_textChanged != null) {
					_textChanged(intValue.ToString());
				}
			}
		}
	}
	
	public string text {
		get { return intValue.ToString(); }
		set {}
	}
}
