/*
 * Detects footsteps from a character's foot bones every LateUpdate and reports each one to the
 * scene's FighterFloorMarksController and to OnStep subscribers. It also keeps blob shadows under
 * both feet and a pelvis shadow under the hips, each flattened to the object's local ground plane.
 * Initialize must run first: it finds the bones, subscribes to the fighter's state machine,
 * creates the shadows and records the material that fades restore. For non-city fighters, entering
 * the pushed state spawns push marks. Shadow fades run as a chain of one-frame coroutines held in
 * fadeCoroutine.
 */
#pragma warning disable 0168
#pragma warning disable 0219

using UnityEngine;
using System.Collections;

public class FloorMarksAndShadows : MonoBehaviour {
  /// <summary>
  /// Raised when a throttled footstep is accepted and when the fighter enters its pushed state.
  /// </summary>
  public event System.Action OnStep{ add{ onStep += value; } remove{ onStep -= value; } }
  private System.Action onStep;

  public GameObject blobShadow;
  public GameObject pelvisShadow;

  private Transform leftFoot, rightFoot;
  private bool leftFootAlreadyHit;
  private bool rightFootAlreadyHit;
  /// <summary>
  /// One timestamp is shared by both feet, so both feet landing within 0.35 s produce a single
  /// mark.
  /// </summary>
  private float lastTimeAudioPlay = 0;
  private const float MINIMUM_TIME_BETWEEN_FOOTSTEPS = 0.35f;
  public float footStepSize = 1;
  public float verticalAnlgeRange = 10;
  public float blobshadowScale = 1;
  private FighterFloorMarksController marksController;
  private const float VERTICAL_LIMIT = 0.1f;
  private const float VERTICAL_LIMIT_CITY = 0.27f;
  private const float VERTICAL_OFFSET_MULTIPLIER = 0.075f;
  private float verticalLimitToUse;
  private AbstractFighter fighter;
  private GameObject blobShadowRight;
  private GameObject blobShadowLeft;
  private bool isCityNPC;
  private Transform hips;

  /// <summary>
  /// Resubscribes only after Initialize has set fighter. DelayedEnable then blocks LateUpdate for
  /// 0.1 s after each enable.
  /// </summary>
  private void OnEnable () {
    if (fighter != null) fighter.Fsm.OnStateChange += HandleOnStateChange;
    StartCoroutine(DelayedEnable());
  }
  
  private bool delayedEnabled;
  private IEnumerator DelayedEnable () {
    delayedEnabled = true;
    yield return new WaitForSeconds(0.1f);
    // Unity's overloaded equality makes this true once the component has been destroyed.
    if (this == null) yield break;
    delayedEnabled = false;
  }
  
  private void OnDisable () {
    if (fighter != null) fighter.Fsm.OnStateChange -= HandleOnStateChange;
  }

  public void Initialize () {
    string leftFootName = "L_Toes";
    string rightFootName = "R_Toes";
    verticalLimitToUse = VERTICAL_LIMIT;
    if (GetComponent<CityNPC>() != null) {
      leftFootName = "L_Foot";
      rightFootName = "R_Foot";
      verticalLimitToUse = VERTICAL_LIMIT_CITY;
      isCityNPC = true;
    }
    else {
      fighter = GetComponent<AbstractFighter>();
      // Removing the handler before adding it keeps repeated Initialize calls, or an earlier
      // OnEnable, from subscribing twice.
      fighter.Fsm.OnStateChange -= HandleOnStateChange;
      fighter.Fsm.OnStateChange += HandleOnStateChange;
      isCityNPC = false;
    }
    Transform[] allTransforms = GetComponentsInChildren<Transform>();
    // Bones are matched by exact name. If either foot is never found, LateUpdate returns at once.
    foreach (Transform eachTransform in allTransforms) {
      if (eachTransform.name.Equals(leftFootName)) leftFoot = eachTransform;
      else if (eachTransform.name.Equals(rightFootName)) rightFoot = eachTransform;

      if (leftFoot != null && rightFoot != null) break;
    }

    marksController = FindObjectOfType<FighterFloorMarksController>();
    // FootStep and the push marks both dereference marksController, so the component is disabled
    // without one.
    if (marksController == null) enabled = false;

    // The shadows are created only once. Later calls reuse them.
    if (blobShadowLeft == null && blobShadow != null) {
      blobShadowLeft = Instantiate(blobShadow);
      blobShadowLeft.transform.parent = transform;
      blobShadowLeft.transform.localScale *= blobshadowScale;
      blobShadowRight = Instantiate(blobShadow);
      blobShadowRight.transform.parent = transform;
      blobShadowRight.transform.localScale *= blobshadowScale;

      blobShadowLeft.transform.position = leftFoot.position;
      Vector3 tempVector = blobShadowLeft.transform.localPosition;
      tempVector.y = 0;
      blobShadowLeft.transform.localPosition = tempVector;
      blobShadowRight.transform.position = rightFoot.position;
      tempVector = blobShadowRight.transform.localPosition;
      tempVector.y = 0;
      blobShadowRight.transform.localPosition = tempVector;
    }

    if (pelvisShadow != null) {
      // The hips are taken as the root bone of the first SkinnedMeshRenderer found among the
      // children.
      hips = GetComponentInChildren<SkinnedMeshRenderer>().rootBone;
    }

    if (blobShadowLeft != null) {
      // Kept so a completed fade-in can hand the renderers back the shared material, not the
      // per-renderer copies that reading .material creates.
      originalSharedMaterial = blobShadowLeft.GetComponent<Renderer>().sharedMaterial;
    }

    // Places the shadows at once, unless the 0.1 s post-enable delay is still active.
    LateUpdate();
  }

  private void LateUpdate () {
    if (leftFoot == null || rightFoot == null || delayedEnabled || transform == null) return;

    // A step needs the foot below the height limit and its forward axis within verticalAnlgeRange
    // degrees of the object's up. The AlreadyHit flag latches until the foot rises back to the
    // limit. With limit 0.1, a foot at y 0.05 and 5° marks once, and later frames are ignored
    // until y reaches 0.1 or more. The flag latches even when FootStep rejects the step by time.
    if (leftFoot.position.y < verticalLimitToUse) {
      float angle = Vector3.Angle(leftFoot.forward, transform.up);
      if (!leftFootAlreadyHit && angle < verticalAnlgeRange) {
        Vector3 forwardToUse = transform.forward;
        if (!isCityNPC) {
          // The negated right axis is flattened to y 0 but not normalized.
          forwardToUse = -leftFoot.right;
          forwardToUse.y = 0;
        }
        FootStep (leftFoot.position - Vector3.up * VERTICAL_OFFSET_MULTIPLIER, forwardToUse);
        leftFootAlreadyHit = true;
      }
    }
    else leftFootAlreadyHit = false;

    if (rightFoot.position.y < verticalLimitToUse) {
      float angle = Vector3.Angle(rightFoot.forward, transform.up);
      if (!rightFootAlreadyHit && angle < verticalAnlgeRange) {
        Vector3 forwardToUse = transform.forward;
        if (!isCityNPC) {
          forwardToUse = -rightFoot.right;
          forwardToUse.y = 0;
        }
        FootStep (rightFoot.position - Vector3.up * VERTICAL_OFFSET_MULTIPLIER, forwardToUse);
        rightFootAlreadyHit = true;
      }
    }
    else rightFootAlreadyHit = false;

    if (pelvisShadow != null && hips != null) {
      pelvisShadow.transform.position = hips.position;
      var posPelvisShadow = pelvisShadow.transform.localPosition;
      posPelvisShadow.y = 0;
      pelvisShadow.transform.localPosition = posPelvisShadow;
    }

    // A missing left shadow also skips updating the right one.
    if (blobShadowLeft == null) return;
    
    blobShadowLeft.transform.position = leftFoot.position;
    var tempVectorLeft = blobShadowLeft.transform.localPosition;
    tempVectorLeft.y = 0;
    blobShadowLeft.transform.localPosition = tempVectorLeft;

    if (blobShadowRight == null) return;

    blobShadowRight.transform.position = rightFoot.position;
    tempVectorLeft = blobShadowRight.transform.localPosition;
    tempVectorLeft.y = 0;
    blobShadowRight.transform.localPosition = tempVectorLeft;

  }

  private void FootStep(Vector3 _point, Vector3 _footForward) {
    // After a step at 1.0 s, the next one is accepted only once timeSinceLevelLoad passes 1.35 s.
    if (Time.timeSinceLevelLoad > lastTimeAudioPlay + MINIMUM_TIME_BETWEEN_FOOTSTEPS) {
      lastTimeAudioPlay = Time.timeSinceLevelLoad;
      //step on marksController
      marksController.SetStep(
          _point,
          _footForward,
          footStepSize);
      if (onStep != null) onStep();
    }
  }

  private void HandleOnStateChange (FSM.FSMState _oldState, FSM.FSMState _newState) {
    
    if (_newState == fighter.pushedState) { //when pushed, spawn push marks on the floor
      var pushMarks = GameObject.Instantiate(marksController.pushMarks);
      pushMarks.GetComponent<PushMarks>().Initialize(transform, fighter, marksController.pushMarksColor);
      if (onStep != null) onStep();
    }
  }
#region Bobshadow Shortcuts
  private Renderer pelvisShadowRenderer;
  private Renderer blobShadowLeftRenderer;
  private Renderer blobShadowRightRenderer;
  private Material originalSharedMaterial;

  /// <summary>
  /// Needs both blob shadows to have been created by Initialize, because CacheRenderers reads them
  /// without a null check.
  /// </summary>
  public void Toggle(bool _option){
    this.enabled = _option;
    CacheRenderers();
    if (pelvisShadowRenderer != null) pelvisShadowRenderer.gameObject.SetActive (_option);
    blobShadowLeftRenderer.gameObject.SetActive (_option);
    blobShadowRightRenderer.gameObject.SetActive (_option);
  }

  private Coroutine fadeCoroutine;

  public void FadeOutShadows () {
    // Stopping the running chain keeps two fades from fighting over the same colors.
    if (fadeCoroutine != null) StopCoroutine (fadeCoroutine);
    CacheRenderers();
    fadeCoroutine = StartCoroutine (FadeShadows (0, false));
  }

  public void FadeInShadows () {
    if (fadeCoroutine != null) StopCoroutine (fadeCoroutine);
    CacheRenderers();

    // Starts every shadow at alpha 0 and fades it toward the alpha of the saved original material.
    Color tempColor = blobShadowRightRenderer.material.color;
    tempColor.a = 0f;
    blobShadowLeftRenderer.material.color = tempColor;
    blobShadowRightRenderer.material.color = tempColor;
    if (pelvisShadowRenderer != null) pelvisShadowRenderer.material.color = tempColor;

    fadeCoroutine = StartCoroutine (FadeShadows (originalSharedMaterial.color.a, true));
  }

  private void CacheRenderers () {
    pelvisShadowRenderer = pelvisShadow != null ? pelvisShadow.GetComponent<Renderer>() : null;
    blobShadowLeftRenderer = blobShadowLeft.GetComponent<Renderer>();
    blobShadowRightRenderer = blobShadowRight.GetComponent<Renderer>();
  }

  /// <summary>
  /// Each link waits for end of frame, moves the color toward the target at 0.5 alpha per second,
  /// then starts the next link. Going from alpha 0 to 0.5 takes about one second. The distance is
  /// checked before the step is applied, so fading stops within 0.02 of the target. Only fade-in
  /// then restores the shared material.
  /// </summary>
  private IEnumerator FadeShadows (float _target, bool _toOriginal) {
    yield return new WaitForEndOfFrame();
    Color tempColor = blobShadowRightRenderer.material.color;
    tempColor.a = _target;
    Color targetColor = Vector4.MoveTowards(blobShadowRightRenderer.material.color, tempColor, Time.deltaTime * 0.5f);
 
    if (Mathf.Abs(blobShadowRightRenderer.material.color.a - _target) > 0.02f) {
        if (pelvisShadowRenderer != null) pelvisShadowRenderer.material.color = targetColor;
        blobShadowRightRenderer.material.color = targetColor;
      blobShadowLeftRenderer.material.color = targetColor;
      fadeCoroutine = StartCoroutine (FadeShadows (_target, _toOriginal));
    }
    else if (_toOriginal) {
      blobShadowRightRenderer.sharedMaterial = originalSharedMaterial;
      blobShadowLeftRenderer.sharedMaterial = originalSharedMaterial;
      if (pelvisShadowRenderer != null) pelvisShadowRenderer.sharedMaterial = originalSharedMaterial;
    }
  }
#endregion
}
