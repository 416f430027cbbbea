/*
 * Player-side UnitManager: it sets the side to Player, reads and spends hearts through the scene's
 * PlayerHeartManager, and looks up characters by number through the scene's PlayerManager.
 */
using UnityEngine;

public class PlayerUnitManager : UnitManager
{

    public PlayerUnitManager()
    {
        battleSide = BattleSide.Player;

        GetHeart = () =>
        {
            return Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartManager>().GetCurrentHeart();
        };

        ConsumeHeart = (cost) =>
        {
            Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerHeartManager>().MinusHeart(cost);
        };
    }

	protected override GameObject GetCharacter ( int a_index )
	{
		return Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>().GetPlayer ( a_index );
	}

	/// <summary>
	/// Returns null for a number that is not living; otherwise returns that object's
	/// PlayerController component.
	/// </summary>
	public override BaseController GetCharacterController ( int a_index )
	{
		GameObject player = GetCharacter ( a_index );
		if ( player == null )
		{
			return null;
		}
		return player.GetComponent<PlayerController>();
	}
}
