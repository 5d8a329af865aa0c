// Stand-in for the Unity ARKit plug-in (UnityEngine.XR.iOS): no AR session is supported here. The session runs nothing,
// never reports a frame or an anchor, and hit tests find nothing; the matrix helpers do their real maths.
using System.Collections.Generic;

namespace UnityEngine.XR.iOS
{
	public enum ARTrackingState
	{
		ARTrackingStateNotAvailable,
		ARTrackingStateLimited,
		ARTrackingStateNormal
	}

	public enum ARTrackingStateReason
	{
		ARTrackingStateReasonNone,
		ARTrackingStateReasonInitializing,
		ARTrackingStateReasonExcessiveMotion,
		ARTrackingStateReasonInsufficientFeatures
	}

	public enum ARHitTestResultType : long
	{
		ARHitTestResultTypeFeaturePoint = 1,
		ARHitTestResultTypeHorizontalPlane = 2,
		ARHitTestResultTypeExistingPlane = 8,
		ARHitTestResultTypeExistingPlaneUsingExtent = 16
	}

	public enum UnityARAlignment
	{
		UnityARAlignmentGravity,
		UnityARAlignmentGravityAndHeading,
		UnityARAlignmentCamera
	}

	public enum UnityARPlaneDetection
	{
		UnityARPlaneDetectionNone = 0,
		UnityARPlaneDetectionHorizontal = 1
	}

	public enum UnityARSessionRunOption
	{
		ARSessionRunOptionResetTracking = 1,
		ARSessionRunOptionRemoveExistingAnchors = 2
	}

	public struct ARPoint
	{
		public double x;
		public double y;
	}

	public struct ARHitTestResult
	{
		public ARHitTestResultType type;
		public string anchorIdentifier;
		public Matrix4x4 worldTransform;
	}

	public struct ARPlaneAnchor
	{
		public string identifier;
		public Matrix4x4 transform;
		public Vector3 center;
		public Vector3 extent;
	}

	public struct UnityARLightEstimate
	{
		public float ambientIntensity;
		public float ambientColorTemperature;
	}

	public struct UnityARCamera
	{
		public ARTrackingState trackingState;
		public ARTrackingStateReason trackingReason;
		public UnityARLightEstimate lightEstimation;
	}

	public struct ARKitWorldTrackingSessionConfiguration
	{
		public UnityARAlignment alignment;
		public UnityARPlaneDetection planeDetection;
		public bool getPointCloudData;
		public bool enableLightEstimation;

		public ARKitWorldTrackingSessionConfiguration(UnityARAlignment alignment, UnityARPlaneDetection planeDetection, bool getPointCloudData, bool enableLightEstimation)
		{
			this.alignment = alignment;
			this.planeDetection = planeDetection;
			this.getPointCloudData = getPointCloudData;
			this.enableLightEstimation = enableLightEstimation;
		}
	}

	/// <summary>The camera background drawer; nothing to draw here.</summary>
	public class UnityARVideo : MonoBehaviour
	{
		public Material m_ClearMaterial;
	}

	public class UnityARSessionNativeInterface
	{
		public delegate void ARFrameUpdate(UnityARCamera camera);
		public delegate void ARAnchorAdded(ARPlaneAnchor anchorData);
		public delegate void ARAnchorUpdated(ARPlaneAnchor anchorData);
		public delegate void ARAnchorRemoved(ARPlaneAnchor anchorData);

		// Never raised: there is no AR session.
		public static event ARFrameUpdate ARFrameUpdatedEvent;
		public static event ARAnchorAdded ARAnchorAddedEvent;
		public static event ARAnchorUpdated ARAnchorUpdatedEvent;
		public static event ARAnchorRemoved ARAnchorRemovedEvent;

		static UnityARSessionNativeInterface session;

		public static UnityARSessionNativeInterface GetARSessionNativeInterface()
		{
			if (session == null)
			{
				session = new UnityARSessionNativeInterface();
			}
			return session;
		}

		public void RunWithConfigAndOptions(ARKitWorldTrackingSessionConfiguration config, UnityARSessionRunOption runOptions)
		{
		}

		public void Pause()
		{
		}

		public void RemoveUserAnchor(string anchorIdentifier)
		{
		}

		public void SetCameraClipPlanes(float nearZ, float farZ)
		{
		}

		/// <summary>
		/// This stub always returns the identity matrix, whereas the ARKit plug-in returns the
		/// device camera's tracked pose from the running session.
		/// </summary>
		public Matrix4x4 GetCameraPose()
		{
			return Matrix4x4.identity;
		}

		/// <summary>
		/// This is also fixed at identity here, unlike the plug-in, which returns the projection
		/// matrix of the AR camera.
		/// </summary>
		public Matrix4x4 GetCameraProjection()
		{
			return Matrix4x4.identity;
		}

		public List<ARHitTestResult> HitTest(ARPoint point, ARHitTestResultType types)
		{
			return new List<ARHitTestResult>();
		}
	}

	public static class UnityARMatrixOps
	{
		/// <summary>The translation column of the matrix, with z flipped from ARKit's right-handed space to Unity's.</summary>
		public static Vector3 GetPosition(Matrix4x4 matrix)
		{
			Vector3 position = matrix.GetColumn(3);
			position.z = -position.z;
			return position;
		}

		/// <summary>The rotation of the matrix, converted from ARKit's right-handed space to Unity's.</summary>
		public static Quaternion GetRotation(Matrix4x4 matrix)
		{
			Vector3 forward = matrix.GetColumn(2);
			Vector3 up = matrix.GetColumn(1);
			Quaternion rotation = Quaternion.LookRotation(forward, up);
			rotation.z = -rotation.z;
			rotation.w = -rotation.w;
			return rotation;
		}
	}
}
