// Stand-in for the RSG scene query library (RSG.Scene.Query): finds GameObjects by selector. Here a
// selector is a GameObject name, searched across all loaded scenes. Written from the game's callers only.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace RSG.Scene.Query
{
	public interface ISceneQuery
	{
		// The first GameObject matching the selector, or null.
		GameObject SelectOne(string selector);

		// The first GameObject matching the selector; throws if none does.
		GameObject ExpectOne(string selector);

		// The component T of the first GameObject matching the selector; throws if there is none.
		T ExpectComponent<T>(string selector) where T : Component;
	}

	public class SceneQuery : ISceneQuery
	{
		public SceneQuery()
		{
		}

		public GameObject SelectOne(string selector)
		{
			for (int i = 0; i < SceneManager.sceneCount; i++)
			{
				foreach (var root in SceneManager.GetSceneAt(i).GetRootGameObjects())
				{
					var found = FindByName(root, selector);
					if (found != null)
					{
						return found;
					}
				}
			}
			return null;
		}

		public GameObject ExpectOne(string selector)
		{
			var gameObject = SelectOne(selector);
			if (gameObject == null)
			{
				throw new ApplicationException("Expected a GameObject matching selector '" + selector + "', found none.");
			}
			return gameObject;
		}

		public T ExpectComponent<T>(string selector) where T : Component
		{
			var component = ExpectOne(selector).GetComponent<T>();
			if (component == null)
			{
				throw new ApplicationException("Expected a " + typeof(T).Name + " on the GameObject matching selector '" + selector + "', found none.");
			}
			return component;
		}

		// Depth-first: the object itself, then its children in order.
		static GameObject FindByName(GameObject gameObject, string name)
		{
			if (gameObject.name == name)
			{
				return gameObject;
			}
			var transform = gameObject.transform;
			for (int i = 0; i < transform.childCount; i++)
			{
				var found = FindByName(transform.GetChild(i).gameObject, name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
	}
}
