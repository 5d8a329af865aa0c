/*
 * Debug UI that drives the ARController in the scene with buttons and a slider and shows its
 * tracking state. Awake finds the controller, wires the controls, clones the test object,
 * subscribes to the controller's static events and applies the stopped layout. StartedState and
 * StoppedState swap which controls are visible; the first is called after a start button, the
 * second when the controller reports the session stopped. Update copies the scale and the tracking
 * state and reason into the labels each frame. A successful touch hit puts the test object on the
 * content anchor.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.XR.iOS;

namespace ElmeNex
{
	public class ARDevelopmentTester : MonoBehaviour
	{
		public Button startARSessionButtonMoveCamera;
		public Button startARSessionButtonMoveContent;
		public Button stopARSessionButton;
		public Button stopPlanesButton;
		public Button increaseScaleButton;
		public Button decreaseScaleButton;
		public Text scaleFactorLabel;
		public Text stateLabel;
		public Text reasonLabel;

		private ARController arController;
		public GameObject initializingGameObject;
		public Slider scaleSlider;
		public GameObject arContentTestObject;

		public GameObject scaleButtonsParent;

		public GameObject scaleSliderParent;  
					   		
		
		private void Awake()
		{
			// Finds the first active ARController; if there is none, later calls fail on a null
			// reference.
			this.arController = FindObjectOfType<ARController>();

			this.startARSessionButtonMoveCamera.onClick.AddListener(this.StartARSessionMoveCamera);
			this.startARSessionButtonMoveContent.onClick.AddListener(this.StartARSessionMoveContent);
			this.stopPlanesButton.onClick.AddListener(this.StopPlanes);
			this.stopARSessionButton.onClick.AddListener(this.StopARSession);

			// The field is replaced by the clone, so later code moves the scene instance and not
			// the prefab.
			this.arContentTestObject = Instantiate<GameObject>(this.arContentTestObject);
			this.arContentTestObject.transform.position = Vector3.zero;

			// Steps of 1, which ModifyScaleFactor then clamps; for example, 1 - 1 = 0 becomes
			// 0.01, and pressing increase then gives 1.01.
			this.increaseScaleButton.onClick.AddListener(() => this.arController.ModifyScaleFactor(this.arController.ScaleFactor + 1));
			this.decreaseScaleButton.onClick.AddListener(() => this.arController.ModifyScaleFactor(this.arController.ScaleFactor - 1));

			// The slider value is cut to an integer, for example 2.7 becomes 2.
			this.scaleSlider.onValueChanged.AddListener((float _newValue) => this.arController.ModifyScaleFactor((int)_newValue));

			ARController.OnTouchHit += ARController_OnTouchHit;
			ARController.OnSessionStops += ARController_OnSessionStops;

			this.StoppedState();
		}

		private void OnDestroy()
		{
			// The events are static and outlive this object, so its handlers must be removed here.
			this.Destroy();
		}

		private void Destroy()
		{
			this.startARSessionButtonMoveCamera.onClick.RemoveListener(this.StartARSessionMoveCamera);
			this.startARSessionButtonMoveContent.onClick.RemoveListener(this.StartARSessionMoveContent);
			this.stopPlanesButton.onClick.RemoveListener(this.StopPlanes);
			this.stopARSessionButton.onClick.RemoveListener(this.StopARSession);

			ARController.OnTouchHit -= ARController_OnTouchHit;
			ARController.OnSessionStops -= ARController_OnSessionStops;
		}

		private void Update()
		{
           
			this.scaleFactorLabel.text = this.arController.ScaleFactor.ToString();

			Color labelColor = Color.black;
			// Any other state leaves both labels black.
			if (this.arController.TrackingState == ARTrackingState.ARTrackingStateNotAvailable)
			{
				labelColor = Color.red;
			}
			else if (this.arController.TrackingState == ARTrackingState.ARTrackingStateLimited)
			{
				labelColor = Color.yellow;
			}
			else if (this.arController.TrackingState == ARTrackingState.ARTrackingStateNormal)
			{
				labelColor = Color.green;
			}

			stateLabel.text = this.arController.TrackingState.ToString();
			reasonLabel.text = arController.TrackingStateReason.ToString();
			this.stateLabel.color = labelColor;
			this.reasonLabel.color = labelColor;

			// Set again on every frame, so this overrides what StartedState and StoppedState chose
			// for the initializing object.
			if (this.arController.TrackingStateReason == ARTrackingStateReason.ARTrackingStateReasonInitializing)
			{
				this.initializingGameObject.gameObject.SetActive(true);
			}
			else
			{
				this.initializingGameObject.gameObject.SetActive(false);
			}
		}
		private void ARController_OnTouchHit(bool _success, Transform _anchor)
		{
			// On a failure the object stays where it is.
			if (_success)
			{
				arContentTestObject.gameObject.SetActive(true);
				// worldPositionStays false keeps the local values; zeroing the position then puts
				// the object at the anchor's origin.
				this.arContentTestObject.transform.SetParent(_anchor, false);
				this.arContentTestObject.transform.localPosition = Vector3.zero;
			}
		}

		public void StartARSessionMoveCamera()
		{
			// true selects the mode that moves the content camera; StartARSessionMoveContent
			// passes false to move the anchor.
			this.arController.StartARSession(true);
			this.StartedState();
		}

		public void StartARSessionMoveContent()
		{
			this.arController.StartARSession(false);
			this.StartedState();
		}
		public void StopARSession()
		{
			this.arController.StopARSession();
		}

		public void StopPlanes()
		{
			this.arController.StopDetectingPlanesAndPoints();
		}

		private void ARController_OnSessionStops()
		{
			this.StoppedState();
		}

		private void StoppedState()
		{
			// Matches the scale of 1 that StopARSession restores.
			this.scaleSlider.value = 1;
			this.startARSessionButtonMoveCamera.gameObject.SetActive(true);
			this.startARSessionButtonMoveContent.gameObject.SetActive(true);
			this.stopPlanesButton.gameObject.SetActive(false);
			this.stopARSessionButton.gameObject.SetActive(false);
			this.stateLabel.gameObject.SetActive(false);
			this.reasonLabel.gameObject.SetActive(false);
			this.arContentTestObject.gameObject.SetActive(false);
			this.initializingGameObject.gameObject.SetActive(false);
			this.scaleButtonsParent.gameObject.SetActive(false);
			this.scaleSliderParent.gameObject.SetActive(false);
		}

		private void StartedState()
		{
			this.startARSessionButtonMoveCamera.gameObject.SetActive(false);
			this.startARSessionButtonMoveContent.gameObject.SetActive(false);
			this.stopPlanesButton.gameObject.SetActive(true);
			this.stopARSessionButton.gameObject.SetActive(true);
			this.stateLabel.gameObject.SetActive(true);
			this.reasonLabel.gameObject.SetActive(true);
			this.initializingGameObject.gameObject.SetActive(true);
			this.scaleButtonsParent.gameObject.SetActive(true);
			this.scaleSliderParent.gameObject.SetActive(true);
		}
	}
}
