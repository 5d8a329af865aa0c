using UnityEngine;

/// <summary>
/// Permite contabilizar el consumo de recursos por parte del jugador,
/// es la mejor forma de contabilizar olas superadas, exploración del mapa
/// y todo tipo de nuevas metas en el gameplay.
/// 
/// Solo tenemos que llamar al AddResource cada vez que gastemos un recurso,
/// y automaticamente se actualizara la misión.
/// 
/// Si hay alguna mision referida a diamantes dentro del mission.CSV, no hay más que notificarlo aqui
/// y amo.
/// </summary>
public class AchievementResources: MonoBehaviour
{	
	/// <summary>
	/// Keys are passed to AchievementsManager.IncreaseValue and must match the ids of the resource
	/// missions.
	/// </summary>
	private const string GOLD_ACHIEVEMTENT_KEY = "GOLD_ACHIEVEMENT";
	private const string WOOD_ACHIEVEMTENT_KEY = "WOOD_ACHIEVEMENT";
	private const string IRON_ACHIEVEMTENT_KEY = "IRON_ACHIEVEMENT";
	private const string STONE_ACHIEVEMTENT_KEY = "STONE_ACHIEVEMENT";

	/// <summary>
	/// Añade el recurso a los missions.
	/// </summary>
	/// <param name="resource">
	/// A <see cref="ResourceTypes"/>
	/// </param>
	/// <param name="quantity">
	/// A <see cref="System.Int32"/>
	/// </param>
	public static void AddResource (ResourceTypes resource, int quantity)
	{
		// Resource types with no case here are not counted toward any mission.
		switch (resource) 
		{
			case ResourceTypes.GOLD:
				AchievementsManager.Instance.IncreaseValue( GOLD_ACHIEVEMTENT_KEY, quantity );
			break;
			
			case ResourceTypes.WOOD:
				AchievementsManager.Instance.IncreaseValue( WOOD_ACHIEVEMTENT_KEY, quantity );
			break;
			
			case ResourceTypes.IRON:
				AchievementsManager.Instance.IncreaseValue( IRON_ACHIEVEMTENT_KEY, quantity );
			break;
			
			case ResourceTypes.STONE:
				AchievementsManager.Instance.IncreaseValue( STONE_ACHIEVEMTENT_KEY, quantity );
			break;
		}
	}
}
