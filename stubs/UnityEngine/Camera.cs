// Stands in for UnityEngine.Camera: an orthographic camera that maps between the 1280 x 720 screen,
// the viewport (0..1 across the view) and the world. Nothing is drawn.
namespace UnityEngine
{
	// The view looks along the camera's transform forward, with its up and right as the viewport's y
	// and x, and covers orthographicSize world units above and below the centre (times the screen's
	// aspect across). A camera rotated (90, 0, 0) looks straight down at the ground, screen up being
	// world +z; an unrotated camera looks along +z at an x/y plane, as the UI camera does.
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 viewportPoint = new Vector3(position.x / Screen.width, position.y / Screen.height, 0f);
			return new Ray(ViewportToWorldPoint(viewportPoint), transform.rotation * Vector3.forward);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 offset = position - transform.position;
			Quaternion rotation = transform.rotation;
			float x = Vector3.Dot(offset, rotation * Vector3.right) / (2f * orthographicSize * Aspect()) + 0.5f;
			float y = Vector3.Dot(offset, rotation * Vector3.up) / (2f * orthographicSize) + 0.5f;
			return new Vector3(x, y, Vector3.Dot(offset, rotation * Vector3.forward));
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Quaternion rotation = transform.rotation;
			Vector3 across = rotation * Vector3.right * ((position.x - 0.5f) * 2f * orthographicSize * Aspect());
			Vector3 up = rotation * Vector3.up * ((position.y - 0.5f) * 2f * orthographicSize);
			return transform.position + across + up + rotation * Vector3.forward * position.z;
		}

		private static float Aspect()
		{
			return (float)Screen.width / Screen.height;
		}
	}
}
