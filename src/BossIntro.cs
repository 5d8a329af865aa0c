/*
 * Plays a boss introduction at match start. It finds the boss fighter from the campaign preset,
 * then flies, turns and zooms the main camera onto it. When that move ends it shows a name banner
 * and then a dialog. Camera position, rotation and field of view are saved in InitializeIntro and
 * restored in IntroEnds. The dialog coroutine sets canQuit, after which a click in Update runs the
 * closing fade, which destroys this object.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;

public class BossIntro : MatchIntro
{
	public float rotationSpeed = 2f;

	public float finalFov = 35f;

	public float initialFov = 35f;

	public float introTime = 2f;

	public float lookAtOffset = 1f;

	public string dialogKey;

	public Dialog dialogPrefab;

	public Vector3 initialOffset;

	public Vector3 targetOffset;

	public Text touchToContinue;

	private float initiallCameraFov;

	private Vector3 initialCameraPosition;

	private Quaternion initialCameraRotation;

	private CameraFade cameraFade;

	private DialogManager dialogManager;

	private AbstractFighter boss;

	private Vector3 lookAtPosition;

	private Vector3 targetPosition;

	private CameraNoiseAndShake noiseAndShake;

	private NewCombatHud combatHud;

	private bool cameraAnimationEnds;

	private bool canQuit;

	private Dialog newDialog;

	private BossPresentation bossPresentation;

	private Tweener touchToContinueTweener;

	public override void InitializeIntro()
	{
		base.InitializeIntro();
		Camera main = Camera.main;
		cameraFade = main.GetComponent<CameraFade>();
		noiseAndShake = main.GetComponent<CameraNoiseAndShake>();
		combatHud = GameObject.FindGameObjectWithTag("HudCamera").GetComponent<NewCombatHud>();
		initialCameraPosition = main.transform.position;
		initialCameraRotation = main.transform.rotation;
		initiallCameraFov = main.fieldOfView;
		dialogManager = new DialogManager();
		touchToContinue = UnityEngine.Object.Instantiate(touchToContinue);
		touchToContinue.transform.SetParent(combatHud.transform, false);
		touchToContinue.gameObject.SetActive(false);
		// From() makes the prompt fade in from transparent and then yoyo forever; the tweener is
		// kept so IntroEnds can kill it.
		touchToContinueTweener = touchToContinue.DOFade(0f, 1.5f).SetLoops(-1, LoopType.Yoyo).From();
		CampaignMatch campaignMatch = CombatManager.Instance.BaseMatch as CampaignMatch;
		if (campaignMatch.mode == MatchMode.DEFAULT)
		{
			DefaultCombatMode defaultCombatMode = campaignMatch.combatModeSO as DefaultCombatMode;
			// The index of the first isBoss preset position also picks the fighter id from round 0
			// of the enemy snapshot, so both lists must share order.
			for (int i = 0; i < defaultCombatMode.enemiesPreset.fighterPositions.Count; i++)
			{
				if (defaultCombatMode.enemiesPreset.fighterPositions[i].isBoss)
				{
					string bossId = CombatManager.Instance.MatchSnapshot.enemyInfo.rounds[0].fightersIds[i];
					boss = CombatManager.Instance.GetFighter(bossId);
					break;
				}
			}
		}
		cameraAnchor = GameObject.FindGameObjectWithTag("IntroCameraAnchor").transform;
		// Boss is set only in MatchMode.DEFAULT when a preset position has isBoss; otherwise it is null
		// here and these lines throw.
		cameraAnchor.transform.position = boss.transform.position;
		Vector3 initialPosition = boss.transform.TransformPoint(initialOffset);
		lookAtPosition = boss.GetHeadPoint() + Vector3.down * lookAtOffset;
		targetPosition = boss.transform.TransformPoint(targetOffset);
		Vector3 eulerAngles = Quaternion.LookRotation(lookAtPosition - targetPosition).eulerAngles;
		main.transform.position = initialPosition;
		main.transform.DOMove(targetPosition, introTime, false).SetEase(Ease.InCubic).OnComplete(CameraAnimationEnds);
		// The camera starts aimed at the same point but rolled 10 degrees, so the DORotate below
		// both sweeps and levels it.
		main.transform.LookAt(lookAtPosition);
		main.transform.Rotate(Vector3.forward * -10f, Space.Self);
		main.transform.DORotate(eulerAngles, introTime).SetEase(Ease.InCubic);
		cameraFade.SetScreenOverlayColor(Color.black);
		cameraFade.StartFade(Color.clear, 0.3f);
		boss.MyIk.SetTarget(main.transform);
		main.fieldOfView = initialFov;
		main.DOFieldOfView(finalFov, introTime).SetEase(Ease.Linear);
		Initialized();
	}

	private void Update()
	{
		if (!AlreadyInitialized)
		{
			return;
		}
		if (cameraAnimationEnds)
		{
			// After the move tween, the camera eases toward the target plus the current noise; at
			// 60 fps, 5 × deltaTime closes about 8% of the gap each frame.
			Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, targetPosition + noiseAndShake.GetCurrentNoiseAndShake(), Time.deltaTime * 5f);
		}
		if (canQuit && Input.GetMouseButtonDown(0))
		{
			// Disabling the component stops Update, so a second click cannot start the coroutine
			// again, while the coroutine itself keeps running.
			StartCoroutine(DelayedIntroEnds(0.3f, 0.3f));
			base.enabled = false;
		}
	}

	private void CameraAnimationEnds()
	{
		noiseAndShake.enabled = true;
		bossPresentation = combatHud.OpenBossPresentation(boss.GetFighterName());
		cameraAnimationEnds = true;
		StartCoroutine(DelayedShowDialog());
	}

	private IEnumerator DelayedShowDialog()
	{
		boss.AddedToArenaCelebration();
		yield return new WaitForSeconds(1.5f);
		newDialog = dialogManager.ShowDialog(boss.GetHead(), dialogPrefab, 150f, true);
		newDialog.GetComponent<CombatDialogContainer>().Init(dialogKey);
		touchToContinue.gameObject.SetActive(true);
		canQuit = true;
	}

	/// <summary>
	/// With 0.3 and 0.3 from Update, the screen is black after 0.6 s, the camera is reset behind
	/// it, and it fades back in over 0.15 s.
	/// </summary>
	private IEnumerator DelayedIntroEnds(float _delay, float _fadeInTime)
	{
		newDialog.Close();
		bossPresentation.Close();
		yield return new WaitForSeconds(_delay);
		cameraFade.StartFade(Color.black, _fadeInTime);
		yield return new WaitForSeconds(_fadeInTime);
		boss.MyIk.SetTarget(null);
		IntroEnds();
		cameraFade.StartFade(Color.clear, _fadeInTime * 0.5f);
		UnityEngine.Object.Destroy(base.gameObject);
	}

	protected override void IntroEnds()
	{
		Camera main = Camera.main;
		main.transform.position = initialCameraPosition;
		main.transform.rotation = initialCameraRotation;
		main.fieldOfView = initiallCameraFov;
		touchToContinueTweener.Kill();
		UnityEngine.Object.Destroy(touchToContinue.gameObject);
        base.IntroEnds();
	}
}
