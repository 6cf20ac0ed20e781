/*
 * Pans the cutscene camera to where the player stands at the moment Init runs.
 */
using RSG;
using RSG.Scene.Query;
using UnityEngine;

namespace Assets.Code.Cutscenes.Actions
{
	public class PanToPlayerAction : PanningAction
	{
		[Dependency]
		public IPlayerManager PlayerManager { get; set; }

		public override void Init()
		{
			App.ResolveDependencies(this);

			InitForPosition(this.PlayerManager.Player.transform.position);
		}
	}
}
