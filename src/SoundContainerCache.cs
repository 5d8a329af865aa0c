/*
 * Component that only holds an array of FXHitContainerBase references.
 */
using UnityEngine;

public class SoundContainerCache : MonoBehaviour
{
	public FXHitContainerBase[] soundContainers;
}
