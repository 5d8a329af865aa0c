/*
 * Two ScriptableObject asset types, each holding one SkinManager skin or HSL config.
 */
using UnityEngine;

public class SkinConfigScriptableObject : ScriptableObject
{
    public SkinManager.SkinConfig skinConfig;
}

public class SkinHSLScriptableObject : ScriptableObject
{
    public SkinManager.SkinHSLConfig skinHSLConfig;
}
