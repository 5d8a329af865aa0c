/*
 * Plain data holder for one clan member's war entry: an id, a member string, a float score and an
 * attack count, all set through the constructor.
 */
using GeneraNeuron.Package.Parsing;
using Reborn;
using UnityEngine;
using UnityEngine.UI;
using static ClanWarsManager;

public class TeamMemberWarScore
{
    public string id;
    public string member;
    public float score;
    public int attackCount;

    public TeamMemberWarScore(string _id, string _member, float _score, int _attackCount)
    {
        id = _id;
        member = _member;
        score = _score;
        attackCount = _attackCount;
    } 
}
