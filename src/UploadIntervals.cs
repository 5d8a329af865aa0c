/*
 * Serializable holder of two integer intervals, user and city, both defaulting to 2.
 */
using System;
using UnityEngine;

[Serializable]
public class UploadIntervals
{
	public int userUploadInterval = 2;
	public int cityUploadInterval = 2;
}
