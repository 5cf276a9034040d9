using UnityEngine;

		/// <summary>
		/// A track marker holding spline control point distances and lateral offsets.
		/// </summary>
		public class IRDSMarker : MonoBehaviour {

		/// <summary>
		/// this is for the control position of the marker (the higher the number the control point will be forward)
		/// </summary>
		public float controlPoint1;
		/// <summary>
		/// this is for the backwards control position of the marker (the higher the number the control point will be backwards)
		/// </summary>
		public float controlPoint2;
		/// <summary>
		/// Is the bool that indicates if we want (for new IMs) or is blocked for previous builds
		/// </summary>
		public bool bothControlPoints;
		/// <summary>
		/// Bool that indicates if we want to move the control point with the handle (left side local)
		/// </summary>
		public bool bothOffsets;		
		/// <summary>
		/// usually for left waypoint
		/// </summary>		
		public Vector2 offset = Vector2.zero;
		/// <summary>
		/// usually for right waypoint, (not used if bothOffsets is disabled)
		/// </summary>
		public Vector2 offset2 = Vector2.zero;
		/// <summary>
		/// if the waypoint is belongs to a subtrack this is the subtrack order index 
		/// </summary>
		public int subtrackIndex = -1;		
		/// <summary>
		/// Identity by default, meaning no rotation is applied.
		/// </summary>
		public Quaternion backwardsDir = Quaternion.identity;
	}
