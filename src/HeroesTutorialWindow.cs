/*
 * GFFWindow subclass that adds no members of its own.
 */
using UnityEngine;

public class HeroesTutorialWindow : GFFWindow {
}
