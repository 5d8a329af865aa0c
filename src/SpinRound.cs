/*
 * Serializable round of the spin: whether it is a special round, and its prize list.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class SpinRound
{
    public bool isSpecialRound;
    public List<SpinPrize> prizes;

}
