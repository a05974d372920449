// Stand-in for the Android Native plugin's SA_Singleton: one object per service, found or
// created on first use and kept across scene loads. RunLater is the stand-in's own helper for
// answers that, as from the real service, arrive on a later frame.
using System;
using System.Collections;
using UnityEngine;

public class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<T>();
				if (_instance == null)
				{
					GameObject go = new GameObject(typeof(T).Name);
					_instance = go.AddComponent<T>();
					DontDestroyOnLoad(go);
				}
			}
			return _instance;
		}
	}

	internal void RunLater(Action action)
	{
		StartCoroutine(NextFrame(action));
	}

	private static IEnumerator NextFrame(Action action)
	{
		yield return null;
		action();
	}
}
