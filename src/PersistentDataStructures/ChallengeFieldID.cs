/*
 * Attribute that tags a member with a numeric challenge field ID and editor metadata. The
 * constructor stores isOptional in exposedID, editorSortValue in orderInEditor and fieldLabel in
 * enumType.
 */
using System;

namespace PersistentDataStructures {
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public class ChallengeFieldID : Attribute {
		public int fieldID;
		public bool exposedID;
		public int orderInEditor;
		public string enumType;

		public ChallengeFieldID(int fieldID, bool isOptional, int editorSortValue, string fieldLabel = "") {
			this.fieldID = fieldID;
			this.exposedID = isOptional;
			this.orderInEditor = editorSortValue;
			this.enumType = fieldLabel;
		}
	}
}
