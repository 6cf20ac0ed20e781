/*
 * Pans the cutscene camera to the position of the object the selector finds. The position is read
 * once, during Init.
 */
using System;
using RSG;
using RSG.Scene.Query;
using UnityEngine;

namespace Assets.Code.Cutscenes.Actions
{
	public class PanToObjectAction : PanningAction
	{
		public string ObjectSelector { get; set; }
		[Dependency]
		public ISceneQuery SceneQuery { get; set; }

		public override void Init()
		{
			App.ResolveDependencies(this);

			if (String.IsNullOrEmpty(ObjectSelector))
			{
				throw new ApplicationException("PanToObjectAction: Tried to pan camera to object but none was specified.");
			}

			// The position is taken once, so if the object moves afterwards the pan still ends at
			// the old spot.
			var obj = SceneQuery.ExpectOne(ObjectSelector);
			InitForPosition(obj.transform.position);
		}
	}
}
