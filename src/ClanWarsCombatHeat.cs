/*
 * Shows fire particles over the hottest contested arenas during a war. Awake pre-instantiates a
 * fixed pool of stopped systems. Each Refresh keeps the points where both teams' heat reaches the
 * threshold, orders them by combined heat, plays the first pool entries over the matching map
 * visuals, and stops the rest. Outside war, every entry is stopped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ClanWarsCombatHeat : MonoBehaviour
{
    [SerializeField] private ParticleSystem arenaFightParticlesPrefab;

    /// <summary>
    /// Minimum heat required from each team separately, not from their sum.
    /// </summary>
    private const int TEAM_HEAT_SUM_UMBRAL      = 4;
    /// <summary>
    /// Pool size, which also caps how many points show fire at once.
    /// </summary>
    private const int MAX_CAPTURE_POINTS_ON_FIRE = 4;


    private ParticleSystem[] arenaFightParticlesPool;

    /// <summary>
    /// Offset from the point visual's position to where the effect sits.
    /// </summary>
    private static readonly Vector3 particleEffectOffset = new Vector3(0.019f, 0.876f, -0.288f);

    private void Awake()
    {
        arenaFightParticlesPool = new ParticleSystem[MAX_CAPTURE_POINTS_ON_FIRE];

        for (int i = 0; i < MAX_CAPTURE_POINTS_ON_FIRE; i++)
        {
            var particle = Instantiate(arenaFightParticlesPrefab);
            particle.Stop();
            arenaFightParticlesPool[i] = particle;
        }
    }

    public void Refresh(ClanWarsMap _clanWarMap)
    {
        if (ClanWarsManager.Instance.ClanWarState == ClanWarState.InWar)
        {
            ClanWarsGraph graph = ClanWarsManager.Instance.ClanWarGraph;
            ClanWarsData data = ClanWarsManager.Instance.GetClanWarData();

            var valids = new List<Vector2>();

            int l = graph.CapturePointsCount();
            for (int i = 0; i < l; i++)
            {
                ClanWarsCapturePoint capturePoint = graph.GetCapturePoint(i);
                ClanWarDetails.WarArenaData arenaData = data.GetArenaData(i);
                int capturePointIndex = capturePoint.MyTeamOptions.combatIndex;

                // Example: heats (5, 6) and (4, 4) qualify with totals 11 and 8, while (3, 9) is
                // skipped despite totalling 12.
                bool canShowParticles = arenaData != null && arenaData.heat1 >= TEAM_HEAT_SUM_UMBRAL && arenaData.heat2 >= TEAM_HEAT_SUM_UMBRAL;
                if (!canShowParticles) continue;

                float combatHeat = arenaData.heat1 + arenaData.heat2;
                var tuple = new Vector2(capturePointIndex, combatHeat);
                valids.Add(tuple);
            }

            // Sorts descending by combined heat, so the hottest points take the first pool
            // entries.
            valids.Sort((_capturePoint1, _capturePoint2) => (int)(_capturePoint2.y - _capturePoint1.y));

            int toUseParticles = Mathf.Min(MAX_CAPTURE_POINTS_ON_FIRE, valids.Count);
            for (int i = 0; i < toUseParticles; i++)
            {
                var tuple = valids[i];

                int capturePointIndex = (int)tuple.x;
                float combatHeat = tuple.y;

                // The map's visual array is indexed by my team's combatIndex.
                var capturePoint = _clanWarMap.visualCapturePoints[capturePointIndex];
                var particle = arenaFightParticlesPool[i];

                particle.Play();

                particle.transform.position = capturePoint.transform.position + particleEffectOffset;
            }

            // Stops the pool entries after the used ones, covering the whole pool: with 2 used out
            // of 4, entries 2 and 3 are stopped.
            int toShutOff = MAX_CAPTURE_POINTS_ON_FIRE - toUseParticles;
            ToggleOffParticles(toUseParticles, toShutOff);
        }
        else
        {
            ToggleOffParticles(0, MAX_CAPTURE_POINTS_ON_FIRE);
        }
    }

    private void ToggleOffParticles(int _offset, int _count)
    {
        for (int i = 0; i < _count; i++)
        {
            int index = _offset + i;
            var particle = arenaFightParticlesPool[index];
            particle.Stop();
        }
    }
}
