// Stand-in for NGUI: the button and the event delegates its clicks run.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	/// <summary>The button whose click is running (set by whoever delivers the click).</summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	public bool isEnabled = true;
	public Color defaultColor = new Color(1f, 1f, 1f, 1f);
	public string normalSprite;
}

/// <summary>Calls a parameterless method, whatever its access, on a target component.</summary>
public class EventDelegate
{
	public MonoBehaviour target;
	public string methodName;

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	public void Execute()
	{
		if (target == null || string.IsNullOrEmpty(methodName))
			return;
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m != null)
			{
				try
				{
					m.Invoke(target, null);
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
				return;
			}
		}
		Debug.LogWarning("EventDelegate: " + target.GetType().Name + " has no method " + methodName + "()");
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		foreach (EventDelegate d in list.ToArray())
		{
			if (d != null)
				d.Execute();
		}
	}
}
