/*
 * Stores anchor transforms as serialized rows of columns; the anchor count sums each row's length,
 * so rows may differ in size.
 */
using System;

using UnityEngine;

public class MultiChestsAnchors : MonoBehaviour
{
    public Row[]    rows;

    //
    // Public methods
    //
    public int GetAnchorsCount()
    {
        int anchorsCount = 0;

        for ( int i = 0; i < rows.Length; ++i )
        {
            anchorsCount += rows[i].columns.Length;
        }

        return anchorsCount;
    }

    [Serializable]
    public class Row
    {
        public Transform[]      columns;
    }
}
