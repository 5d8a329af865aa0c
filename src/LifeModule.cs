using UnityEngine;

/// <summary>
/// Life of a fighter (or banner). Damage lowers it, healing raises it up to the clamped maximum
/// (injured gladiators enter combat with their maximum cut to a fraction). OnLifeChange is raised
/// on every change; OnKill once, when life first reaches zero or less. Life is not clamped at
/// zero, so an overkill leaves it negative.
/// </summary>
public class LifeModule : MonoBehaviour
{
	public delegate void KilledHandler(GameObject _who);

	public delegate void LifeChangeHandler(LifeModule _who, float _currentLife, float _previous, float _percentage);

	/// <summary>
	/// Raised once when life reaches zero or less, with this module's GameObject.
	/// </summary>
	public event KilledHandler OnKill;

	/// <summary>
	/// Raised after each change of life, with the new and previous life and the new percentage.
	/// </summary>
	public event LifeChangeHandler OnLifeChange;

	public float maxLife = 100f;

	public float currentLife;

	/// <summary>
	/// While set, DoDamage changes nothing.
	/// </summary>
	public bool invulnerable;

	/// <summary>
	/// Fraction (0..1) of maxLife that healing can reach.
	/// </summary>
	private float maxLifeClamp = 1f;

	private bool killed;

	void Awake()
	{
		currentLife = maxLife;
	}

	#region INTERFACE_METHODS
	//--------------------------------------------------------------------
	public float GetCurrentLife()
	{
		return currentLife;
	}

	public float GetMaxLife()
	{
		return maxLife;
	}

	/// <summary>
	/// The fraction of maxLife that healing can reach (1 for a healthy fighter).
	/// </summary>
	public float GetMaxLifeClamp()
	{
		return maxLifeClamp;
	}

	/// <summary>
	/// Current life over maxLife, between 0 and 1.
	/// </summary>
	public float GetPercentage()
	{
		if (maxLife <= 0f)
		{
			return 0f;
		}

		return Mathf.Clamp01(currentLife / maxLife);
	}

	public bool IsDead()
	{
		return currentLife <= 0f;
	}

	/// <summary>
	/// True when life is at the clamped maximum.
	/// </summary>
	public bool LifeIsMax()
	{
		return currentLife >= maxLife * maxLifeClamp;
	}

	/// <summary>
	/// Sets the maximum and fills life up to it (the clamp is reset).
	/// </summary>
	public void SetMaxLife(float _maxLife)
	{
		maxLife = _maxLife;
		maxLifeClamp = 1f;
		killed = false;
		ChangeLife(maxLife);
	}

	/// <summary>
	/// Cuts the reachable maximum to a fraction of maxLife; life above it is lowered.
	/// </summary>
	public void ClampMaxLife(float _normalizedMaxLife)
	{
		maxLifeClamp = Mathf.Clamp01(_normalizedMaxLife);
		if (currentLife > maxLife * maxLifeClamp)
		{
			ChangeLife(maxLife * maxLifeClamp);
		}
	}

	/// <summary>
	/// Sets life to a fraction of maxLife, within the clamped maximum.
	/// </summary>
	public void SetLifeProgress(float _progress)
	{
		SetLife(maxLife * _progress);
	}

	/// <summary>
	/// Sets life, within the clamped maximum.
	/// </summary>
	public void SetLife(float _life)
	{
		killed = false;
		ChangeLife(Mathf.Min(_life, maxLife * maxLifeClamp));
	}

	/// <summary>
	/// Lowers life by the damage's size, whichever its sign, unless invulnerable.
	/// </summary>
	public void DoDamage(float _damage)
	{
		if (invulnerable)
		{
			return;
		}

		ChangeLife(currentLife - Mathf.Abs(_damage));
	}

	/// <summary>
	/// Raises life of a living fighter, up to the clamped maximum.
	/// </summary>
	public void AddLife(float _life)
	{
		if (IsDead())
		{
			return;
		}

		ChangeLife(Mathf.Min(currentLife + _life, Mathf.Max(currentLife, maxLife * maxLifeClamp)));
	}
	//--------------------------------------------------------------------
	#endregion

	private void ChangeLife(float _newLife)
	{
		float previous = currentLife;
		currentLife = _newLife;

		if (OnLifeChange != null && previous != currentLife)
		{
			OnLifeChange(this, currentLife, previous, GetPercentage());
		}

		if (currentLife <= 0f && !killed)
		{
			killed = true;
			if (OnKill != null)
			{
				OnKill(gameObject);
			}
		}
	}
}
