/*
 * Base for dialog content. The setup and size methods default to nothing or zero, and GetParameter
 * reads a named public property by reflection.
 */
using System;
using UnityEngine;

public class DialogContentActionsBase : MonoBehaviour
{
	public static T GetParameter<T>(object parameters, string propertyName)
	{
		Type paramsType = parameters.GetType();
		System.Reflection.PropertyInfo pi = paramsType.GetProperty(propertyName);
		// A missing property yields default(T), while a property of the wrong type throws on the
		// cast.
		if(pi != null)
		{
			object value = pi.GetValue(parameters, null);
			return (T)value;
		}
		return default(T);
	}

	public virtual void SetContentParams(object contentParameters)
	{
	}
	
	public virtual float GetContentWidth()
	{
		return 0;
	}
	
	public virtual float GetContentHeight(float maxContentWidth)
	{
		return 0;
	}
}
